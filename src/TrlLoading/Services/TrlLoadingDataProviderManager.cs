/*
 * Keeps a map from workflow instance id to the data provider registered for it. It also serves as
 * the ITrlLoadingDataProvierService that the workflows' GetInitialData call steps use. When such a
 * step runs, GetInitialData looks up the provider of the calling workflow instance, forwards the
 * loading id and user data to it, and returns its list. A provider must therefore be added under
 * an instance's id before that workflow reaches such a step.
 */
namespace Quest.Toad.TrlLoading.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Quest.Toad.SqlServer.Common.Base;
    using System.Workflow.Runtime;
    using Quest.Toad.TrlLoading.Interfaces;

    /// <summary>
    /// 	Manager for data providers from Dispatcher
    /// </summary>
    public sealed class TrlLoadingDataProviderManager : BaseTrlLoadingDataProviderManager, ITrlLoadingDataProvierService
    {
 
        /// <summary>
        /// Created lazily by Providers and null until then.
        /// </summary>
        private Dictionary<Guid, ITrlLoadingDataProvier> _dicGuidProviders;

        /// <summary>
        /// Guards _dicGuidProviders: the host adds and removes providers while workflow instances
        /// look theirs up on runtime threads.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// gets the appropriate data provider corresponding
        /// to the guid
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <returns>the appropriate the data provider</returns>
        /// <history>
        /// 	09/06/2010 Created
        /// </history>
        public override ITrlLoadingDataProvier Get(System.Guid guid)
        {
            lock (_syncRoot)
            {
                // Indexer lookup: an unregistered guid throws KeyNotFoundException.
                return Providers[guid];
            }
        }

        /// <summary>
        /// adds a new data provider to this manager
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <param name="itrlLoadingDataProvier">a new data provider</param>
        /// <history>
        /// 	09/06/2010 Created
        /// </history>
        public override void Add(Guid guid, ITrlLoadingDataProvier itrlLoadingDataProvier)
        {
            lock (_syncRoot)
            {
                // Adding a second provider under the same guid throws ArgumentException.
                Providers.Add(guid, itrlLoadingDataProvier);
            }
        }

        /// <summary>
        /// removes the registered data provider according to the key
        /// </summary>
        /// <param name="guid">key guid object</param>
        /// <history>
        /// 	09/06/2010 Created
        /// </history>
        public override void Remove(Guid guid)
        {
            lock (_syncRoot)
            {
                // An unknown guid is ignored.
                Providers.Remove(guid);
            }
        }

        /// <summary>
        /// Gets count of registered data providers
        /// </summary>
        public override int Count
        {
            get
            {
                lock (_syncRoot)
                {
                    // Reading this creates the dictionary if needed, so an unused manager reports 0.
                    return Providers.Count;
                }
            }
        }
        
        /// <summary>
        /// Dictionary of registered data providers
        /// with key of workflow instance; read it only under _syncRoot
        /// </summary>
        private Dictionary<Guid, ITrlLoadingDataProvier> Providers
        {
            get
            {
                if (_dicGuidProviders == null)
                {
                    _dicGuidProviders = new Dictionary<Guid, ITrlLoadingDataProvier>();
                }
                return _dicGuidProviders;
            }
        }

        /// <summary>
        /// Gets the initial data for ProcessTrlDataActivity (ProcessTrlDataInitialProvider)
        /// </summary>
        /// <returns>enumeration</returns>
        public IList GetInitialData(string sEnumValueName, IDictionary idicUserData)
        {
            IList ilstSource = null;
            ITrlLoadingDataProvier itrlLoadingDataProvier;

            // Keys the lookup by the id of the workflow instance running this call, so each
            // workflow reaches only its own provider. If no provider is registered under that id,
            // Get throws instead of returning null.
            itrlLoadingDataProvier = Get(WorkflowEnvironment.WorkflowInstanceId);
            // The provider is null only when null itself was registered; the method then returns
            // null without calling anything.
            if (itrlLoadingDataProvier != null)
            {
                //  get the data from consumer (registered ITrlLoadingDataProvier)
                ilstSource = itrlLoadingDataProvier.GetInitialData(sEnumValueName, idicUserData);
            }
            
            return ilstSource;
        }

    }
}
