/*
 * Keeps child builders in the order they were added. On Build it snapshots each child not marked
 * removed into a StatusArray, so removed children drop out and later items move up an index. The
 * lock on the list lets AddNode and Build run from different threads; each child is built while
 * the lock is held.
 */
using System.Collections.Generic;

namespace XT3000PrinterLibrary.Status
{
    /// <summary>
    /// Node holding an ordered list of children.
    /// </summary>
    public class StatusArrayBuilder : StatusNodeBuilder
    {
        private readonly List<StatusNodeBuilder> children = new List<StatusNodeBuilder>();

        public StatusArrayBuilder(string id) : base(id, null)
        {
        }

        public StatusArrayBuilder(string id, bool isNotifiable) : base(id, isNotifiable)
        {
        }

        public StatusArrayBuilder AddNode(StatusNodeBuilder node)
        {
            lock (children)
            {
                children.Add(node);
            }
            return this;
        }

        public override IStatusNode Build(bool includeValues)
        {
            var built = new List<IStatusNode>();
            lock (children)
            {
                foreach (var child in children)
                {
                    if (!child.IsRemoved)
                    {
                        built.Add(child.Build(includeValues));
                    }
                }
            }
            return new StatusArray(id, built);
        }
    }
}
