// Stand-in for the running CAD program's API (the sldworks interop library).
// src reaches it only through Marshal.GetActiveObject("SldWorks.Application"); no CAD program
// runs here (and Mono does not implement GetActiveObject), so src falls back to the document
// manager. These are the called members only, as interfaces: nothing here implements them.

namespace SolidWorks.Interop.sldworks
{
    public interface ISldWorks
    {
        object GetOpenDocumentByName(string DocumentName);
    }

    public interface IModelDoc2
    {
        IModelDocExtension Extension { get; }
        void SetSaveFlag();
        bool Save3(int Options, ref int Errors, ref int Warnings);
        void SetReadOnlyState(bool SetReadOnly);
    }

    public interface IModelDocExtension
    {
        object IGet3rdPartyStorageStore(string StreamName, bool IsStoring);
        bool IRelease3rdPartyStorageStore(string StreamName);
    }
}
