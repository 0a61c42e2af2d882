/*
 * Stand-in for the larger program's connection and TRL interfaces (Quest.Toad.Db, Quest.Toad.Trl)
 * and its table type (Quest.FastData): only the members that src/ calls.
 */
using System;
using System.Data;

namespace Quest.FastData
{
    /// <summary>Table of loaded TRL data.</summary>
    public class FastTable : DataTable
    {
    }
}

namespace Quest.Toad.Db
{
    using Quest.Toad.Trl;

    public interface IConnection
    {
        ITrlScheme Scheme { get; }
    }
}

namespace Quest.Toad.Trl
{
    using Quest.Toad.Db;

    public interface ITrl
    {
        IConnection Connection { get; }
    }

    public interface ITrlUpdate
    {
        event EventHandler Updated;

        bool BackgroundProcessing { get; set; }

        bool Processing { get; }
    }

    public interface ITrlData
    {
        object Data { get; }
    }

    public interface ITrlScheme
    {
        ITrl ImplementTrl(string location, IConnection connection);
    }

    public interface ITrlSourceAsynchronous
    {
        bool IsReady { get; }

        event EventHandler SourcesReady;

        void StartSourcesPreparation(EventArgs e);
    }
}
