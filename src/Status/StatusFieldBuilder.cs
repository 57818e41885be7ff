/*
 * Value, sync time and properties share one lock, the property dictionary, so a Build sees all
 * three from the same moment. IsRemoved is set outside that lock and is only read by the parent's
 * Build.
 */
using System.Collections.Generic;

namespace XT3000PrinterLibrary.Status
{
    /// <summary>
    /// Leaf holding one value of type T, its last sync time and fixed properties.
    /// </summary>
    public class StatusFieldBuilder<T> : StatusNodeBuilder
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private T value;
        private long lastSyncTime;

        public StatusFieldBuilder(string id, bool isNotifiable) : base(id, isNotifiable)
        {
        }

        public StatusFieldBuilder<T> AddProperty(string name, object propertyValue)
        {
            lock (properties)
            {
                properties[name] = propertyValue;
            }
            return this;
        }

        /// <summary>
        /// Removal can be undone by passing false; the field then reappears in the next snapshot.
        /// </summary>
        public void SetRemoved(bool isRemoved)
        {
            IsRemoved = isRemoved;
        }

        public StatusFieldBuilder<T> SetValue(T newValue)
        {
            lock (properties)
            {
                value = newValue;
            }
            return this;
        }

        public StatusFieldBuilder<T> SetLastSyncTime(long time)
        {
            lock (properties)
            {
                lastSyncTime = time;
            }
            return this;
        }

        public override IStatusNode Build(bool includeValues)
        {
            lock (properties)
            {
                // Properties are copied, so later AddProperty calls leave built snapshots
                // unchanged; includeValues false drops only the value, not the sync time or the
                // properties.
                return new StatusField(id, includeValues ? (object)value : null, lastSyncTime, new Dictionary<string, object>(properties));
            }
        }
    }
}
