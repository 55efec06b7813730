/*
 * Runs an external updater program from the application folder and turns its exit code into an
 * update check for the user. CheckUpdatesAsync first runs it with a check-only argument: -1 means
 * the program was missing or could not be run, exit code 0 means an update is available, and any
 * other code means none. When an update exists, a silent check starts the install run at once. An
 * interactive check asks first and shuts the application down after the install run returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace SLDConnector.Updater
{
    public static class AppUpdater
    {
        private const string UpdaterExe = "SLDConnectorUpdater.exe";

        private const string UpdaterPrompt = "There is an SLDConnector update available. Update now?";

        public static async Task CheckUpdatesAsync(bool silent)
        {
            try
            {
                int result = await CallUpdater("/justcheck");
                // -1 is CallUpdater's own marker for a missing or failed updater and is tested
                // before ConvertReturn; silent checks skip the warning.
                if (result == -1)
                {
                    if (!silent)
                    {
                        MessageBox.Show("Cannot check for updates", "Update", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return;
                }
                else if (ConvertReturn(result))  // an update is available
                {
                    // In silent mode the install run starts without a prompt, and the application
                    // keeps running after it returns.
                    if (silent)
                    {
                        await CallUpdater("/checknow");// query to install
                        return;
                    }

                    MessageBoxResult askInstall = MessageBox.Show(UpdaterPrompt, "Update", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (askInstall == MessageBoxResult.Yes)
                    {
                        await CallUpdater("/checknow");// query to install
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    if (!silent)
                    {
                        MessageBox.Show("You have the latest version", "Update", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error encountered", "Update", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// The cast to uint lets exit codes above int.MaxValue be matched as hex literals. Only 0
        /// yields true; the listed codes and every other value, including -1 (0xFFFFFFFF), yield
        /// false.
        /// </summary>
        private static bool ConvertReturn(int result)
        {
            switch ((uint)result)
            {
                case 0: // yes an update is available open Installer to install the update
                    return true;
                case 0xE0000011:// no update available.
                case 0xE0000019:
                default:
                    return false;
            }
        }

        private static Task<int> CallUpdater(string arguments)
        {
            // Runs on a thread-pool thread because WaitForExit blocks until the updater ends. The
            // task's result is the updater's exit code, or -1 if the file is absent, the start
            // throws, or no process object is returned.
            return Task.Run<int>(() => {
                string workingFolder = AppDomain.CurrentDomain.BaseDirectory;
                string updaterFile = Path.Combine(workingFolder, UpdaterExe);
                if (!File.Exists(updaterFile))
                {
                    return -1;
                }
                // Start the child process.
                try
                {
                   // This sets the current directory of the whole application process, not only of
                   // the child process.
                   Directory.SetCurrentDirectory(workingFolder);
                    // Start the child process.
                    using Process p = Process.Start(new ProcessStartInfo(updaterFile, arguments));
                    if (p != null)
                    {
                        // Wait for the process to end.
                        p.WaitForExit();
                        return p.ExitCode;
                    }
                }
                catch (Exception ex)
                {
                    return -1;
                }
                return -1;
            });
        }

    }
}
