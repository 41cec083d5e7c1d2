using System.IO;
using Pelratec.BasisTransport;
using Xunit;

namespace BasisTransport.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ChangedMobileSyncPath_IsSaved_AndReadBackByAFreshLoad()
        {
            using (new Tray())
            {
            }
            Configuration config = Tray.Config;
            string path = Path.Combine(Path.GetTempPath(), "mobile-sync");
            config.MobileSyncPath = path;
            config.Save();

            // Changed only in memory, so Load must bring back the saved value.
            config.MobileSyncPath = "changed in memory only";
            config.Load();

            Assert.Equal(path, config.MobileSyncPath);
            // Backslashes become '/' so the file opens off Windows.
            Assert.Contains("<mobileSync path=\"" + path + "\"", File.ReadAllText(Configuration.ConfigPathAndFile.Replace('\\', '/')));
        }
    }
}
