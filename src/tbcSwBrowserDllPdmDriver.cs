using System.Runtime.InteropServices;

namespace sldtoolboxconfigureaddin
{
    /// <summary>
    /// The notifications a PDM add-in attached to the toolbox browser receives around file
    /// operations. Nothing in this library attaches one, so Attached stays false and every
    /// notification (each guarded by Attached) is skipped.
    /// </summary>
    [ComVisible(false)]
    public class tbcSwBrowserDllPdmDriver
    {
        private static tbcSwBrowserDllPdmDriver _instance;

        public static tbcSwBrowserDllPdmDriver GetInstance()
        {
            if (_instance == null)
            {
                _instance = new tbcSwBrowserDllPdmDriver();
            }
            return _instance;
        }

        public bool Attached { get; private set; }

        public void BeforeDeleteDocumentNotify(string sPath) { }
        public void AfterDeleteDocumentNotify(string sPath) { }
        public void BeforeCopyDocumentNotify(string sSource, string sTarget, bool bMove) { }
        public void AfterCopyDocumentNotify(string sSource, string sTarget, bool bMove) { }
        public void BeforeWritingToDocumentNotify(string sPath) { }
        public void AfterWritingToDocumentNotify(string sPath) { }
    }
}
