/*
 * Read-only, COM-visible description of one configuration element: its feature type, feature name,
 * feature value and a unit-conversion flag.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("7FF13048-2114-4af7-B970-1F1659CB1E54")]
    [ComVisible(true)]
    public interface IConfigElement
    {
        ModelFeatureType FeatureType { get; }
        string FeatureName { get; }
        string FeatureValue { get; }
        bool ConvertUnit { get; }
    }
}
