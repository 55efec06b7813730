/*
 * Keeps at most one GrpcServiceManager behind a lazily created single instance. StartServer builds
 * that manager from the order processing it is given. The manager is dropped again after a failed
 * start or a clean stop. Failures of either call are shown in a message box and are not thrown.
 */
using BeltaLix.OrderStatus;
using SLDStatus.ServiceMonitor;
using System.Threading.Tasks;
using System.Windows;

namespace SLDController.Server
{
    /// <summary>
    /// A single instance per process, created on first access. Starts and stops the gRPC order
    /// server (port 9941) that takes remote orders into the order processing.
    /// </summary>
    public class ServerStarter
    {
        private static ServerStarter _serverManager;
        public static ServerStarter ServerStarterInstance
        {
            get
            {
                if (_serverManager == null)
                {
                    _serverManager = new ServerStarter();
                }
                return _serverManager;
            }
        }

        private GrpcServiceManager serverManager;

        private ServerStarter() { }

        public async Task StartServer(IOrderProcessing orderProcessing)
        {
            // A second start while a manager is held does nothing, even if the first start is
            // still awaiting.
            if (serverManager != null) return;
            serverManager = new GrpcServiceManager(orderProcessing);
            var result = await serverManager.StartServer();
            // Item1 is the success flag and Item2 the message. On failure the field is cleared so
            // a later StartServer can try again.
            if (!result.Item1)
            {
                serverManager = null;
                MessageBox.Show(result.Item2, "SLD Controller server", MessageBoxButton.OK);
            }
        }

        public async Task StopServer()
        {
            if (serverManager == null)
                return;
            var result = await serverManager.StopServer();
            // A non-empty message keeps the manager. A later StartServer then returns at once, and
            // StopServer can be tried again.
            if (!string.IsNullOrWhiteSpace(result.Item2))
            {
                MessageBox.Show(result.Item2, "SLD Controller server", MessageBoxButton.OK);
            }
            else
            {
                serverManager = null;
            }
        }
    }
}
