/*
 * Read-only, COM-visible value string with an IsCurrent flag.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("5349F812-7A56-4bb4-8C23-82FB97B22F8B")]
    [ComVisible(true)]
    public interface ISolveValue
    {
        string Value { get; }
        bool IsCurrent { get; }
    }
}
