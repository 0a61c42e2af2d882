using System;
using Quest.Toad.TrlLoading.Interfaces;

namespace Quest.Toad.SqlServer.Common.Base
{
    /// <summary>Manager for <see cref="ITrlUpdatedMonitorService"/> instances.</summary>
    public abstract class BaseTrlUpdatedMonitorManager
    {
        #region Properties

        /// <summary>Gets <see cref="ITrlUpdatedMonitorService"/> instance that is bound with given execution ID. If such instance is not defined returns null.</summary>
        /// <param name="guid">Execution ID of Execution activity that executes Microsoft Workflow.</param>
        /// <returns>The <see cref="ITrlUpdatedMonitorService"/> instance on success otherwise null</returns>
        public abstract ITrlUpdatedMonitorService Get(Guid guid);
        #endregion Properties

        #region Methods

        /// <summary>Adds specific <see cref="ITrlUpdatedMonitorService"/> instance to internal collection. The <see cref="ITrlUpdatedMonitorService"/> instance is bound with given execution ID.</summary>
        /// <param name="guid">Execution ID of Execution activity that executes Microsoft Workflow.</param>
        /// <param name="itrlUpdatedMonitorService">Instance of <see cref="ITrlUpdatedMonitorService"/>.</param>
        public abstract void Add(Guid guid, ITrlUpdatedMonitorService itrlUpdatedMonitorService);

        /// <summary>Removes <see cref="ITrlUpdatedMonitorService"/> instance that is bound with given execution ID.</summary>
        /// <param name="guid">Execution ID of Execution activity that executes Microsoft Workflow.</param>
        public abstract void Remove(Guid guid);
        #endregion Methods
    }
}
