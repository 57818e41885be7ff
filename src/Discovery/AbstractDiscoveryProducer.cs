/*
 * Base for discovery producers: keeps the manager callback passed in and makes subclasses handle
 * each discovery result.
 */
namespace XT3000PrinterLibrary.Discovery
{
    public abstract class AbstractDiscoveryProducer
    {
        public IDiscoveryManagerCallback callback;
        public AbstractDiscoveryProducer(IDiscoveryManagerCallback cb)
        {
            callback = cb;
        }

        public abstract void OnDiscovery(IDiscoveryResult result);
    }
}
