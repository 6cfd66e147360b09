/*
 * Starts the program by taking the config file path from the first command-line argument, or using
 * config.xml beside the executable. It builds the InfoController from that file and shows the main
 * window with it. Any exception during startup is shown in a message box and ends the app with
 * code 1. On exit, the exit code that the window stored in the controller becomes the process exit
 * code.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;

namespace InfoBlende2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        InfoController ic;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                String file;

                // Only the first argument is used, as the config path; any further arguments are
                // ignored.
                if (e.Args.Length > 0)
                {
                    file = e.Args[0];
                }
                else
                {
                    file = AppDomain.CurrentDomain.BaseDirectory + "\\config.xml";
                }

                ic = new InfoController(file);
                MainWindow win = new MainWindow(ic);
                win.Show();

                Dispatcher.Run();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Code 1 marks a failed start, which includes the first run that only writes a new
                // config.xml.
                this.Shutdown(1);
            }
        }

        private void Application_Exit(Object sender, ExitEventArgs e)
        {
            try
            {
                // If startup failed before ic was set, reading it throws and the empty catch keeps
                // the code passed to Shutdown, here 1.
                e.ApplicationExitCode = ic.ExitCode;
            }
            catch (Exception)
            { }
        }

        public static void WriteEntry(String sEvent, int sId, int sType)
        {
            System.Diagnostics.EventLogEntryType eType;
            // Values outside 0 to 2 fall back to Information, like 0.
            switch (sType)
            {
                case 0:
                    eType = System.Diagnostics.EventLogEntryType.Information;
                    break;
                case 1:
                    eType = System.Diagnostics.EventLogEntryType.Warning;
                    break;
                case 2:
                    eType = System.Diagnostics.EventLogEntryType.Error;
                    break;
                default:
                    eType = System.Diagnostics.EventLogEntryType.Information;
                    break;
            }

            try
            {
                // Writes under the "InfoBlende" source, and any failure is ignored, for example a
                // source that is not registered and cannot be created without rights.
                System.Diagnostics.EventLog.WriteEntry("InfoBlende", sEvent, eType, sId);
            }
            catch (Exception)
            { }
        }
    }
}
