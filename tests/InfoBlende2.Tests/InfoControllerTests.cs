/*
 * Tests how InfoController loads an XML settings file: it keeps defaults for missing elements,
 * writes a sample file when none exists, reports broken XML and paths it cannot write, and picks
 * timer words from the Language element. xUnit creates a new instance for each test, so every test
 * gets its own temp folder, which is created in the constructor and removed in Dispose.
 */
using System;
using System.IO;
using Xunit;

namespace InfoBlende2.Tests
{
    public class InfoControllerTests : IDisposable
    {
        private readonly String folder;

        public InfoControllerTests()
        {
            // The "N" format gives 32 hex digits with no hyphens, so concurrent runs never share a
            // folder.
            folder = Path.Combine(Path.GetTempPath(), "InfoBlende2.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive delete is required because the folder still holds config.xml.
            Directory.Delete(folder, true);
        }

        private String WriteSettings(String xml)
        {
            // Each test uses the same file name, and WriteAllText overwrites any earlier content.
            String file = Path.Combine(folder, "config.xml");
            File.WriteAllText(file, xml);
            return file;
        }

        [Fact]
        public void ReadsSettingsAndKeepsDefaultsForMissingElements()
        {
            String file = WriteSettings("<?xml version=\"1.0\"?>\n<Configuration>\n  <Title>Wartung</Title>\n  <CloseTimer>90</CloseTimer>\n  <Language>en</Language>\n</Configuration>");

            InfoController ic = new InfoController(file);

            Assert.Equal("Wartung", ic.Config.Title);
            Assert.Equal(90, ic.Config.CloseTimer);
            Assert.Equal("en", ic.Config.Language);
            // Width is absent from the XML, so the default of 750 must survive loading.
            Assert.Equal(750, ic.Config.Width);
            Assert.Equal(1, ic.ExitCode);
        }

        [Fact]
        public void MissingFileWritesSampleThatLoadsOnNextStart()
        {
            String file = Path.Combine(folder, "config.xml");

            // The first construction writes the sample and then throws; the second construction
            // loads that sample, including CloseTimer 3600.
            Exception e = Assert.Throws<Exception>(() => new InfoController(file));

            Assert.Equal(file + " erzeugt. Bitte Blende erneut starten", e.Message);
            Assert.True(File.Exists(file));
            InfoController ic = new InfoController(file);
            Assert.Equal(3600, ic.Config.CloseTimer);
            Assert.Equal("Abbruch", ic.Config.ButtonAbortText);
        }

        [Fact]
        public void BrokenXmlIsReported()
        {
            // The Title element is never closed, so parsing fails.
            String file = WriteSettings("<Configuration><Title>Wartung</Configuration>");

            Exception e = Assert.Throws<Exception>(() => new InfoController(file));

            Assert.StartsWith("Fehler beim Verarbeiten der " + file + ". Bitte prüfen.", e.Message);
        }

        [Fact]
        public void MissingFileInMissingFolderCannotBeCreated()
        {
            // The "fehlt" subfolder is never created, so the sample cannot be written.
            String file = Path.Combine(folder, "fehlt", "config.xml");

            Exception e = Assert.Throws<Exception>(() => new InfoController(file));

            Assert.StartsWith("config.xml nicht vorhanden und kann nicht erstellt werden", e.Message);
        }

        /// <summary>
        /// "DE" shows the match ignores case, and "fr" falls back to both languages joined with " /
        /// ".
        /// </summary>
        [Theory]
        [InlineData("de", "Minuten verbleibend", "Sekunden verbleibend")]
        [InlineData("DE", "Minuten verbleibend", "Sekunden verbleibend")]
        [InlineData("en", "minutes left", "seconds left")]
        [InlineData("fr", "Minuten verbleibend / minutes left", "Sekunden verbleibend / seconds left")]
        public void TimerWordsFollowLanguage(String language, String minutes, String seconds)
        {
            InfoController ic = new InfoController(WriteSettings("<Configuration><Language>" + language + "</Language></Configuration>"));

            Assert.Equal(minutes, ic.Minutes);
            Assert.Equal(seconds, ic.Seconds);
        }
    }
}
