/*
 * Finds installed Revit releases by scanning the machine-wide uninstall registry key. Each subkey
 * whose DisplayName is exactly "Autodesk Revit" followed by four digits becomes one
 * AutodesProduct, built from that name and the subkey's InstallLocation. A missing uninstall key
 * yields an empty collection.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using dorreDor.Entitys;
using Microsoft.Win32;

namespace dorreDor.Helpers
{
    public static class Util
    {
        #region Autodesk products
        public static ObservableCollection<AutodesProduct> GetAutodesProducts()
        {
            ObservableCollection<AutodesProduct> autodesProducts = new ObservableCollection<AutodesProduct>();
            // The anchors reject names with extra words, so "Autodesk Revit Content Libraries
            // 2098" is skipped.
            var rgx = new Regex(@"^Autodesk Revit \d{4}$");
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                if (uninstall == null)
                    return autodesProducts;
                foreach (string keyName in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey key = uninstall.OpenSubKey(keyName))
                    {
                        // A subkey that cannot be opened gives a null key, and a subkey without a
                        // string DisplayName gives null; both are skipped.
                        string displayName = key?.GetValue("DisplayName") as string;
                        if (displayName != null && rgx.IsMatch(displayName))
                        {
                            autodesProducts.Add(new AutodesProduct(displayName, key.GetValue("InstallLocation") as string));
                        }
                    }
                }
            }
            return autodesProducts;
        }
        #endregion
    }
}
