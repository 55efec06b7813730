using System;
using System.Threading.Tasks;
using System.Windows;
using ErrorReporter;

namespace SLDController.Registration
{
    /// <summary>
    /// Sends an activation request for this user and machine to the licence service (006
    /// Activation) and shows the service's answer. No key is made and nothing is stored: only an
    /// answer the service accepted counts as registered.
    /// </summary>
    public class Registration
    {
        /// <summary>
        /// Called by the Settings Register command, which does not wait for it; the request can take
        /// several seconds when the service cannot be reached.
        /// </summary>
        public async void Register()
        {
            var (accepted, message) = await ActivateAsync();
            MessageBox.Show(message, "Registration", MessageBoxButton.OK,
                accepted ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }

        /// <summary>
        /// The ActivationUrl setting, when not blank, points the activation address at another
        /// licence service; otherwise 006's address stays.
        /// </summary>
        public async Task<(bool accepted, string message)> ActivateAsync(int retry = 5)
        {
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.ActivationUrl))
            {
                ApiData.Url = Properties.Settings.Default.ActivationUrl;
            }

            var activation = new Activation();
            RegistrationEventArgs? answer = null;
            activation.regAlert += (_, e) => answer = e;

            bool reached = await activation.ActivateApi(new UserRegister
            {
                UserName = Environment.UserName,
                BoxDetails = $"{Environment.MachineName} ({Environment.OSVersion})",
                Key = string.Empty,
                Guid = Activation.CheckInstall(Guid.Empty),
                RegType = "SLDController",
                Reset = false
            }, retry);

            return Answer(reached, answer);
        }

        /// <summary>
        /// ActivateApi returns true whenever the service answered, a refusal included, so the answer
        /// is read from regAlert: accepted only when it reports success and is not critical
        /// (critical marks a refusal). No alert means the service was not reached.
        /// </summary>
        public static (bool accepted, string message) Answer(bool reached, RegistrationEventArgs? answer)
        {
            if (!reached || answer == null)
            {
                return (false, "Cannot reach the licence service");
            }

            if (answer.Success && !answer.IsCritical)
            {
                return (true, answer.ExpiryDate == null
                    ? $"Registration accepted: {answer.Message}"
                    : $"Registration accepted: {answer.Message} (expires {answer.ExpiryDate:d})");
            }

            return answer.IsCritical
                ? (false, $"Registration refused: {answer.Message}")
                : (false, $"Registration failed: {answer.Message}");
        }
    }
}
