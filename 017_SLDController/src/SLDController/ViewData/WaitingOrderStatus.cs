/*
 * Holds the bindable state of one waiting order. The identifying values come from the constructor
 * as plain properties without change notification. The generated Message, Count, Printer and
 * FinishType properties raise change notification, so bound views follow them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BeltaLix.Enums;
using System;

namespace SLDController.ViewData
{
    public partial class WaitingOrderStatus : ObservableObject
    {
        public WaitingOrderStatus(Guid splitOrderId, string orderNumber, string sender, string workingFolder)
        {
            SplitOrderId = splitOrderId;
            OrderNumber = orderNumber;
            Sender = sender;
            WorkingFolder = workingFolder;
        }

        public string WorkingFolder { get; set; }
        public Guid SplitOrderId { get; set; }
        public string OrderNumber { get; set; }
        public string Sender { get; set; }

        [ObservableProperty]
        private string _message = string.Empty;

        [ObservableProperty]
        private int _count;
        /// <summary>
        /// There is no initializer here, so Printer stays null until it is set.
        /// </summary>
        [ObservableProperty]
        private string _printer;

        [ObservableProperty]
        private SuccessStatus _finishType;
    }
}
