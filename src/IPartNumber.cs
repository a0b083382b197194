/*
 * Read-write, COM-visible record that ties a part number to a configuration name, grid values, a
 * description and a comment; IPartNumbers hands these out.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("D4C71B67-D283-4793-9484-99A6C075ED40")]
    [ComVisible(true)]
    public interface IPartNumber
    {
        string PartNumberValue { get; set; }
        string ConfigName { get; set; }
        string GridValues { get; set; }
        string Description { get; set; }
        string Comment { get; set; }
    }

}
