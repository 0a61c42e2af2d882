/*
 * Stand-in for the larger program's connection, scheme, TRLs and SQL objects: a connection over a
 * folder, whose TRL at location L is the file "<folder>/<L>.csv" (first line: column names; each
 * further line: one comma separated row; a missing file is a table with no columns).
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Quest.FastData;
using Quest.Toad.Trl;

namespace Quest.Toad.Db
{
    /// <summary>Connection whose scheme reads TRL data from a folder.</summary>
    public class FolderConnection : IConnection
    {
        public FolderConnection(string folder)
        {
            Scheme = new FolderTrlScheme(folder);
        }

        public ITrlScheme Scheme { get; private set; }
    }
}

namespace Quest.Toad.Trl
{
    using Quest.Toad.Db;

    public class FolderTrlScheme : ITrlScheme
    {
        private readonly string _folder;

        public FolderTrlScheme(string folder)
        {
            _folder = folder;
        }

        public ITrl ImplementTrl(string location, IConnection connection)
        {
            return new FolderTrl(Path.Combine(_folder, location + ".csv"), connection);
        }
    }

    /// <summary>TRL over one CSV file, loaded on the first read of Data, in the background when asked.</summary>
    public class FolderTrl : ITrl, ITrlUpdate, ITrlData
    {
        private readonly string _path;
        private readonly FastTable _table = new FastTable();
        private bool _bLoadStarted;

        public FolderTrl(string path, IConnection connection)
        {
            _path = path;
            Connection = connection;
        }

        public IConnection Connection { get; private set; }

        public event EventHandler Updated;

        public bool BackgroundProcessing { get; set; }

        public bool Processing { get; private set; }

        public object Data
        {
            get
            {
                if (!_bLoadStarted)
                {
                    _bLoadStarted = true;
                    if (BackgroundProcessing)
                    {
                        Processing = true;
                        Worker.Run(ReadLines, lines =>
                        {
                            Fill(lines);
                            Processing = false;
                            EventHandler updated = Updated;
                            if (updated != null)
                            {
                                updated(this, EventArgs.Empty);
                            }
                        });
                    }
                    else
                    {
                        Fill(ReadLines());
                    }
                }

                return _table;
            }
        }

        private string[][] ReadLines()
        {
            if (!File.Exists(_path))
            {
                return new string[0][];
            }

            return File.ReadAllLines(_path).Where(line => line.Length > 0).Select(line => line.Split(',')).ToArray();
        }

        private void Fill(string[][] lines)
        {
            foreach (string column in lines.Take(1).SelectMany(names => names))
            {
                _table.Columns.Add(column);
            }

            foreach (string[] row in lines.Skip(1))
            {
                _table.Rows.Add(row);
            }
        }
    }

    /// <summary>SQL object whose sources are its TRL at Location, prepared in the background.</summary>
    public class FolderSqlObject : ITrlSourceAsynchronous
    {
        private readonly IConnection _connection;

        public FolderSqlObject(IConnection connection, string location)
        {
            _connection = connection;
            Location = location;
        }

        public string Location { get; private set; }

        /// <summary>The loaded TRL data, null until the object is ready.</summary>
        public FastTable Data { get; private set; }

        public bool IsReady { get; private set; }

        public event EventHandler SourcesReady;

        public void StartSourcesPreparation(EventArgs e)
        {
            Worker.Run(() => (FastTable)((ITrlData)_connection.Scheme.ImplementTrl(Location, _connection)).Data, data =>
            {
                Data = data;
                IsReady = true;
                EventHandler sourcesReady = SourcesReady;
                if (sourcesReady != null)
                {
                    sourcesReady(this, e);
                }
            });
        }
    }

    internal static class Worker
    {
        /// <summary>Runs work on a worker thread, then hands its result to done through the
        /// synchronization context current now (Post), or on the worker thread when there is none.</summary>
        public static void Run<T>(Func<T> work, Action<T> done)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(unused =>
            {
                T result = work();
                if (context == null)
                {
                    done(result);
                }
                else
                {
                    context.Post(state => done(result), null);
                }
            });
        }
    }
}
