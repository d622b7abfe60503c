using UsWork;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// The password levels of IsoUs (UsPassWordManagementCs, used by UsPassWord.UsPassWordManager and the plug-ins):
    /// a level opens with the text stored in its registry value, or with the default text when that value is empty.
    /// </summary>
    public class PassWordTests
    {
        const string Key = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel";

        [Fact]
        public void LevelOpensOnlyWithItsPassword()
        {
            var Psw = new UsPassWordManagementCs(null);
            // Registry value n holds level n-1: PasswordLevel2 opens level 1, PasswordLevel3 opens
            // level 2.
            Microsoft.Win32.Registry.SetValue(Key + "2", "ISONS", "maint42");
            Microsoft.Win32.Registry.SetValue(Key + "3", "ISONS", "comm77");
            Assert.True(Psw.TestUsPassWord("maint42", 1));
            Assert.False(Psw.TestUsPassWord("maint43", 1));
            Assert.False(Psw.TestUsPassWord("maint42", 2));
            Assert.True(Psw.TestUsPassWord("comm77", 2));
            Assert.False(Psw.TestUsPassWord("comm77", 3));

            // With the stored text empty, only the default text opens the level; empty input does
            // not.
            Microsoft.Win32.Registry.SetValue(Key + "2", "ISONS", "");
            Assert.True(Psw.TestUsPassWord("DEFAULT_PASSWORD_PLACEHOLDER", 1));
            Assert.False(Psw.TestUsPassWord("", 1));
        }
    }
}
