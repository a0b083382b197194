/*
 * Checks ToolboxLibrary's password and permission calls on a throwaway database: setting a
 * password creates the sw_access table, changing or removing it needs the current password,
 * removing it drops the table, and each of five permission flags is stored on its own. Every call
 * uses a new library, so each result comes from the database.
 */
using System;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class PasswordTests : IDisposable
    {
        private readonly TestDatabase _db = new TestDatabase();

        public void Dispose()
        {
            _db.Dispose();
        }

        private static bool[] GetPermissions()
        {
            // Filled through ref in ApiGetPermissions' parameter order, one slot per flag.
            bool[] p = new bool[5];
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiGetPermissions(ref p[0], ref p[1], ref p[2], ref p[3], ref p[4]));
            return p;
        }

        private bool TableExists()
        {
            return Convert.ToInt32(_db.Scalar("select count(*) from sqlite_master where name='sw_access'")) == 1;
        }

        [Fact]
        public void APasswordIsSetChangedWithTheOldOneAndRemoved()
        {
            // The first password is set with an empty old one; a wrong old password is then
            // refused, and so is removing with the password already replaced.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetPassword("", "secret", "pet", "cat"));
            Assert.True(TableExists());

            Assert.Equal(ErrorEnums.eErrorInvalidArgument, new ToolboxLibrary().ApiSetPassword("wrong", "other", "pet", "cat"));
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetPassword("secret", "other", "pet", "dog"));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, new ToolboxLibrary().ApiRemovePassword("secret"));

            // Removing with the current password drops sw_access, after which a new password can
            // again be set with an empty old one.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiRemovePassword("other"));
            Assert.False(TableExists());
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetPassword("", "again", "pet", "cat"));
        }

        [Fact]
        public void EachPermissionIsSavedAndReadBackOnItsOwn()
        {
            // With no password every flag reads true, and setting flags with an empty password is
            // refused.
            Assert.Equal(new[] { true, true, true, true, true }, GetPermissions());
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, new ToolboxLibrary().ApiSetPermissions("", false, false, false, false, false));
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetPassword("", "secret", "pet", "cat"));

            // Each pass clears one flag and sets the other four true, so equal arrays show every
            // flag is saved and read back in its own slot.
            for (int i = 0; i < 5; i++)
            {
                bool[] p = { true, true, true, true, true };
                p[i] = false;
                Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetPermissions("secret", p[0], p[1], p[2], p[3], p[4]));
                Assert.Equal(p, GetPermissions());
            }
            // A wrong password is refused and the last pass's flags stay, leaving only the fifth
            // false.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, new ToolboxLibrary().ApiSetPermissions("wrong", true, true, true, true, true));
            Assert.False(GetPermissions()[4]);
        }
    }
}
