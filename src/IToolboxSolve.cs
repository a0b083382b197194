/*
 * COM-visible result of a toolbox solve: its UI and configuration elements, grid values, part
 * number, comment, designations and size, plus per-rule checks keyed by an integer RuleId.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("5DA5C13F-D666-4ff9-A7E1-5BF27E4BA2A0")]
    [ComVisible(true)]
    public interface IToolboxSolve
    {
        IUiElements UiElements { get; }
        IConfigElements ConfigElements { get; }
        string GridValues { get; }
        IPartNumber PartNumber { get; }
        string Comment { get; }
        string Designation { get; }
        string BaseDesignation { get; }
        string Size { get; }
        bool IsCustomProperty(int RuleId);
        bool IsInputTextCustomProperty(int RuleId);
        bool newConfigPerValue(int RuleId);
    }
}
