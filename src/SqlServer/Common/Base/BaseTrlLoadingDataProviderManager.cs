#region NAMESPACE
using System;
#endregion NAMESPACE

namespace Quest.Toad.SqlServer.Common.Base
{
    /// <summary>
    /// 	Abstract class for data provider manager
    /// </summary>
    public abstract class BaseTrlLoadingDataProviderManager 
    {
   
        /// <summary>
        /// gets the appropriate data providers object corresponding to the guid
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <returns>the appropriate data istance</returns>
        /// <history>
        /// 	09/06/2010 Created
        ///     moved from FormMonitorTrlLoadingDispatcher
        /// </history>
        public abstract Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvier Get(System.Guid guid);

        /// <summary>
        /// Adds a new data providers to this manager 
        /// </summary>
        /// <history>
        /// 	09/06/2010 Created
        /// </history>
        public abstract void Add(System.Guid guid, Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvier itrlLoadingDataProvier);

        /// <summary>
        /// Removes the data provider according to the key
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <history>
        /// 	09/06/2010 Created
        /// </history>
        public abstract void Remove(Guid guid);

        /// <summary>
        /// Gets count of registered data providers
        /// </summary>
        public abstract int Count { get; } 

    }
}
