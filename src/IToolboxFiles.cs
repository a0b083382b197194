/*
 * COM-visible indexed list of toolbox files, read through ElementCount and GetElement.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("59B7661A-0204-48de-B240-A48EF7273D84")]
    [ComVisible(true)]
    public interface IToolboxFiles
    {
        int ElementCount { get; }
        IToolboxFile GetElement(int nWhichOne);
    }
}
