/*
 * Read-only, COM-visible set of configuration elements for one named configuration, read by index
 * up to ElementCount.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("3858A09A-D4CA-4216-9CF8-FEAFDC361FA1")]
    [ComVisible(true)]
    public interface IConfigElements
    {
        string ConfigName { get; }
        int ElementCount { get; }
        IConfigElement GetElement(int nWhichOne);
    }
}
