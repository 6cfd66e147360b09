/*
 * Holds the settings that XmlSerializer reads from and writes to the config file, one element per
 * property. The constructor's values remain for any element the file leaves out.
 */
using System;

namespace InfoBlende2
{
    public class Configuration
    {
        public Configuration()
        {
            // MainWindow clamps Width and Height to the primary screen size.
            Width = 750;
            Height = 500;
            ButtonOKText = "OK";
            ButtonOKExitCode = 0;
            // An empty abort text hides the cancel button, so 999 is returned only when that
            // button is shown and clicked.
            ButtonAbortText = "";
            ButtonAbortExitCode = 999;
            FontSize = 12;
            Title = "Titel";
            Subtitle = "Überschrift";
            Text = "Text";
            TextAlign = "Justify";
            // A single space counts as no accept text, because MainWindow trims the value before
            // testing its length.
            AcceptText = " ";
            // The value is in seconds, and 0 turns the auto-close countdown off.
            CloseTimer = 0;
            Language = "de";
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public string ButtonOKText { get; set; }
        public string ButtonAbortText { get; set; }
        public int ButtonOKExitCode { get; set; }
        public int ButtonAbortExitCode { get; set; }
        public int FontSize { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Text { get; set; }
        public string AcceptText { get; set; }
        public String TextAlign { get; set; }
        public int CloseTimer { get; set; }
        public String Language { get; set; }
    }
}
