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

		public ToolsProduct(string _ProductName, string _PanelName)
		{
			ProductName = _ProductName;
			PanelName = _PanelName;
		}

		public ToolsProduct(string pathFile)
		{
			// Loading from bytes leaves the file unlocked on disk, so the installed copy can be
			// overwritten later. Each load adds another assembly to the app domain.
			Assembly assembly = Assembly.Load(File.ReadAllBytes(pathFile));
			AssemblyDescriptionAttribute assemblyDescriptionAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), inherit: false).OfType<AssemblyDescriptionAttribute>()
																		 select x).FirstOrDefault();
			PanelDescription = assemblyDescriptionAttribute.Description;
			AssemblyTitleAttribute assemblyTitleAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), inherit: false).OfType<AssemblyTitleAttribute>()
															 select x).FirstOrDefault();
			// The title is read as "panel name;versions,...", split on ';' and then on ','.
			string[] array = assemblyTitleAttribute.Title.Split(';');
			if (array.Length > 1)
			{
				PanelName = array[0];
				SupportedVersions = array[1].Split(',');
			}
			AssemblyProductAttribute assemblyProductAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), inherit: false).OfType<AssemblyProductAttribute>()
																 select x).FirstOrDefault();
			ProductName = assemblyProductAttribute.Product;
			AssemblyFileVersionAttribute assemblyFileVersionAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), inherit: false).OfType<AssemblyFileVersionAttribute>()
																		 select x).FirstOrDefault();
			AvailableVersion = assemblyFileVersionAttribute.Version;
			AssemblyTrademarkAttribute assemblyTrademarkAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute), inherit: false).OfType<AssemblyTrademarkAttribute>()
																	 select x).FirstOrDefault();
			// The path is built as InstallationLocation\ProductName\ProductName.dll, so
			// ProductName must be read before this line.
			string path = SettindgSetup.GetInstance().InstallationLocation + "\\" + ProductName + "\\" + ProductName + ".dll";
			if (File.Exists(path))
			{
				assembly = Assembly.Load(File.ReadAllBytes(path));
				assemblyFileVersionAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), inherit: false).OfType<AssemblyFileVersionAttribute>()
												select x).FirstOrDefault();
				CurrentVersion = assemblyFileVersionAttribute.Version;
			}
			else
			{
				// This placeholder marks a tool that is not installed, and it is shown in place of
				// a version.
				CurrentVersion = "----.--.--";
			}
		}

		/// <summary>
		/// Run this after an install or removal to reread the installed version. It uses the same
		/// path rule as the constructor.
		/// </summary>
		public void SetCurrentVersion()
		{
			string path = SettindgSetup.GetInstance().InstallationLocation + "\\" + ProductName + "\\" + ProductName + ".dll";
			Assembly assembly;
			if (File.Exists(path))
			{
				assembly = Assembly.Load(File.ReadAllBytes(path));
				AssemblyFileVersionAttribute assemblyFileVersionAttribute = (from x in assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), inherit: false).OfType<AssemblyFileVersionAttribute>()
																			 select x).FirstOrDefault();
				CurrentVersion = assemblyFileVersionAttribute.Version;
			}
			else
			{
				CurrentVersion = "----.--.--";
			}
		}

		public object Clone()
		{
			// The clone is shallow, so it shares the SupportedVersions array with the original.
			return MemberwiseClone();
		}
	}

}
