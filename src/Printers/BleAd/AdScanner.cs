/*
 * Base for advertisement scanners. StartScan and StopScan do nothing here and are overridden by
 * BleScanner. UpdateNotifiableNodes maintains the set of status leaves a caller wants
 * notifications for. That set is a concurrent dictionary keyed by leaf id, owned by the caller;
 * the method only adds, removes or clears entries in it, and BleStatus.SetNotify calls it under a
 * lock on the connection module.
 */
using System;
using System.Collections.Concurrent;
using XT3000PrinterLibrary.Printers.LowLevel;
using XT3000PrinterLibrary.Status;

namespace XT3000PrinterLibrary.Printers.BleAd
{
    public class AdScanner
    {
        public bool Scanning
        {
            get;
            set;
        }

        public virtual void StartScan()
        {
        }

        public virtual void StopScan()
        {
        }

        /// <summary>
        /// With notify true, the root id adds every notifiable leaf, a map or array node adds its
        /// notifiable descendant leaves, and any other node adds itself if notifiable; TryAdd keeps
        /// an existing entry for a duplicate id. With notify false, the root clears the set, a map
        /// or array node removes all its descendant leaves whether notifiable or not, and any other
        /// node removes the entry keyed by id.
        /// </summary>
        public void UpdateNotifiableNodes(string id, StatusNodeBuilder node, bool notify, LanrotorAbstractStatus status, ConcurrentDictionary<string, StatusNodeBuilder> notifyNodes)
        {
            if (notify)
            {
                if (id == LanrotorAbstractStatus.IdRoot)
                {
                    foreach (StatusNodeBuilder leaf in status.LeafNodes)
                    {
                        if (leaf.isNotifiable == true)
                        {
                            notifyNodes.TryAdd(leaf.id, leaf);
                        }
                    }
                }
                else
                {
                    // Map and array nodes are expanded to the leaves whose id lies under theirs.
                    if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
                    {
                        // Matching on node.id plus a dot keeps siblings apart: for node "a.b",
                        // leaf "a.b.c" matches but "a.bc" does not.
                        foreach (StatusNodeBuilder leaf in status.LeafNodes)
                        {
                            if (leaf.id.StartsWith(node.id + "."))
                            {
                                if (leaf.isNotifiable == true)
                                {
                                    notifyNodes.TryAdd(leaf.id, leaf);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (node.isNotifiable == true)
                        {
                            notifyNodes.TryAdd(node.id, node);
                        }
                    }
                }
            }
            else
            {
                if (id == LanrotorAbstractStatus.IdRoot)
                {
                    notifyNodes.Clear();
                }
                else
                {
                    // GetType compares exact types, so a subclass of StatusMapBuilder or
                    // StatusArrayBuilder is handled as a single node.
                    if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
                    {
                        foreach (StatusNodeBuilder leaf in status.LeafNodes)
                        {
                            if (leaf.id.StartsWith(node.id + "."))
                            {
                                notifyNodes.TryRemove(leaf.id, out _);
                            }
                        }
                    }
                    else
                    {
                        notifyNodes.TryRemove(id, out _);

                    }
                }
            }
        }
    }
}
