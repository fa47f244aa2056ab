/*
 * Checks GameStateManager's store under HKLM\SOFTWARE\Express Game Maker. A saved value must load
 * back unchanged, while the raw registry string must not decode to the plain text. A null value
 * must throw an ArgumentException, and a name never saved must load as an empty string.
 */
using Microsoft.Win32;
using Xunit;

namespace BelroVio.Tests
{
    public class SettingsStoreTests
    {
        [Fact]
        public void SavedValueIsReadBackAndStoredEncrypted()
        {
            // SaveData takes the value first and the name second.
            GameStateManager.SaveData("volume=7", "TestSetting");
            try
            {
                Assert.Equal("volume=7", GameStateManager.LoadData("TestSetting"));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Express Game Maker"))
                {
                    string stored = (string)key.GetValue("TestSetting");
                    // The stored string is Base64, and its decoded bytes must not read as the
                    // plain text, so the value is not saved as-is.
                    Assert.NotEqual("volume=7", Converters.ByteArrayToStr(System.Convert.FromBase64String(stored)));
                }
            }
            finally
            {
                // The finally removes the test value even after a failed assertion, so it does not
                // linger in the registry.
                Registry.LocalMachine.OpenSubKey("SOFTWARE\\Express Game Maker", true).DeleteValue("TestSetting");
            }
        }

        [Fact]
        public void FailedSaveIsReportedToTheCaller()
        {
            // ThrowsAny also accepts subclasses such as ArgumentNullException.
            Assert.ThrowsAny<System.ArgumentException>(() => GameStateManager.SaveData(null, "TestSetting"));
        }

        [Fact]
        public void NameNeverSavedLoadsEmpty()
        {
            Assert.Equal("", GameStateManager.LoadData("NeverSaved"));
        }
    }
}
