/*
 * Starts the four messaging clients and switches the controller status cache on or off.
 */
namespace IXVOTRA.NngClient
{
    public class ClientManager
    {
        public static void InitializeAsync()
        {
            ControllerSubClient.Entity.InitializeClientAsync();
            SystemSubClient.Entity.InitializeClientAsync();
            ReqClient.Entity.InitializeClientAsync();
            ScreenCheckSubClient.Entity.InitializeClientAsync();
        }

        /// <summary>
        /// Blocks until each client connects, one after another in this order, so a client that
        /// never connects keeps the later ones from being tried.
        /// </summary>
        public static void InitializeSync()
        {
            ControllerSubClient.Entity.InitializeClientSync();
            SystemSubClient.Entity.InitializeClientSync();
            ReqClient.Entity.InitializeClientSync();
            ScreenCheckSubClient.Entity.InitializeClientSync();
        }

        public static void SetControllerStateCacheEnable(bool enable)
        {
            ControllerSubClient.CacheEnable = enable;
        }
    }
}
