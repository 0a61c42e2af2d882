/*
 * Two contracts with the same signature that return initial data for an enum value name and user
 * data. The second is marked for workflow external data exchange.
 */
using System.Collections.Generic;
using System.Collections;
using System.Workflow.Activities;

namespace Quest.Toad.TrlLoading.Interfaces
{
    public interface ITrlLoadingDataProvier
    {
        IList GetInitialData(string sEnumValueName, IDictionary idicUserData);
    }

    [ExternalDataExchange]
    public interface ITrlLoadingDataProvierService
    {
        IList GetInitialData(string sEnumValueName, IDictionary idicUserData);
    }
}
