using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Releases COM objects; any other object (a managed implementation of the same interface)
    /// is left to the garbage collector.
    /// </summary>
    [ComVisible(false)]
    public static class ComObjectUtil
    {
        public static int ReleaseComObject(object o)
        {
            return o != null && Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
        }
    }
}
