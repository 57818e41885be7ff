namespace XT3000PrinterLibrary.Status
{
    /// <summary>
    /// Mutable node of the status tree; Build makes an immutable snapshot of it.
    /// </summary>
    public abstract class StatusNodeBuilder
    {
        /// <summary>
        /// Dotted path of the node from the root.
        /// </summary>
        public readonly string id;

        /// <summary>
        /// True when the value comes from notifications, false when it is requested, null when
        /// not said (containers).
        /// </summary>
        public readonly bool? isNotifiable;

        protected StatusNodeBuilder(string id, bool? isNotifiable)
        {
            this.id = id;
            this.isNotifiable = isNotifiable;
        }

        /// <summary>
        /// A removed node is left out of the snapshot of its parent.
        /// </summary>
        public bool IsRemoved { get; protected set; }

        /// <summary>
        /// Makes a snapshot of this node; with includeValues false the fields carry no values.
        /// </summary>
        public abstract IStatusNode Build(bool includeValues);
    }
}
