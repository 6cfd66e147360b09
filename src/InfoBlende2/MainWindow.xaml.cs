/*
 * Builds the message window from the controller's configuration. The constructor applies fonts,
 * size, alignment, parsed text, buttons and the countdown, in that order. Text containing [b],
 * [u], [c=…], [l] or [l=…] tags is split into blocks, each marked with a flag sum, and turned into
 * WPF inlines. OK, Cancel and the final countdown tick each store an exit code in the shared
 * InfoController and set closing before calling Close. Any other close request only minimizes the
 * window. When an accept text is shown, OK stays disabled until its checkbox is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace InfoBlende2
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        InfoController ic;
        /// <summary>
        /// Set by the buttons and the last timer tick so that Window_Closing lets the close go
        /// through; while false, a close request minimizes the window instead.
        /// </summary>
        Boolean closing;
        /// <summary>
        /// Remaining time in milliseconds, reduced by 1000 on each tick.
        /// </summary>
        int closingTimer;
        String timerText;

        public MainWindow(InfoController c)
        {
            InitializeComponent();

            ic = c;

            CustomizeComponent();
        }

        /// <summary>
        /// Must run after InitializeComponent, because every step writes to named XAML controls.
        /// </summary>
        private void CustomizeComponent()
        {
            FontCustomize();
            SizeCustomize();
            TextAlignCustomize();
            ContentCustomize();
            ButtonCustomize();
            CloseCustomize();
        }

        private void FontCustomize()
        {
            try
            {
                labelHeadline.FontFamily = new FontFamily("Valvivia Type");
                labelText.FontFamily = new FontFamily("Valvivia Type");
                checkBoxAccept.FontFamily = new FontFamily("Valvivia Type");
                textBlockCombo.FontFamily = new FontFamily("Valvivia Type");
            }
            catch (Exception)
            { }

            // The headline is one point larger than the rest, so 12 gives 13.
            labelHeadline.FontSize = ((ic.Config.FontSize) + 1);
            labelText.FontSize = ic.Config.FontSize;
            checkBoxAccept.FontSize = ic.Config.FontSize;
            textBlockCombo.FontSize = ic.Config.FontSize;
        }

        private void SizeCustomize()
        {
            // Clamps to the primary screen. For example, a Height of 2000 on a 1080-high screen
            // gives 1080, which then takes the borderless branch below.
            this.Height = Math.Min(ic.Config.Height, SystemParameters.PrimaryScreenHeight);
            this.Width = Math.Min(ic.Config.Width, SystemParameters.PrimaryScreenWidth);

            // Set Window in the Top left corner and disable border and movement if windows is in full size
            if (this.Height == SystemParameters.PrimaryScreenHeight)
            {
                this.WindowStyle = WindowStyle.None;
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Top = 0;
                this.Left = 0;
            }

            // Sizes the text from the clamped window size. With 750 x 500 the text gets 700 x 290,
            // or 270 when an accept text is set.
            labelText.Width = this.Width - 50;
            labelText.Height = this.Height - 210;

            labelHeadline.Width = this.Width - 50;

            // Trimmed so that the default single space means no accept text. The text area then
            // loses 20 units to make room for the checkbox row.
            if (ic.Config.AcceptText.Trim().Length > 0)
            {
                labelText.Height = labelText.Height - 20;
                checkBoxAccept.Width = this.Width - 54;
                textBlockCombo.Width = checkBoxAccept.Width - 20;
            }
        }

        private void TextAlignCustomize()
        {
            // Only the exact, case-sensitive values "Center", "Right" and "Left" change anything.
            // "Justify" or any other value keeps the alignment set in the XAML.
            if (ic.Config.TextAlign.Equals("Center"))
            {
                labelHeadline.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                labelText.TextAlignment = TextAlignment.Center;
            }
            else if (ic.Config.TextAlign == "Right")
            {
                labelHeadline.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                labelText.TextAlignment = TextAlignment.Right;
            }
            else if (ic.Config.TextAlign == "Left")
            {
                labelHeadline.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                labelText.TextAlignment = TextAlignment.Left;
            }
        }

        private void ButtonCustomize()
        {
            // With an empty abort text, OK takes Cancel's margin and therefore sits where Cancel
            // would be, and Cancel is hidden.
            if (ic.Config.ButtonAbortText.Length != 0)
            {
                buttonCancel.Content = ic.Config.ButtonAbortText;
            }
            else
            {
                buttonOK.Margin = buttonCancel.Margin;

                buttonCancel.IsEnabled = false;
                buttonCancel.Visibility = Visibility.Hidden;
            }

            if (ic.Config.ButtonOKText.Length != 0)
            {
                buttonOK.Content = ic.Config.ButtonOKText;
            }
            else
            {
                buttonOK.Visibility = Visibility.Hidden;
            }
        }

        private void CloseCustomize()
        {
            // CloseTimer is in seconds, while the countdown and the progress bar work in
            // milliseconds, so 3600 gives 3,600,000.
            if (ic.Config.CloseTimer > 0)
            {
                dockPanelTimer.Visibility = Visibility.Visible;
                labelTimer.Visibility = Visibility.Visible;
                progressBar1.Visibility = Visibility.Visible;

                // A DispatcherTimer ticks on the UI thread, so timer_Tick can change controls
                // directly.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += timer_Tick;

                closingTimer = ic.Config.CloseTimer * 1000;
                progressBar1.Maximum = ic.Config.CloseTimer * 1000;

                // Fills the label before the timer starts, so the full time shows right away
                // instead of after the first tick.
                SetTimerText();
                timer.Start();
            }
            else
            {
                // The accept checkbox is offered only when there is no countdown, and OK stays
                // disabled until the box is checked.
                if (ic.Config.AcceptText.Trim().Length > 0)
                {
                    textBlockCombo.Text = ic.Config.AcceptText.Trim();
                    checkBoxAccept.Visibility = Visibility.Visible;
                    buttonOK.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Each tick takes one second off and sets the bar to the elapsed time, so 3,600,000
        /// becomes 3,599,000 with bar value 1000. A tick that finds 1000 ms or less left closes
        /// with the OK exit code, so a CloseTimer of 1 closes on the first tick.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (closingTimer > 1000)
            {
                closingTimer = closingTimer - 1000;
                progressBar1.Value = progressBar1.Maximum - closingTimer;
                SetTimerText();
            }
            else
            {
                closing = true;

                ic.ExitCode = ic.Config.ButtonOKExitCode;
                this.Close();
            }

            // When exactly one minute is left, a window that Window_Closing minimized is restored
            // to normal size.
            if (closingTimer == 60 * 1000)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void SetTimerText()
        {
            // Above two minutes, the label shows whole minutes by integer division, so 150,000 ms
            // shows 2. From 120,000 ms down it shows seconds, so 120,000 ms shows 120.
            if (closingTimer > 2 * 60 * 1000)
            {
                timerText = Convert.ToString(closingTimer / 1000 / 60) + " " + ic.Minutes;
            }
            else
            {
                timerText = Convert.ToString(closingTimer / 1000) + " " + ic.Seconds;
            }
            labelTimer.Content = timerText;
        }

        private void ContentCustomize()
        {
            this.Title = ic.Config.Title.Trim();
            labelHeadline.Content = ic.Config.Subtitle;

            // Trimmed before parsing. All indexes below refer to this string, which the loop
            // itself can lengthen.
            String text = ic.Config.Text.Trim();
            InlineCollection labelTextInlines = labelText.Inlines;
            List<TextFormatBlock> fBlocks = new List<TextFormatBlock>();

            // Clears the label's text before inlines are added, so only the parsed runs are shown.
            labelText.Text = "";

            // Without any opening tag, the whole text becomes one plain run, and any closing tags
            // then appear literally.
            if (!text.Contains("[b]") && !text.Contains("[u]") && !text.Contains("[l]") && !text.Contains("[l=") && !text.Contains("[c="))
            {
                labelTextInlines.Add(new Run(text));
            }
            else
            {
                String TextBlock;
                String color = "";
                // type is a sum of flags for the open tags: bold 1, underline 2, colour 4, link 8.
                // Each opening tag adds its flag and each closing tag subtracts it.
                int type = 0;
                // oldpos marks where the current block starts. Each tag ends the block before it
                // and moves oldpos past itself, so tag characters never end up in a block.
                int oldpos = 0;
                // Runs up to and including text.Length so the last block is emitted. The bound is
                // read on every pass because Insert can make text longer.
                for (int pos = 0; pos <= text.Length; pos++)
                {
                    // Inside a colour, a block that starts after another tag gets the colour
                    // value and ']' in front again, so every block with a sum of 4 to 7 has them.
                    if (oldpos == pos && type >= 4 && type < 8 && !text.Substring(pos - 3, 3).Equals("[c="))
                    {
                        // For "[c=#00F]a[b]b[/b]", color is "#00F]" and block "#00F]a" gets type
                        // 4. The colour is then inserted right after "[b]", giving block "#00F]b"
                        // with type 5. Substring(pos - 3) is only reached once type is at least 4,
                        // when pos is already past a tag and so at least 3.
                        text = text.Insert(pos, color);
                    }

                    // At the end, the text after the last tag becomes the final block with the
                    // current flag sum.
                    if (pos == text.Length)
                    {
                        TextBlock = text.Substring(oldpos, pos - oldpos);
                        if (TextBlock.Length > 0)
                        {
                            fBlocks.Add(new TextFormatBlock(TextBlock, type));
                        }
                    }

                    if (pos <= (text.Length - 3))
                    {
                        if (text.Substring(pos, 3).Equals("[b]"))
                        {
                            TextBlock = text.Substring(oldpos, pos - oldpos);
                            if (TextBlock.Length > 0)
                            {
                                fBlocks.Add(new TextFormatBlock(TextBlock, type));
                            }
                            oldpos = pos + 3;
                            type++;
                        }

                        if (text.Substring(pos, 3).Equals("[u]"))
                        {
                            TextBlock = text.Substring(oldpos, pos - oldpos);
                            if (TextBlock.Length > 0)
                            {
                                fBlocks.Add(new TextFormatBlock(TextBlock, type));
                            }
                            oldpos = pos + 3;
                            type = type + 2;
                        }

                        if (text.Substring(pos, 3).Equals("[c="))
                        {
                            TextBlock = text.Substring(oldpos, pos - oldpos);
                            if (TextBlock.Length > 0)
                            {
                                fBlocks.Add(new TextFormatBlock(TextBlock, type));
                            }
                            // The colour value is everything after "[c=" up to the first ']', with
                            // the ']' added back, such as "#FF0000]". oldpos stays just after
                            // "[c=", so the value remains at the front of the block for the
                            // rendering step to split off.
                            color = text.Substring(pos + 3).Split(new char[] { ']' }, 2)[0] + "]";
                            oldpos = pos + 3;
                            type = type + 4;
                        }

                        // Both link forms skip three characters. For "[l=" the block keeps
                        // "url]name", and for "[l]" the ']' is skipped, so the block is just the
                        // url.
                        if (text.Substring(pos, 3).Equals("[l=") || text.Substring(pos, 3).Equals("[l]"))
                        {
                            TextBlock = text.Substring(oldpos, pos - oldpos);
                            if (TextBlock.Length > 0)
                            {
                                fBlocks.Add(new TextFormatBlock(TextBlock, type));
                            }
                            oldpos = pos + 3;
                            type = type + 8;
                        }
                        // Closing tags are four characters long, so they are only tested while at
                        // least four characters remain.
                        if (pos <= (text.Length - 4))
                        {
                            if (text.Substring(pos, 4).Equals("[/b]"))
                            {
                                TextBlock = text.Substring(oldpos, pos - oldpos);
                                if (TextBlock.Length > 0)
                                {
                                    fBlocks.Add(new TextFormatBlock(TextBlock, type));
                                }
                                oldpos = pos + 4;

                                type--;
                            }

                            if (text.Substring(pos, 4).Equals("[/u]"))
                            {
                                TextBlock = text.Substring(oldpos, pos - oldpos);
                                if (TextBlock.Length > 0)
                                {
                                    fBlocks.Add(new TextFormatBlock(TextBlock, type));
                                }
                                oldpos = pos + 4;
                                type = type - 2;
                            }

                            if (text.Substring(pos, 4).Equals("[/c]"))
                            {
                                TextBlock = text.Substring(oldpos, pos - oldpos);
                                if (TextBlock.Length > 0)
                                {
                                    fBlocks.Add(new TextFormatBlock(TextBlock, type));
                                }
                                oldpos = pos + 4;
                                type = type - 4;
                            }

                            if (text.Substring(pos, 4).Equals("[/l]"))
                            {
                                TextBlock = text.Substring(oldpos, pos - oldpos);
                                if (TextBlock.Length > 0)
                                {
                                    fBlocks.Add(new TextFormatBlock(TextBlock, type));
                                }
                                oldpos = pos + 4;
                                type = type - 8;
                            }
                        }
                    }
                }

                // Renders each block by its flag sum. Sums without a case, such as a link with
                // bold (9), or negative sums from unmatched closing tags, become plain runs.
                foreach (TextFormatBlock block in fBlocks)
                {
                    BrushConverter bc = new BrushConverter();
                    Run colorRun;
                    Brush b;
                    Hyperlink hyperlink;

                    switch (block.iType)
                    {
                        case 0:
                            labelTextInlines.Add(new Run(block.Text));
                            break;
                        case 1:
                            Run boldRun = new Run(block.Text);
                            labelTextInlines.Add(new Bold(boldRun));
                            break;
                        case 2:
                            labelTextInlines.Add(new Underline(new Run(block.Text)));
                            break;
                        case 3:
                            labelTextInlines.Add(new Bold(new Underline(new Run(block.Text))));
                            break;
                        case 4:
                            // BrushConverter takes a hex value or a colour name. A value it cannot
                            // convert throws out of the constructor, and App shows the message and
                            // exits with 1.
                            b = (Brush)bc.ConvertFrom(block.Text.Split(new char[] { ']' }, 2)[0]);
                            colorRun = new Run(block.Text.Split(new char[] { ']' }, 2)[1]);
                            colorRun.Foreground = b;
                            labelTextInlines.Add(colorRun);
                            break;
                        case 5:
                            b = (Brush)bc.ConvertFrom(block.Text.Split(new char[] { ']' }, 2)[0]);
                            colorRun = new Run(block.Text.Split(new char[] { ']' }, 2)[1]);
                            colorRun.Foreground = b;
                            labelTextInlines.Add(new Bold(colorRun));
                            break;
                        case 6:
                            b = (Brush)bc.ConvertFrom(block.Text.Split(new char[] { ']' }, 2)[0]);
                            colorRun = new Run(block.Text.Split(new char[] { ']' }, 2)[1]);
                            colorRun.Foreground = b;
                            labelTextInlines.Add(new Underline(colorRun));
                            break;
                        case 7:
                            b = (Brush)bc.ConvertFrom(block.Text.Split(new char[] { ']' }, 2)[0]);
                            colorRun = new Run(block.Text.Split(new char[] { ']' }, 2)[1]);
                            colorRun.Foreground = b;
                            labelTextInlines.Add(new Underline(new Bold(colorRun)));
                            break;
                        case 8:
                            // A block containing ']' came from "[l=url]name": the part after ']'
                            // is shown and the part before it is the target. A block without ']'
                            // came from "[l]url" and serves as both. An address that is not
                            // absolute makes new Uri throw, which fails startup like a bad colour.
                            if (block.Text.Contains("]"))
                            {
                                hyperlink = new Hyperlink(new Run(block.Text.Split(new char[] { ']' }, 2)[1]));
                                hyperlink.NavigateUri = new Uri(block.Text.Split(new char[] { ']' }, 2)[0]);
                            }
                            else
                            {
                                hyperlink = new Hyperlink(new Run(block.Text));
                                hyperlink.NavigateUri = new Uri(block.Text);
                            }
                            hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                            labelTextInlines.Add(hyperlink);
                            break;
                        default:
                            labelTextInlines.Add(new Run(block.Text));
                            break;
                    }

                }
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Clears Topmost so the window no longer stays above other windows, such as the
                // one just opened.
                this.Topmost = false;
            }
            catch (Exception) { }
            e.Handled = true;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            closing = true;

            // The code is stored in the shared controller before Close, and App copies it into the
            // process exit code on exit.
            ic.ExitCode = ic.Config.ButtonOKExitCode;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            closing = true;

            ic.ExitCode = ic.Config.ButtonAbortExitCode;
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any close not started by a button or the countdown, such as the title-bar close, is
            // cancelled and the window is minimized instead.
            if (!closing)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
                e.Cancel = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var oHelper = new WindowInteropHelper(this);
            IntPtr hWnd = oHelper.Handle;
        }

        private void checkBoxAccept_Checked(object sender, RoutedEventArgs e)
        {
            // Works with CloseCustomize, which disables OK while an accept text is shown;
            // unchecking disables OK again.
            buttonOK.IsEnabled = true;
        }

        private void checkBoxAccept_Unchecked(object sender, RoutedEventArgs e)
        {
            buttonOK.IsEnabled = false;
        }
    }

    /// <summary>
    /// Holds one stretch of text between tags. iType is the flag sum of the tags open at its start:
    /// 1 bold, 2 underline, 4 colour, 8 link.
    /// </summary>
    class TextFormatBlock
    {
        public TextFormatBlock(String t, int p, String ty)
        {
            Text = t;
            Position = p;
            Type = ty;
        }

        /// <summary>
        /// ContentCustomize uses this constructor, which leaves Position and Type unset.
        /// </summary>
        public TextFormatBlock(String t, int ty)
        {
            Text = t;
            iType = ty;
        }

        public String Text { get; set; }
        public int Position { get; set; }
        public String Type { get; set; }
        public int iType { get; set; }
    }
}
