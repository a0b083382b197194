/*
 * Read-only, COM-visible rule element: an integer ID, a value string, its ParameterType and an
 * IsController flag.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("CDD3CCE8-4FB9-47b3-A9A5-7085336A3CDA")]
    [ComVisible(true)]
    public interface IRuleElement
    {
        int ID { get; }
        string Value { get; }
        ParameterType ParameterType { get; }
        bool IsController { get; }
    }
}
