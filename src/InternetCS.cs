using System.Net.NetworkInformation;

namespace ValreTor.WPF
{
    /// <summary>
    /// Tells whether the site can be reached before the player or the radio opens a stream.
    /// </summary>
    public static class InternetCS
    {
        /// <summary>
        /// Pings the host and returns the reply's status. A failed name look-up or any other ping
        /// error returns IPStatus.Unknown instead of throwing.
        /// </summary>
        public static IPStatus IsConnectedToInternet(string host = "valretor.example")
        {
            try
            {
                using (var ping = new Ping())
                {
                    return ping.Send(host, 3000).Status;
                }
            }
            catch
            {
                return IPStatus.Unknown;
            }
        }
    }
}
