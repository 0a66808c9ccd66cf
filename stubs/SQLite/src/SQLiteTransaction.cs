// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using System;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// A transaction of the connection; commands of that connection run inside it until Commit or Rollback.
    /// Disposing an open one rolls it back.
    /// </summary>
    public sealed class SQLiteTransaction : IDisposable
    {
        private readonly SqliteTransaction _inner;

        internal SQLiteTransaction(SqliteTransaction inner)
        {
            _inner = inner;
        }

        public void Commit()
        {
            SQLiteException.Run(() => _inner.Commit());
        }

        public void Rollback()
        {
            SQLiteException.Run(() => _inner.Rollback());
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }
}
