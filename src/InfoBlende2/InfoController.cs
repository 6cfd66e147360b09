/*
 * Loads the display configuration from an XML file and keeps the exit code that MainWindow sets
 * and App reports on exit. A missing file is first written with default values and then reported
 * as an exception. The first run therefore ends with a message, and the next run reads the new
 * file. Minutes and Seconds supply the countdown label suffixes in the configured language.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using System.IO;

namespace InfoBlende2
{
    public class InfoController
    {
        private Configuration config;
        /// <summary>
        /// Stays 1 unless a button or the countdown sets it, which is the same code that App passes
        /// to Shutdown when startup fails.
        /// </summary>
        private int exitCode = 1;
        public InfoController(String file)
        {
            config = LoadConfig(file);
        }

        public Configuration Config
        {
            get
            {
                return this.config;
            }
        }

        public int ExitCode
        {
            get { return this.exitCode; }
            set { this.exitCode = value; }
        }

        private Configuration LoadConfig(String file)
        {
            // Throws even when writing the default file succeeded, so a first run always ends
            // here, and App shows the message asking for a restart.
            if (!File.Exists(file))
            {
                DefaultConfig(file);
                throw new Exception(file + " erzeugt. Bitte Blende erneut starten");
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                // Reads in the system ANSI code page to match DefaultConfig, not in UTF-8. The
                // reader is closed also when Deserialize throws.
                using (StreamReader reader = new StreamReader(file, System.Text.Encoding.Default))
                {
                    Configuration c = (Configuration)serializer.Deserialize(reader);
                    return c;
                }
            }
            catch (Exception e)
            {
                // Wraps any read or XML error, keeping the inner message after a blank line, for
                // App's message box.
                throw new Exception("Fehler beim Verarbeiten der " + file + ". Bitte prüfen.\n\n" + e.Message);
            }
        }

        private void DefaultConfig(String file)
        {
            // Starts from the constructor defaults and changes only three things: the abort text,
            // a close timer of 3600 seconds (one hour), and a help text listing the tag syntax
            // that MainWindow parses.
            Configuration c = new Configuration();
            c.ButtonAbortText = "Abbruch";
            c.CloseTimer = 3600;
            c.Text = "Textoptionen:\n\n       [b]FETT[/b]\n       [u]unterstrichen[/u]\n       [l]http://www.link.de[/l]\n       [l=http://www.link.de]Linkname[/l]\n       [l=c:\\temp\\test.pdf]Quickguide[/l]\n       [c=#FF0000]Farbig mit Hex-Farbwert[/c]\n\nBitte beachten: Tabstops werden von jedem Editor unterschiedlich interpretiert, daher ist ggf. eine Anpassung vorzunehmen, damit die Darstellung in der Blende wie gewünscht vorliegt.\n\nTextausrichtung über <TextAlign> mit den Parametern \"Left\", \"Right\", \"Center\" oder \"Justify\" (Standard) möglich.\nIst CloseTimer > 0, wird die Blende nach der angegebenen Zeit in Sekunden automatisch geschlossen. Zurückgegeben wird in diesem Fall dann der \"ButtonOKExitCode\".\nMit <AcceptText> kann optional ein Text, welcher bestätigt werden muss, festgelegt werden. (Funktioniert nicht zusammen mit aktivem CloseTimer)";

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                // false replaces any content already in the file.
                StreamWriter writer = new StreamWriter(file, false, System.Text.Encoding.Default);
                serializer.Serialize(writer, c);
                writer.Close();
            }
            catch (Exception e)
            {
                // Any failure, such as a directory without write permission, is reported as a
                // config that is missing and cannot be created.
                throw new Exception("config.xml nicht vorhanden und kann nicht erstellt werden. Bitte Verzeichnisberechtigung prüfen.\n\n" + e.Message);
            }
        }

        public String Minutes
        {
            get
            {
                // Language is compared ignoring case, so "DE" counts as German. Any value other
                // than de or en gives both texts joined by a slash.
                if (config.Language.Equals("de", StringComparison.OrdinalIgnoreCase))
                {
                    return "Minuten verbleibend";
                }
                else if (config.Language.Equals("en", StringComparison.OrdinalIgnoreCase))
                {
                    return "minutes left";
                }

                return "Minuten verbleibend / minutes left";
            }
        }

        public String Seconds
        {
            get
            {
                // Uses the same language choice as Minutes.
                if (config.Language.Equals("de", StringComparison.OrdinalIgnoreCase))
                {
                    return "Sekunden verbleibend";
                }
                else if (config.Language.Equals("en", StringComparison.OrdinalIgnoreCase))
                {
                    return "seconds left";
                }
                return "Sekunden verbleibend / seconds left";
            }
        }
    }
}
