using Microsoft.Maui.Networking;

namespace ElvaLix.Services
{
    public class InternetConnectivityService
    {
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public InternetConnectivityService()
        {
            Connectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        // Private method to handle the ConnectivityChanged event
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Invoke the ConnectivityChanged event when connectivity status changes
            ConnectivityChanged?.Invoke(this, e);
        }

        public bool IsConnected => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
    }
}
