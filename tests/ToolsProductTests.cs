/*
 * Tests ToolsProduct against assemblies generated on the fly, each carrying chosen title,
 * description, product and file-version attributes. Every test gets a fresh temp folder, which is
 * also written into the shared SettindgSetup instance as the installation location; Dispose
 * deletes the folder. The installed version is looked up in a subfolder named after the product.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using dorreDor.Entitys;
using Xunit;

namespace dorreDor.Tests
{
    public class ToolsProductTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "dorreDorTest" + Guid.NewGuid().ToString("N"));

        public ToolsProductTests()
        {
            Directory.CreateDirectory(folder);
            // SettindgSetup is reached through GetInstance, so this value is shared with any other
            // test using it and is overwritten by each new test instance.
            SettindgSetup.GetInstance().InstallationLocation = folder;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadsToolMetadataAndInstalledVersion()
        {
            // The title "panel;2020,2021" is expected to split into the panel name and a
            // comma-separated list of versions.
            string available = WriteTool(folder, "Available", "panel;2020,2021", "1.2.0.0");

            var tool = new ToolsProduct(available);

            Assert.Equal("panel", tool.PanelName);
            Assert.Equal(new[] { "2020", "2021" }, tool.SupportedVersions);
            Assert.Equal("Tool description", tool.PanelDescription);
            Assert.Equal("Product", tool.ProductName);
            Assert.Equal("1.2.0.0", tool.AvailableVersion);
            // Nothing is installed yet, so the placeholder version is expected.
            Assert.Equal("----.--.--", tool.CurrentVersion);

            WriteTool(Directory.CreateDirectory(Path.Combine(folder, "Product")).FullName, "Product", "panel;2020,2021", "1.1.0.0");
            tool.SetCurrentVersion();
            Assert.Equal("1.1.0.0", tool.CurrentVersion);
            // A new instance picks up the installed version at construction, without calling
            // SetCurrentVersion.
            Assert.Equal("1.1.0.0", new ToolsProduct(available).CurrentVersion);
        }

        [Fact]
        public void TitleWithoutVersionsLeavesPanelUnset()
        {
            var tool = new ToolsProduct(WriteTool(folder, "Untitled", "panel", "1.0.0.0"));

            // A title with no ';' part is expected to leave both panel fields null.
            Assert.Null(tool.PanelName);
            Assert.Null(tool.SupportedVersions);
        }

        static string WriteTool(string directory, string name, string title, string fileVersion)
        {
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, directory);
            builder.DefineDynamicModule(name, name + ".dll");
            SetAttribute(builder, typeof(AssemblyTitleAttribute), title);
            SetAttribute(builder, typeof(AssemblyDescriptionAttribute), "Tool description");
            SetAttribute(builder, typeof(AssemblyProductAttribute), "Product");
            SetAttribute(builder, typeof(AssemblyFileVersionAttribute), fileVersion);
            builder.Save(name + ".dll");
            return Path.Combine(directory, name + ".dll");
        }

        static void SetAttribute(AssemblyBuilder builder, Type attribute, string value)
        {
            // Uses the attribute's constructor that takes one string.
            builder.SetCustomAttribute(new CustomAttributeBuilder(attribute.GetConstructor(new[] { typeof(string) }), new object[] { value }));
        }
    }
}
