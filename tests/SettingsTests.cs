using System.IO;
using Player;
using Xunit;

public class SettingsTests
{
    // Settings is a singleton that loads SettingsFile.txt (in the working directory) when made;
    // dropping it stands for a new start of the game.
    private static void dropSettingsInstance()
    {
        Fields.SetStatic(typeof(Settings), "INSTANCE", null);
    }

    [Fact]
    public void WrittenSettingIsReadBackFromSettingsFile()
    {
        string oldDirectory = Directory.GetCurrentDirectory();
        string tempDirectory = Directory.CreateTempSubdirectory().FullName;
        try
        {
            Directory.SetCurrentDirectory(tempDirectory);
            dropSettingsInstance();
            Settings.Instance.setSetting("MASTER_VOLUME", "0.5");
            Settings.Instance.WriteSettingToFile("MASTER_VOLUME");
            dropSettingsInstance();
            Assert.Equal("0.5", Settings.Instance.getSetting("MASTER_VOLUME"));
            Assert.Equal(new[] { "MASTER_VOLUME 0.5" }, File.ReadAllLines("SettingsFile.txt"));
        }
        finally
        {
            Directory.SetCurrentDirectory(oldDirectory);
            dropSettingsInstance();
            Directory.Delete(tempDirectory, true);
        }
    }
}
