using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// One folder in the library tree, giving its subfolders, files and parent.
    /// </summary>
    [Guid("4D4B7BEB-BD93-48fb-9805-CDA0A039A8A2")]
    [ComVisible(true)]
    public interface IToolboxDirectory
    {
        IToolboxDirectories Directories { get; }
        IToolboxFiles ToolboxFiles { get; }
        IToolboxDirectory ParentDirectory { get; }

        bool HasEnabledFiles { get; }
        /// <summary>
        /// Checks whether a part number ID is present in this folder.
        /// </summary>
        bool HasPartNumberId(string inPartNumberID);
        bool GetTitle(out string sTitle);
        int GetHoleStdEnumValue();

        /// <summary>
        /// Gets a list of subdirectories -- if none, returns a valid ToolboxDirectories
        /// object but with zero elements
        /// </summary>
        /// <param name="toolboxDirectories"></param>
        /// <returns></returns>
        bool GetDirectories(out IToolboxDirectories toolboxDirectories);

        /// <summary>
        /// Gets a list of files -- if none, returns a valid ToolboxFiles object,
        /// but with zero elements
        /// </summary>
        /// <param name="toolboxFiles"></param>
        /// <returns></returns>
        bool GetToolboxFiles(out IToolboxFiles toolboxFiles);
        /// <summary>
        /// Returns false when the parent directory cannot be given.
        /// </summary>
        bool GetParentDirectory(out IToolboxDirectory parentDirectory);
        /// <summary>
        /// Returns an ErrorEnums code rather than throwing when fetching the latest files fails.
        /// </summary>
        ErrorEnums GetLatestFiles();
    }

}
