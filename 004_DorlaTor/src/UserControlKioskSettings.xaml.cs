/*
 * Hosts the kiosk settings view. On its first load, it hands the IRalrenoData from the RalrenoData
 * dependency property to the RalrenoViewData instance in its resources, so that property must be
 * set before the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using BeltaLix.Ralreno;

namespace DorlaTor {
    /// <summary>
    /// Interaction logic for UserControlKioskSettings.xaml
    /// </summary>
    public partial class UserControlKioskSettings : UserControl {
        public static readonly DependencyProperty RalrenoDataProperty =
            DependencyProperty.Register("RalrenoData", typeof(IRalrenoData), typeof(UserControlKioskSettings));

        public IRalrenoData RalrenoData
        {
            get { return (IRalrenoData)GetValue(RalrenoDataProperty); }
            set { SetValue(RalrenoDataProperty, value); }
        }
        public UserControlKioskSettings()
        {
            InitializeComponent();
            // The cast uses as, so a missing resource or one of another type leaves the field
            // null.
            ralrenoViewData = Resources["RalrenoViewData"] as RalrenoViewData;
        }

        RalrenoViewData ralrenoViewData;
        private async void UserControlRalrenoKiosk_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsLoaded1)
                return;
            // Set before loading, so a second Loaded during the await does not load again.
            IsLoaded1 = true;
            await ralrenoViewData.GetDataAsync(RalrenoData);
        }
        /// <summary>
        /// Keeps data loading to a single run, even if the control loads again.
        /// </summary>
        bool IsLoaded1;
    }
}
