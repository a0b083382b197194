using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Version information of the document manager this library works with.
    /// </summary>
    [ComVisible(false)]
    public static class SwVersion
    {
        /// <summary>
        /// The document manager's licence key. None ships with this library: the class factory
        /// refuses it, and a caller holding a licence hands its application in (setDocManager).
        /// </summary>
        public static string SwDocumentManagerLicenseKey()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Marks an assembly with the CAD program version it was built for (AppUtils.GetSolidworksVersion).
    /// </summary>
    [ComVisible(false)]
    [AttributeUsage(AttributeTargets.Assembly)]
    public class SwVersionAttribute : Attribute
    {
        public SwVersionAttribute(string version)
        {
            Version = version;
        }

        public string Version { get; private set; }
    }
}
