/*
 * Keeps a map from a Guid key to a change-monitor service, created on first use, behind the Get,
 * Add and Remove overrides of BaseTrlUpdatedMonitorManager.
 */
namespace Quest.Toad.TrlLoading.Services
{
    using System;
    using System.Collections.Generic;
    using Quest.Toad.SqlServer.Common.Base;
    using Quest.Toad.TrlLoading.Interfaces;

    /// <summary>
    /// 	Implements the M1 member TrlUpdatedMonitorManager module
    /// </summary>
    public sealed class TrlUpdatedMonitorManager : BaseTrlUpdatedMonitorManager
    {
        /// <summary>
        /// Null until Monitors first runs, so always reach it through Monitors.
        /// </summary>
        private Dictionary<System.Guid, ITrlUpdatedMonitorService> _dicGuidMonitors;

        /// <summary>
        /// Guards _dicGuidMonitors: the host adds and removes monitors while workflow instances
        /// look theirs up on runtime threads.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// gets the appropriate ITrlUpdatedMonitorService object corresponding
        /// to the guid
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <returns>the appropriate ITrlUpdatedMonitorService</returns>
        public override ITrlUpdatedMonitorService Get(System.Guid guid)
        {
            lock (_syncRoot)
            {
                // Dictionary indexer: an unknown guid throws KeyNotFoundException rather than
                // returning null.
                return this.Monitors[guid];
            }
        }

        /// <summary>
        /// adds a new updated monitor service to this manager
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <param name="itrlUpdatedMonitorService">a new updated monitor service </param>
        public override void Add(Guid guid, ITrlUpdatedMonitorService itrlUpdatedMonitorService)
        {
            lock (_syncRoot)
            {
                // A guid already present makes Dictionary.Add throw ArgumentException; the existing
                // monitor is not replaced.
                this.Monitors.Add(guid, itrlUpdatedMonitorService);
            }
        }

        /// <summary>
        /// removes the monitor according to the key
        /// </summary>
        /// <param name="guid">key guid object</param>
        public override void Remove(Guid guid)
        {
            lock (_syncRoot)
            {
                // Removing a guid that was never added does nothing.
                this.Monitors.Remove(guid);
            }
        }

        /// <summary>
        /// Creates the dictionary on first access, so the manager needs no setup before Get, Add or
        /// Remove. Read it only under _syncRoot.
        /// </summary>
        private Dictionary<Guid, ITrlUpdatedMonitorService> Monitors
        {
            get
            {
                if (_dicGuidMonitors == null)
                {
                    _dicGuidMonitors = new Dictionary<Guid, ITrlUpdatedMonitorService>();
                }
                return _dicGuidMonitors;
            }
        }


    }
}
