/*
 * COM-visible indexed list of ISolveValue items, with GetCurrentItem as a direct accessor.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("F16F7525-5923-477a-AC0F-344D96BAA9F7")]
    [ComVisible(true)]
    public interface ISolveValues
    {
        int Count { get; }
        ISolveValue GetItem(int nItem);
        ISolveValue GetCurrentItem();
    }

}
