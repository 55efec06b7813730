using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BeltaLix;
using SLDController.ViewData;
using SLDStatus;
using Upgrade;

namespace SLDController.Views;

/// <summary>
/// The main window: order grid, printer panel, message log and the main commands. Loading it
/// starts the controller.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// The order grid. Static because MainViewData scrolls new orders into view through it.
    /// </summary>
    public static DataGrid dataGridOrders;

    private readonly MainViewData _mainViewData;

    public MainWindow()
    {
        InitializeComponent();
        dataGridOrders = OrdersGrid;
        _mainViewData = (MainViewData)DataContext;
        _mainViewData.closeEvent += (_, _) => Close();
    }

    /// <summary>
    /// The placement is restored once the window has its native handle.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        this.SetPlacement(Properties.Settings.Default.MainWindowPlacement);
    }

    /// <summary>
    /// Starts the controller: database upgrade, message log, printers, order processing and its
    /// timers, order server, hot folder and the status reporting.
    /// </summary>
    private async void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The database lies where the data classes open it: DataDirectory, else the current folder.
        string dataFolder = AppDomain.CurrentDomain.GetData("DataDirectory")?.ToString() ?? Directory.GetCurrentDirectory();
        Dictionary<string, bool> upgradeSteps = await new UpgradeSldData().CheckData(dataFolder);

        SLDStatus.MessageMonitor.MainDispatcher = Dispatcher;
        foreach (KeyValuePair<string, bool> step in upgradeSteps.Where(p => !p.Value))
            SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Data, $"Database upgrade failed: {step.Key}");

        await _mainViewData.StartMainViewDataAsync();
        await _mainViewData.ResetPrintersAsync();
        await _mainViewData.StartServer();

        Properties.Settings settings = Properties.Settings.Default;
        _mainViewData.StartHotFolder(settings.HotFolderFolder, settings.EnableHotFolder, settings.HotFolderDelete);

        ServiceManager serviceManager = ServiceManager.ServiceManagerInstance;
        serviceManager.Server = settings.ImageflowServer;
        serviceManager.Port = settings.ImageflowPort;
        serviceManager.IsEnabled = settings.EnableRemoteOrders;
    }

    private void MainWindow_OnClosing(object sender, CancelEventArgs e)
    {
        Properties.Settings.Default.MainWindowPlacement = this.GetPlacement();
        Properties.Settings.Default.Save();

        _mainViewData.StopTimer();
        _mainViewData.Dispose();
    }
}
