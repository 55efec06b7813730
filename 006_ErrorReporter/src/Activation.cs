/*
 * Activates and resets a licence against a web service, and reports each outcome through the
 * regAlert event rather than mainly through return values. ActivateApi posts a UserRegister as
 * JSON, and ResetApi posts a user name; both take their client and base address from ApiData. Each
 * method retries itself recursively after a non-success status or an exception, until its retry
 * count drops below zero. CheckInstall supplies the install identifier that callers place in the
 * request. Handlers must be attached to regAlert before either call, because an alert raised with
 * no handler is simply dropped.
 */
using System;
using System.Threading.Tasks;

namespace ErrorReporter
{
    public sealed class Activation
    {
        /// <summary>
        /// Raised once for each reported outcome; the payload's registerAction tells an activation
        /// apart from a reset.
        /// </summary>
        public event RegAlert regAlert;
        public delegate void RegAlert(object sender, RegistrationEventArgs registrationEventArgs);
        /// <summary>
        /// Returns the key unchanged unless it is Guid.Empty, in which case a new random Guid is
        /// returned; the caller must keep the result to reuse the same identifier.
        /// </summary>
        public static Guid CheckInstall(Guid installkey)
        {
            if (installkey == Guid.Empty)
            {
                installkey = Guid.NewGuid();
            }
            return installkey;
        }
        public async Task<bool> ActivateApi(UserRegister activationrequest, int retry = 5)
        {
            // With the default of 5, attempts run with retry 5, 4, 3, 2, 1 and 0, so up to six
            // posts are made, and the call with -1 returns false without sending.
            if (retry < 0)
            {
                return false;
            }
            // This setting is process-wide, so it also applies to other HTTP traffic in the same
            // application.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            System.Net.Http.HttpContent content = new System.Net.Http.ObjectContent<UserRegister>(activationrequest, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            try
            {
                System.Net.Http.HttpClient client = ApiData.GetHttpClient();
                string url = ApiData.Url + "If/PostActivateAndReset/";
                System.Net.Http.HttpResponseMessage response = await client.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    if (response.Content is null)
                    {
                        OnRegAlert(new RegistrationEventArgs(RegisterAction.Activate) { Success = false, IsCritical = false, Message = "Service failure" });
                    }
                    RegisterResult result = await response.Content.ReadAsAsync<RegisterResult>();
                    if (result.Success)
                    {
                        // The alert echoes the request's user name, key and install Guid along
                        // with the expiry, so listeners can store them.
                        OnRegAlert(new RegistrationEventArgs(RegisterAction.Activate) { Success = true, IsCritical = false, ExpiryDate = result.ExpiryDate, Message = result.Message, UserName = activationrequest.UserName, Key = activationrequest.Key, InstallGuid = activationrequest.Guid });
                        return true;
                    }
                    else
                    {
                        // A refused activation is marked by IsCritical and the server's message,
                        // and the method still returns true, so callers read the alert to tell
                        // refusal from success.
                        OnRegAlert(new RegistrationEventArgs(RegisterAction.Activate) { Success = true, IsCritical = true, Message = result.Message });
                        return true;
                    }
                }
                else
                {
                    // A non-success status waits 500 ms and an exception waits 2000 ms; both use
                    // up one retry.
                    await Task.Delay(500);
                    return await ActivateApi(activationrequest, retry - 1);
                }
            }
            catch (Exception)
            {
                await Task.Delay(2000);
                return await ActivateApi(activationrequest, retry - 1);
            }
        }

        /// <summary>
        /// Every path ends in null, so the outcome reaches callers only through regAlert.
        /// </summary>
        public async Task<RegisterResult> ResetApi(string userName, int retry = 5)
        {
            if (retry < 0)
            {
                return null;
            }
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            System.Net.Http.HttpContent content = new System.Net.Http.ObjectContent<string>(userName, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            try
            {
                System.Net.Http.HttpClient client = ApiData.GetHttpClient();
                string url = ApiData.Url + "If/PostReset/";
                System.Net.Http.HttpResponseMessage response = await client.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    if (response.Content is null)
                    {
                        OnRegAlert(new RegistrationEventArgs(RegisterAction.Deactivate) { Success = false, IsCritical = false, Message = "Service failure" });
                    }
                    bool result = await response.Content.ReadAsAsync<bool>();
                    if (result)
                    {
                        // Empty key, user name and Guid.Empty tell listeners to clear any stored
                        // registration.
                        OnRegAlert(new RegistrationEventArgs(RegisterAction.Deactivate) { Success = true, IsCritical = false, Message = "Reset", Key = string.Empty, UserName = string.Empty, InstallGuid = Guid.Empty });
                    }
                    else
                    {
                        OnRegAlert(new RegistrationEventArgs(RegisterAction.Deactivate) { Success = true, IsCritical = true, Message = "Error" });
                    }
                }
                else
                {
                    await Task.Delay(500);
                    return await ResetApi(userName, retry - 1);
                }
                return null;
            }
            catch (Exception)
            {
                await Task.Delay(2000);
                return await ResetApi(userName, retry - 1);
            }
        }
        private void OnRegAlert(RegistrationEventArgs registrationeventargs)
        {
            regAlert?.Invoke(this, registrationeventargs);
        }
    }
}
