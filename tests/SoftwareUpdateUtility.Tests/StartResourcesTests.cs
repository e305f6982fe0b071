/*
 * Checks what is compiled into the program: every public static string in Resources has a value,
 * two of them hold fixed text, and the embedded tray icon loads.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using SoftwareUpdateUtility.Properties;
using Xunit;

namespace SoftwareUpdateUtility.Tests
{
    /// <summary>
    /// What the start reads from the built program.
    /// </summary>
    public class StartResourcesTests
    {
        [Fact]
        public void EveryResourceStringIsThere()
        {
            // Reflection goes over each public static property; the non-string ones are skipped.
            foreach (PropertyInfo property in typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (property.PropertyType == typeof(string))
                {
                    // The property name is the assertion message, so a failure names the empty
                    // resource.
                    Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
                }
            }
            Assert.Equal("開く", Resources.S_OPEN);
            Assert.Equal("終了", Resources.S_EXIT);
        }

        [Fact]
        public void TrayIconLoadsAsAnIcon()
        {
            // The resource name is the namespace, then the folder, then the file name, joined by
            // dots.
            using (Stream stream = typeof(Common).Assembly.GetManifestResourceStream("SoftwareUpdateUtility.Images.NotifyIcon.ico"))
            using (Icon icon = new Icon(stream))
            {
                Assert.Equal(16, icon.Width);
            }
        }
    }
}
