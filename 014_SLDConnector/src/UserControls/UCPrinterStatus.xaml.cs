/*
 * Code-behind for a user control that exposes two string dependency properties, a printer status
 * and a printing status, so containing XAML can bind values into it. Each CLR property only reads
 * or writes its registered dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace SLDConnector.UserControls
{
	/// <summary>
	/// Interaction logic for UCPrinterStatus.xaml
	/// </summary>
	public partial class UCPrinterStatus : UserControl
    {

		public UCPrinterStatus()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Registered without metadata, so the default value is null and no change callback runs.
		/// </summary>
		public static readonly DependencyProperty PrinterStatusProperty = DependencyProperty.Register("PrinterStatus", typeof(string), typeof(UCPrinterStatus));

        public string PrinterStatus
        {
            get { return (string)GetValue(PrinterStatusProperty); }
            set { SetValue(PrinterStatusProperty, value); }
        }


		public static readonly DependencyProperty PrintingStatusProperty = DependencyProperty.Register("PrintingStatus", typeof(string), typeof(UCPrinterStatus));

		public string PrintingStatus
		{
			get { return (string)GetValue(PrintingStatusProperty); }
			set { SetValue(PrintingStatusProperty, value); }
		}

	}
}
