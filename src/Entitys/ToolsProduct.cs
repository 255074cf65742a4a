/*
 * Describes one installable product, taking its metadata from the attributes of an assembly file.
 * It compares that metadata with the copy installed under the InstallationLocation returned by
 * SettindgSetup.GetInstance(). Available and installed versions end up side by side.
 * IsInstallation raises PropertyChanged so bound views can follow it, and Clone gives shallow
 * copies.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace dorreDor.Entitys
{
	public class ToolsProduct : INotifyPropertyChanged, ICloneable
	{
		public string ProductName { get; private set; }

		public string PanelName { get; private set; }

		public string PanelDescription { get; private set; }

		public string CurrentVersion { get; set; }

		public string AvailableVersion { get; set; }

		/// <summary>
		/// Writing this backing property directly raises no PropertyChanged; only the
		/// IsInstallation setter notifies.
		/// </summary>
		public bool _IsInstallation { get; set; }

		public string[] SupportedVersions { get; set; }

		public string VersionNumber { get; set; }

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

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sets only the two names; description, versions and supported versions stay null.
		/// </summary>
		public ToolsProduct(string _ProductName, string _PanelName)
		{
			ProductName = _ProductName;
			PanelName = _PanelName;
		}

		/// <summary>
		/// The assembly must carry Description, Title, Product and FileVersion attributes, because
		/// a missing one gives null from FirstOrDefault and the next member access throws.
		/// </summary>
		public ToolsProduct(string pathFile)
		{
			Assembly assembly = Assembly.Load(File.ReadAllBytes(pathFile));
			AssemblyDescriptionAttribute assemblyDescriptionAttribute = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false).OfType<AssemblyDescriptionAttribute>().FirstOrDefault();
			PanelDescription = assemblyDescriptionAttribute.Description;
			AssemblyTitleAttribute assemblyTitleAttribute = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false).OfType<AssemblyTitleAttribute>().FirstOrDefault();
			// The title is read as "panel name;versions,...", split on ';' and then on ','.
			string[] array = assemblyTitleAttribute.Title.Split(';');
			// A title of "Panel;1.0,2.0" gives PanelName "Panel" and SupportedVersions
			// ["1.0","2.0"]; a title with no ';' leaves both null.
			if (array.Length > 1)
			{
				PanelName = array[0];
				SupportedVersions = array[1].Split(',');
			}
			AssemblyProductAttribute assemblyProductAttribute = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false).OfType<AssemblyProductAttribute>().FirstOrDefault();
			ProductName = assemblyProductAttribute.Product;
			AssemblyFileVersionAttribute assemblyFileVersionAttribute = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false).OfType<AssemblyFileVersionAttribute>().FirstOrDefault();
			AvailableVersion = assemblyFileVersionAttribute.Version;
			AssemblyTrademarkAttribute assemblyTrademarkAttribute = assembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute), false).OfType<AssemblyTrademarkAttribute>().FirstOrDefault();
			// With location "C:\X" and product "Abc" this is "C:\X\Abc\Abc.dll".
			string path = SettindgSetup.GetInstance().InstallationLocation + "\\" + ProductName + "\\" + ProductName + ".dll";
			if (File.Exists(path))
			{
				assembly = Assembly.Load(File.ReadAllBytes(path));
				assemblyFileVersionAttribute = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false).OfType<AssemblyFileVersionAttribute>().FirstOrDefault();
				CurrentVersion = assemblyFileVersionAttribute.Version;
			}
			else
			{
				// This placeholder marks a product that has no installed copy.
				CurrentVersion = "----.--.--";
			}
		}

		/// <summary>
		/// Repeats the constructor's installed-version lookup, so CurrentVersion reflects whatever
		/// file exists at call time.
		/// </summary>
		public void SetCurrentVersion()
		{
			string path = SettindgSetup.GetInstance().InstallationLocation + "\\" + ProductName + "\\" + ProductName + ".dll";
			Assembly assembly;
			if (File.Exists(path))
			{
				assembly = Assembly.Load(File.ReadAllBytes(path));
				AssemblyFileVersionAttribute assemblyFileVersionAttribute = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false).OfType<AssemblyFileVersionAttribute>().FirstOrDefault();
				CurrentVersion = assemblyFileVersionAttribute.Version;
			}
			else
			{
				CurrentVersion = "----.--.--";
			}
		}

		public object Clone()
		{
			// The copy is shallow, so it shares the SupportedVersions array and the current
			// PropertyChanged subscribers with the original.
			return MemberwiseClone();
		}
	}

}
