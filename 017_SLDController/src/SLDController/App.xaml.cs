/*
 * Keeps the WPF application to a single running instance and reports fatal errors. OnStartup
 * claims a named system mutex, exits if another process already holds it, then hooks the
 * dispatcher and AppDomain unhandled-exception events so that either one shows the exception text
 * and shuts down.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Threading;
using System.Runtime.Versioning;

namespace SLDController
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    
    public partial class App : Application
    {
        /// <summary>
        /// Static so the mutex stays referenced for the life of the process, and a second launch
        /// finds the name taken.
        /// </summary>
        private static Mutex _mutex;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "<保留中>")]
        protected override void OnStartup(StartupEventArgs e)
        {
            // createdNew is false when another process already created this name.
            _mutex = new Mutex(true, "SldController6", out bool createdNew);
            if (!createdNew)
            {
                MessageBox.Show("SldController is already running", "Check", MessageBoxButton.OK, MessageBoxImage.Warning);
                Current.Shutdown();
                // WPF would still open the StartupUri window after OnStartup, so this copy ends here.
                Environment.Exit(0);
            }
            // Handlers are attached only after the single-instance check passes.
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            base.OnStartup(e);
        }

        /// <summary>
        /// Handles exceptions raised on the UI dispatcher thread.
        /// </summary>
        private void Current_DispatcherUnhandledException(
            object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.ToString(), "Sorry, A fatal error, type 1, has occurred", MessageBoxButton.OK, MessageBoxImage.Error);
            Current.Shutdown();
        }

        /// <summary>
        /// Handles exceptions from any thread in the AppDomain, including those outside the
        /// dispatcher.
        /// </summary>
        private void CurrentDomain_UnhandledException(
            object sender,
            UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.ExceptionObject.ToString(), "Sorry,A fatal error, type 2, has occurred", MessageBoxButton.OK, MessageBoxImage.Error);
            Current.Shutdown();
        }
    }

}
