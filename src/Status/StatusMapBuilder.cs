/*
 * Keeps (key, child) pairs in the order they were added and builds a StatusMap from those not
 * marked removed, under a lock on the pair list.
 */
using System.Collections.Generic;

namespace XT3000PrinterLibrary.Status
{
    /// <summary>
    /// Node whose children are kept by key.
    /// </summary>
    public class StatusMapBuilder : StatusNodeBuilder
    {
        /// <summary>
        /// A list, not a dictionary, so one key may be added twice: after AddNode("a", x) and
        /// AddNode("a", y) the snapshot's "a" is y, or x while y is removed.
        /// </summary>
        private readonly List<KeyValuePair<string, StatusNodeBuilder>> children = new List<KeyValuePair<string, StatusNodeBuilder>>();

        public StatusMapBuilder(string id) : base(id, null)
        {
        }

        public StatusMapBuilder(string id, bool isNotifiable) : base(id, isNotifiable)
        {
        }

        public StatusMapBuilder AddNode(string key, StatusNodeBuilder node)
        {
            lock (children)
            {
                children.Add(new KeyValuePair<string, StatusNodeBuilder>(key, node));
            }
            return this;
        }

        public override IStatusNode Build(bool includeValues)
        {
            var built = new Dictionary<string, IStatusNode>();
            lock (children)
            {
                foreach (var child in children)
                {
                    if (!child.Value.IsRemoved)
                    {
                        built[child.Key] = child.Value.Build(includeValues);
                    }
                }
            }
            return new StatusMap(id, built);
        }
    }
}
