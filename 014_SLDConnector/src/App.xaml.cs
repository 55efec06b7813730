using System.Threading;
using System.Windows;

namespace SLDConnector;

/// <summary>
/// Start-up: one copy only, and every unhandled error shown before the program ends.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Static so the named mutex stays referenced while the program runs.
    /// </summary>
    private static Mutex? _mutex;

    protected override void OnStartup(StartupEventArgs e)
    {
        _mutex = new Mutex(true, "SLDConnector6", out bool createdNew);
        if (!createdNew)
        {
            MessageBox.Show("SLDConnector is already running", "Check", MessageBoxButton.OK, MessageBoxImage.Warning);
            Current.Shutdown();
            // WPF would still open the StartupUri window after OnStartup, so this copy ends here.
            Environment.Exit(0);
        }
        Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        base.OnStartup(e);
    }

    private void Current_DispatcherUnhandledException(object sender,
        System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        MessageBox.Show(e.Exception.ToString(), "Sorry, A fatal error, type 1, has occurred", MessageBoxButton.OK, MessageBoxImage.Error);
        Current.Shutdown();
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        MessageBox.Show(e.ExceptionObject.ToString(), "Sorry, A fatal error, type 2, has occurred", MessageBoxButton.OK, MessageBoxImage.Error);
        Current.Shutdown();
    }
}
