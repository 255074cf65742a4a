/*
 * Describes one installed product. It keeps the product's name and location, takes a version
 * string from the digits in the name, and on construction reads the add-in manifest for that
 * version under the user's roaming application data. The manifest's entries fill InstalledPlugins,
 * and the flag records whether the manifest exists. Setting IsInstallation raises PropertyChanged
 * for bindings, while the constructor writes the backing field directly and raises nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace dorreDor.Entitys
{
    public class AutodesProduct : INotifyPropertyChanged
    {
        #region Notyfy Prop

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Prop

        public string ProductName { get; private set; }

        /// <summary>
        /// Every non-digit is removed and the digits are kept in order, so "Revit 2021" gives
        /// "2021". A null or blank name gives an empty string.
        /// </summary>
        public string VersionNumber
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(ProductName))
                {
                    var rgx = new Regex(@"\D");
                    return rgx.Replace(ProductName, "");
                }
                else
                    return "";
            }
        }

        public string InstallationLocation { get; private set; }

        public List<String> InstalledPlugins { get; private set; }

        public bool _IsInstallation { get; set; }

        public bool IsInstallation
        {
            get
            {
                return _IsInstallation;
            }
            set
            {
                _IsInstallation = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsInstallation"));
            }
        }
        #endregion

        public AutodesProduct(string _ProductName, string _InstallationLocation)
        {
            ProductName = _ProductName;
            InstallationLocation = _InstallationLocation;
            InstalledPlugins = new List<string>();
            string pathMan = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            // The version string picks the per-version add-ins folder. An empty version makes the
            // path point at the Addins folder itself.
            string PathAddinManifest = pathMan+ @"\Autodesk\Revit\Addins\" + this.VersionNumber+@"\ITV_ToolsBIM.addin";
            if (File.Exists(PathAddinManifest))
            {
                _IsInstallation = true;
                XmlDocument doc = new XmlDocument();
                doc.Load(PathAddinManifest);
                XmlElement document = doc.DocumentElement;

                // Walks the direct children of the manifest's root element. A child adds the text
                // of its first "Name" child element to the list, and children without one are
                // skipped.
                foreach (XmlNode element in document)
                {
                    XmlNodeList nodeName = element.SelectNodes("Name");
                    if (nodeName.Count != 0)
                    {
                        string plugenName = nodeName.Item(0).InnerText;
                        InstalledPlugins.Add(plugenName);
                    }
                }

                doc.Clone();
            }
            else
            {
                _IsInstallation = false;
            }
        } 

    }
}
