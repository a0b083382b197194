/*
 * COM-visible indexed list of toolbox directories, read through ElementCount and GetElement.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("650F452B-5D3B-4759-AB67-F5F28E711E36")]
    [ComVisible(true)]
    public interface IToolboxDirectories
    {
        int ElementCount { get; }
        IToolboxDirectory GetElement(int nWhichOne);
    }
}
