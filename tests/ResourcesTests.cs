using System.Collections;
using System.Linq;
using System.Resources;
using Xunit;

namespace ValreTor.WPF.Tests
{
    public class ResourcesTests
    {
        /// <summary>
        /// Every picture that MainWindow.xaml and MainWindow.cs load through a relative or pack
        /// address must be compiled into the program.
        /// </summary>
        [Fact]
        public void EveryPictureTheWindowNamesIsCompiledIn()
        {
            var assembly = typeof(InternetCS).Assembly;
            string[] keys;
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("ValreTor.WPF.g.resources")))
            {
                keys = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToArray();
            }
            // The keys are the lower-cased paths with spaces escaped.
            foreach (var name in new[] { "Logo.png", "Logo.ico", "Play1.png", "Pause1.png", "LogoPlay1.png", "LogoPause1.png", "Favorite1.png", "Favorite3.png", "Favorite add1.png", "Favorite add2.png" })
            {
                Assert.Contains(("images/" + name).ToLowerInvariant().Replace(" ", "%20"), keys);
            }
        }

        [Fact]
        public void PopupLogoLoads()
        {
            Assert.True(Properties.Resources.Logo.Width > 0);
        }
    }
}
