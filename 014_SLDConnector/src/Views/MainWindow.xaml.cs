using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SLDConnector.Views;

/// <summary>
/// The main window. Loading it starts the program: printers, order processing and its timer,
/// the gRPC server and the kiosk folders, in that order.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// The order grid, static because MainViewData scrolls it from a static method.
    /// </summary>
    public static DataGrid dataGridOrders = null!;

    private readonly MainViewData _mainViewData = new();

    public MainWindow()
    {
        InitializeComponent();
        dataGridOrders = OrdersGrid;
        DataContext = _mainViewData;
        // Close may be asked from inside Closing, so it is posted.
        _mainViewData.closeEvent += (_, _) => Dispatcher.BeginInvoke(Close);
        SourceInitialized += (_, _) => this.SetPlacement(Properties.Settings.Default.MainWindowPlacement);
        Loaded += MainWindow_Loaded;
        Closing += MainWindow_Closing;
        Closed += (_, _) => _mainViewData.Dispose();
    }

    /// <summary>
    /// Without printers the rest is not started; Settings and Rescan stay available.
    /// </summary>
    private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        SLDStatus.MessageMonitor.MainDispatcher = Dispatcher;
        if (await _mainViewData.StartMainViewDataAsync())
        {
            await _mainViewData.ResetPrintersAsync();
            _mainViewData.SetDisabled();
            await _mainViewData.StartServer();
            await _mainViewData.StartXml();
        }
        _mainViewData.Started = true;
    }

    /// <summary>
    /// The placement is saved every time; closing by the window frame goes through CloseCommand
    /// first, which saves the disabled printers and stops the order timer, then closes again.
    /// </summary>
    private void MainWindow_Closing(object? sender, CancelEventArgs e)
    {
        Properties.Settings.Default.MainWindowPlacement = this.GetPlacement();
        Properties.Settings.Default.Save();
        if (_mainViewData.CloseCommand.CanExecute(null))
        {
            e.Cancel = true;
            _mainViewData.CloseCommand.Execute(null);
        }
    }
}
