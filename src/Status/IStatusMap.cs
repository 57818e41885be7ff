using System.Collections.Generic;

namespace XT3000PrinterLibrary.Status
{
    /// <summary>
    /// One node of a status snapshot; its id is its dotted path from the root.
    /// </summary>
    public interface IStatusNode
    {
        string Id { get; }
    }

    /// <summary>
    /// A node whose children are read by key; a removed child is absent and reads as null.
    /// </summary>
    public interface IStatusMap : IStatusNode
    {
        IStatusNode this[string key] { get; }

        IReadOnlyCollection<string> Keys { get; }
    }

    /// <summary>
    /// A node holding a list of children, removed ones left out.
    /// </summary>
    public interface IStatusArray : IStatusNode
    {
        IReadOnlyList<IStatusNode> Items { get; }
    }

    /// <summary>
    /// A value, the time (seconds) it was last synchronised and its fixed properties.
    /// </summary>
    public interface IStatusField : IStatusNode
    {
        object Value { get; }

        long LastSyncTime { get; }

        IReadOnlyDictionary<string, object> Properties { get; }
    }

    internal class StatusMap : IStatusMap
    {
        private readonly Dictionary<string, IStatusNode> children;

        public StatusMap(string id, Dictionary<string, IStatusNode> children)
        {
            Id = id;
            this.children = children;
        }

        public string Id { get; }

        public IStatusNode this[string key] => children.TryGetValue(key, out IStatusNode node) ? node : null;

        public IReadOnlyCollection<string> Keys => children.Keys;
    }

    internal class StatusArray : IStatusArray
    {
        public StatusArray(string id, List<IStatusNode> items)
        {
            Id = id;
            Items = items;
        }

        public string Id { get; }

        public IReadOnlyList<IStatusNode> Items { get; }
    }

    internal class StatusField : IStatusField
    {
        public StatusField(string id, object value, long lastSyncTime, Dictionary<string, object> properties)
        {
            Id = id;
            Value = value;
            LastSyncTime = lastSyncTime;
            Properties = properties;
        }

        public string Id { get; }

        public object Value { get; }

        public long LastSyncTime { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }
    }
}
