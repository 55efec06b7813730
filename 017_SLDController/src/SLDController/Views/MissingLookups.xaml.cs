using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SLDController.Views;

/// <summary>
/// Interaction logic for MissingLookups.xaml
/// </summary>
public partial class MissingLookups : Window, INotifyPropertyChanged
{
    private readonly string _hotfolder;
    private string _selectedLookup;
    public IRelayCommand AddLookupCommand { get; set; }

    public MissingLookups(string hotfolder)
    {
        // Created before the bindings of InitializeComponent read it.
        AddLookupCommand = new RelayCommand<object>(OnAdd, CanAdd);
        InitializeComponent();
        _hotfolder = hotfolder;

    }

    /// <summary>
    /// The "ignore" parameter is always enabled; any other parameter needs a selected lookup.
    /// </summary>
    private bool CanAdd(object obj)
    {
        if (obj as string == "ignore")
            return true;
        return SelectedLookup != null;
    }

    /// <summary>
    /// With "add", the editor opens for the selected folder, only if one is selected; any other
    /// parameter opens it regardless. Close runs after ShowDialog returns, so this dialog stays
    /// open while the editor is up.
    /// </summary>
    private void OnAdd(object arg)
    {
        if (arg as string == "add")
        {
            if (SelectedLookup == null)
                return;
            var leditWindow = new LookupEdit { HotFolder = _hotfolder, FolderName = SelectedLookup };
            leditWindow.ShowDialog();
        }
        else
        {
            var leditWindow = new LookupEdit();
            leditWindow.ShowDialog();
        }
        Close();
    }

    /// <summary>
    /// Registered under the LookupList name, which XAML bindings resolve against.
    /// </summary>
    public static readonly DependencyProperty MissingLookupsProperty = DependencyProperty.Register(
        nameof(LookupList), typeof(List<string>), typeof(MissingLookups), new PropertyMetadata(null));

    public List<string> LookupList
    {
        get => (List<string>)GetValue(MissingLookupsProperty);
        set => SetValue(MissingLookupsProperty, value);
    }

    public string SelectedLookup
    {
        get => _selectedLookup;
        set
        {
            // Skipping equal values avoids redundant change notifications and command re-queries.
            if (value == _selectedLookup)
                return;
            _selectedLookup = value;
            OnPropertyChanged(nameof(SelectedLookup));
            // Re-evaluates CanAdd so add-bound controls follow the selection.
            AddLookupCommand.NotifyCanExecuteChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
