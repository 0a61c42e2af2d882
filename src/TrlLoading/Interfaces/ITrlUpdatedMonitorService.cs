/*
 * A contract that receives a TRL update together with an enum value and a data table.
 */
using System;
using Quest.Toad.Trl;
using Quest.FastData;

namespace Quest.Toad.TrlLoading.Interfaces
{
    public interface ITrlUpdatedMonitorService
    {
        void TrlUpdated(ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable);
    }
}
