/*
 * COM-visible handle on one toolbox component file, filled by Load or LoadWithoutSolver from a
 * part file path and written back with Save. Most queries return a bool and deliver their value
 * through an out parameter, while edits return ErrorEnums. It also exposes the solver, the
 * standard name, the IPartNumbers collection, and enabled flags kept per size and length, per size
 * and pitch, and per thread display option.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("A305B40F-E3BD-4023-B7AD-E46702B3C19D")]
    [ComVisible(true)]
    public interface IToolboxFile
    {
        // Properties
        string Filename { get; }
        string ErrorMessage { get; }
        ePartUnits PartUnits { get; }

        /// <summary>
        /// Both loaders take a part file path and report the outcome as an ErrorEnums value.
        /// </summary>
        ErrorEnums Load(string sPartFilename);
        ErrorEnums LoadWithoutSolver(string sPartFilename);

        ErrorEnums Save();
        /// <summary>
        /// C# requires every out value to be assigned, so one is set whatever the bool result, and
        /// callers test the bool.
        /// </summary>
        bool GetTitle(out string sTitle);
        bool GetBaseDesignation(out string sBaseDesignation);
        bool GetEnabled(out bool bEnabled);
        bool GetIsStackComponent(out bool bIsStackComponent);
        bool GetIsUserPart(out bool bIsUserPart);
        /// <param name="sPartNumberID">If the default component is 
        /// a traditional hole, then the ID will be "Holes", otherwise
        /// it will be an EDM ID</param>
        bool GetPartNumberID(out string sPartNumberID);

        double GetThreadDiameterForSize(string sSize);
        double GetThreadAdvanceForSize(string sSize);
        ToolboxComponentType ComponentType { get; }
        bool GetAllowSinglePartNumber(out bool bAllowSinglePartNumber);

        IToolboxSolver ISolver { get; }
        string StandardName { get; }
        IPartNumbers IPartNumbers { get; }

        bool HasDataset { get; }
        bool HasDocMgrDataset { get; }

        int Color { get; }
        bool getIsPartNumExprCntrled(out bool isExprControlled);
        bool getIsDescExprCntrled(out bool isExprControlled);
        bool getIsCommentExprCntrled(out bool isExprCntrled);
        bool getParentPartId(out string parentPartId);
        bool GetComponentSource(out string sComponentSource);
        bool GetAllowGostEditToolboxEnabled();
        ErrorEnums SetEnabledForTBXLengthItem(string sSize, string sLength, bool bIsEnabled);
        /// <summary>
        /// The Get forms take a ref bool, so the caller's variable goes in initialized and may be
        /// overwritten in place.
        /// </summary>
        ErrorEnums GetEnabledForTBXLengthItem(string sSize, string sLength, ref bool bIsEnabled);
        ErrorEnums SetEnabledForTBXSizeItem(string sSize, string pitchIn, bool bIsEnabled);
        ErrorEnums GetEnabledForTBXSizeItem(string sSize, string pitchIn, ref bool bIsEnabled);
        ErrorEnums SetEnabledForTBXThreadDisplayItem(string ThreadDisplayOption, bool bIsEnabled);
        ErrorEnums GetEnabledForTBXThreadDisplayItem(string ThreadDisplayOption, ref bool bIsEnabled);
    }
}
