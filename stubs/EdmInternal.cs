// Stand-in for the PDM vault client's internal sign-in interfaces (the EdmInternal namespace).
// The sign-in is a sign-in service, not rebuilt: EdmLib.EdmVault5Class implements these, and
// IntLgnAuto / Clone2 sign in to the view found by GetVaultNameFromPath without checking, storing
// or revealing any key (the key arguments are ignored). Clone2 makes the given user the one who
// locks files from then on.

namespace EdmInternal
{
    public interface IEdmVaultInternal
    {
        void IntLgnAuto(string bsKey, string bsVaultName, int hParentWnd);
    }

    public interface EdmVaultInternal : IEdmVaultInternal
    {
    }

    public interface IEdmVaultInternal2
    {
        void Clone2(string bsKey, int lUserID, string bsLoginName, string bsReserved, bool bFlag);
    }
}
