// Stand-in for the platform's adapter utilities: pings one asset's address on
// System.Net.NetworkInformation.Ping and reports the outcome through an event.
using Braroro.Elvovia.TC.Libs.DataModels;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.Adapters.Utils
{
    public class Pinger
    {
        private readonly IPAddress address;
        private readonly Asset asset;
        private readonly int timeout;

        public Pinger(IPAddress address, Asset asset, int timeout)
        {
            this.address = address ?? throw new ArgumentNullException(nameof(address));
            this.asset = asset ?? throw new ArgumentNullException(nameof(asset));
            this.timeout = timeout;
        }

        public event Action<PingerStatus, Asset> StatusRetrieved;

        /// <summary>
        /// Starts one ping and returns; StatusRetrieved is raised when it ends.
        /// </summary>
        public void SendAsync()
        {
            Task.Run(async () =>
            {
                PingerStatus status;
                try
                {
                    using (var ping = new Ping())
                    {
                        var reply = await ping.SendPingAsync(this.address, this.timeout);
                        status = reply.Status == IPStatus.Success ? PingerStatus.Online : PingerStatus.Offline;
                    }
                }
                catch (Exception)
                {
                    // An address that Ping refuses counts as offline.
                    status = PingerStatus.Offline;
                }

                StatusRetrieved?.Invoke(status, this.asset);
            });
        }
    }
}
