// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using System;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SQLiteConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            SQLiteException.Run(() => Inner.Open());
        }

        public void Close()
        {
            Inner.Close();
        }

        public SQLiteTransaction BeginTransaction()
        {
            return new SQLiteTransaction(SQLiteException.Run(() => Inner.BeginTransaction()));
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
