/*
 * Read-only, COM-visible toolbox settings: flags for creating parts and configurations, a copy
 * folder, display strings for the feature tree and the BOM, and options for duplicates, read-only
 * handling, washer matching, stacks and lengths. The first seven correspond to the
 * ApiGetToolboxSettings parameters.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("724A9C66-CC92-442d-8AA6-8FFE935F784E")]
    [ComVisible(true)]
    public interface IToolboxSettings
    {
        bool CreateParts { get; }
        bool CreateConfigs { get; }
        bool CreatePartsOnCtrlDrag { get; }
        string CopyPartFolder { get; }
        string ShowAsCompNameInFeatMgr { get; }
        string ShowAsPartNumInBOM { get; }
        string ShowAsDescInBOM { get; }
        bool AllowDuplicatePartNumbers { get; }
        bool ChangeReadonlyMode { get; }
        bool ErrorreadOnlystatus { get; }
        bool WasherMatchExact { get; }
        bool WasherMatchGreaterThanTolerance { get; }
        bool WasherMatchUnrestricted { get; }
        bool StackChange { get; }
        bool LengthChange { get; }
        /// <summary>
        /// The washer tolerance is exposed as a string.
        /// </summary>
        string WasherTolerance { get; }
    }

}
