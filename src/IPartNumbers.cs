/*
 * COM-visible collection of IPartNumber records. They can be read by index below Count, or looked
 * up by part number, by configuration name, or by grid value together with a length ID. Add,
 * update and remove calls report their outcome as ErrorEnums values, and ErrorMessage is a
 * separate string property.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("9B35CBA9-8696-483e-B788-4DF6CC5610F5")]
    [ComVisible(true)]
    public interface IPartNumbers
    {
        int Count { get; }
        IPartNumber GetItem(int nItem);
        IPartNumber GetPartNumber(string sPartNumber);
        IPartNumber GetPartNumberByConfigName(string sConfigName);
        ErrorEnums Add(string sPartNumber, string sDescription, string sConfigName, string sGridValues);
        ErrorEnums UpdateOnEdit(string sOldPartNumber, string sPartNumber, string sDescription, string sConfigName, string sGridValues);
        ErrorEnums UpdateGridValues(string sConfigName, string sGridValues);
        IPartNumber GetPartNumberByGridValue(string gridValue, string lengthId);
        ErrorEnums Remove(string sPartNumber);
        ErrorEnums RemoveByConfigName(string sConfigName);
        string ErrorMessage { get; }

    }
}
