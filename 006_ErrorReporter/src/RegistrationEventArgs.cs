/*
 * Defines the action kinds and the payload that Activation raises through regAlert; the
 * constructor fixes the action, and object initializers fill the public fields.
 */
using System;

namespace ErrorReporter
{
    public enum RegisterAction
    {
        Cancel = 0,
        Activate = 1,
        Deactivate = 2
    }
    public class RegistrationEventArgs : EventArgs
    {
        public RegisterAction registerAction;
        public string UserName;
        public string Key;
        public bool Success;
        public bool IsCritical;
        public Guid InstallGuid;
        public string Message;
        public DateTime? ExpiryDate;
        public RegistrationEventArgs(RegisterAction action)
        {
            this.registerAction = action;
        }
    }
}
