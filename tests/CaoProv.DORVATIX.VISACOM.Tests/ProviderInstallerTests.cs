/*
 * Tests ProviderInstaller.Commit and Uninstall against the machine's HKEY_CLASSES_ROOT. Commit
 * must map the ProgID to the CLSID, give the CLSID key the provider's description and a ProgID
 * subkey. Uninstall must leave neither the ProgID key nor the CLSID key behind. Whether the
 * provider was registered is judged from the ProgID's CLSID value before any change.
 */
using Microsoft.Win32;
using System.Collections;
using Xunit;

namespace CaoProv.DORVATIX.VISACOM.Tests
{
    // Drives ProviderInstaller as installutil does; each test puts the registration back as it found it.
    public class ProviderInstallerTests
    {
        private const string PROG_ID = "CaoProv.DORVATIX.VISACOM";
        private const string CLSID = @"{EE0CBC3A-AD1E-4319-BF34-88E5281023CE}";

        /// <summary>
        /// Returns null where the key is missing, and otherwise its default value as a string.
        /// </summary>
        private static string DefaultValue(string keyName)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName))
            {
                return (key == null) ? null : (string)key.GetValue("");
            }
        }

        /// <summary>
        /// Restoring means registering again or removing, so only whether the provider is
        /// registered is put back, as judged before the test.
        /// </summary>
        private static void Restore(bool wasRegistered)
        {
            if (wasRegistered)
            {
                new ProviderInstaller().Commit(new Hashtable());
            }
            else
            {
                new ProviderInstaller().Uninstall(new Hashtable());
            }
        }

        [Fact]
        public void CommitRegistersTheProgIdAtTheControllersClsid()
        {
            bool wasRegistered = DefaultValue(PROG_ID + @"\CLSID") != null;
            try
            {
                new ProviderInstaller().Commit(new Hashtable());

                // The GUID is compared without regard to case, so a value written in upper or
                // lower case passes.
                Assert.Equal(CLSID, DefaultValue(PROG_ID + @"\CLSID"), ignoreCase: true);
                Assert.Equal("DORVATIX VISACOM CAO Provider", DefaultValue(@"CLSID\" + CLSID));
                Assert.Equal(PROG_ID, DefaultValue(@"CLSID\" + CLSID + @"\ProgID"));
            }
            finally
            {
                Restore(wasRegistered);
            }
        }

        [Fact]
        public void UninstallRemovesBothKeys()
        {
            bool wasRegistered = DefaultValue(PROG_ID + @"\CLSID") != null;
            try
            {
                new ProviderInstaller().Commit(new Hashtable());
                new ProviderInstaller().Uninstall(new Hashtable());

                // Uninstall must remove the whole ProgID key, not only its CLSID subkey.
                Assert.Null(Registry.ClassesRoot.OpenSubKey(PROG_ID));
                Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + CLSID));
            }
            finally
            {
                Restore(wasRegistered);
            }
        }
    }
}
