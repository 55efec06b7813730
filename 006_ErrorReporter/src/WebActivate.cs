using System;
using System.Net.Http;

namespace ErrorReporter
{
    // this class contains the user registration alert
    public class WebActivate
    {
        // event to allow other objects to show messages or error messages on informing the user of the success or otherwise of registration/activation
        public class AlertEventArgs : EventArgs
        {
            /// <summary>
            /// Public fields rather than properties, so these are set directly in the initializer
            /// below.
            /// </summary>
            public bool success;    // was the user registration a success
            public bool activated;  // whether this client is activated
            /// <summary>
            /// The meaning of the values is defined by whoever raises the alert; no enum restricts
            /// them.
            /// </summary>
            public byte type;       // what was the type of registration
            public DateTime expiry; // date of licence expiry
            public string message;  // output string if required
        }
        public delegate void AlertHandler(object sender, AlertEventArgs e);
        /// <summary>
        /// Static, so subscribers stay referenced until they unsubscribe.
        /// </summary>
        public static event AlertHandler Alert;

        /// <summary>
        /// Private and not called inside this class.
        /// </summary>
        private static void NotifyAlert(bool success, bool activated, byte type, DateTime expiry, string message)
        {
            if (Alert != null)
            {
                AlertEventArgs e = new AlertEventArgs
                {
                    success = success,
                    activated = activated,
                    type = type,
                    expiry = expiry,
                    message = message
                };

                // Sender is null because the event is static and has no instance to pass.
                Alert(null, e);
            }
        }
    }
}
