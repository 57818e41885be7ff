/*
 * BLE discovery method that passes itself to BleManager.StartDiscovery and StopDiscovery, using
 * the manager instance returned by BleManager.InitBleManager when the object is created.
 */
using System.Collections.Concurrent;

namespace XT3000PrinterLibrary.Discovery
{
    public class BleDiscovery : AbstractDiscoveryProducer, IDiscoveryMethod
    {
        private BleManager bleManager = BleManager.InitBleManager();

        public BleDiscovery(IDiscoveryManagerCallback cb) : base(cb)
        {

        }

        public void Start()
        {
            bleManager.StartDiscovery(this);
        }

        public void Stop()
        {
            bleManager.StopDiscovery(this);
        }

        public override void OnDiscovery(IDiscoveryResult result)
        {

        }
    }
}
