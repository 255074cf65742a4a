/*
 * Integration test for Util.GetAutodesProducts that writes real entries under the machine-wide
 * uninstall key and an add-in manifest under roaming AppData, so it needs rights to write there.
 * Of the four test keys, two match the Revit pattern, one has extra words and one has no
 * DisplayName. The constructor records the topmost registry key and folder it creates, so Dispose
 * can remove just those.
 */
using System;
using System.IO;
using System.Linq;
using dorreDor.Helpers;
using Microsoft.Win32;
using Xunit;

namespace dorreDor.Tests
{
    public class UtilTests : IDisposable
    {
        const string UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        static readonly string[] TestKeys = { "dorreDorTest Revit 2097", "dorreDorTest Revit 2098", "dorreDorTest Content 2098", "dorreDorTest NoName" };

        readonly string createdRegistryPath;
        readonly string createdFolder;

        public UtilTests()
        {
            // Must run before CreateSubKey; afterwards every key on the path exists and nothing
            // would be recorded.
            createdRegistryPath = FirstMissingKey(UninstallPath);
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallPath))
            {
                SetDisplayName(uninstall, TestKeys[0], "Autodesk Revit 2097");
                SetDisplayName(uninstall, TestKeys[1], "Autodesk Revit 2098");
                SetDisplayName(uninstall, TestKeys[2], "Autodesk Revit Content Libraries 2098");
                uninstall.CreateSubKey(TestKeys[3]).Dispose();
            }

            string addinFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Addins", "2097");
            createdFolder = addinFolder;
            // Walks up to the highest folder whose parent already exists; e.g. if AppData\Autodesk
            // exists but Revit does not, createdFolder becomes AppData\Autodesk\Revit.
            while (!Directory.Exists(Path.GetDirectoryName(createdFolder)))
                createdFolder = Path.GetDirectoryName(createdFolder);
            Directory.CreateDirectory(addinFolder);
            // The two Name entries are what the 2097 product is expected to report as its
            // installed plugins.
            File.WriteAllText(Path.Combine(addinFolder, "ITV_ToolsBIM.addin"),
                "<RevitAddIns><AddIn Type=\"Application\"><Name>Panel A</Name></AddIn><AddIn Type=\"Application\"><Name>Panel B</Name></AddIn></RevitAddIns>");
        }

        public void Dispose()
        {
            // If the constructor created part of the uninstall path, that whole branch is deleted;
            // otherwise only the test keys are, with no error if one is missing.
            if (createdRegistryPath != null)
                Registry.LocalMachine.DeleteSubKeyTree(createdRegistryPath, false);
            else
                using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UninstallPath, true))
                    foreach (string name in TestKeys)
                        uninstall.DeleteSubKeyTree(name, false);
            Directory.Delete(createdFolder, true);
        }

        [Fact]
        public void GetAutodesProductsFindsInstalledRevitVersions()
        {
            // Filters to the test years so that real Revit installs on the machine do not affect
            // the result.
            var products = Util.GetAutodesProducts().Where(p => p.VersionNumber == "2097" || p.VersionNumber == "2098").OrderBy(p => p.ProductName).ToList();

            Assert.Equal(new[] { "Autodesk Revit 2097", "Autodesk Revit 2098" }, products.Select(p => p.ProductName));
            Assert.Equal(@"C:\Autodesk Revit 2097", products[0].InstallationLocation);
            Assert.True(products[0].IsInstallation);
            Assert.Equal(new[] { "Panel A", "Panel B" }, products[0].InstalledPlugins);
            // 2098 has no add-in folder, so it is expected to report no installation and no
            // plugins.
            Assert.False(products[1].IsInstallation);
            Assert.Empty(products[1].InstalledPlugins);
        }

        static void SetDisplayName(RegistryKey uninstall, string keyName, string displayName)
        {
            using (RegistryKey key = uninstall.CreateSubKey(keyName))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("InstallLocation", @"C:\" + displayName);
            }
        }

        static string FirstMissingKey(string path)
        {
            string[] parts = path.Split('\\');
            // Tries "SOFTWARE", then "SOFTWARE\Microsoft" and so on, returning the first prefix
            // that does not exist, or null when the full path already exists.
            for (int i = 1; i <= parts.Length; i++)
            {
                string subPath = string.Join("\\", parts, 0, i);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subPath))
                    if (key == null)
                        return subPath;
            }
            return null;
        }
    }
}
