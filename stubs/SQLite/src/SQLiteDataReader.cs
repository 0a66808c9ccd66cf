// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using System;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteDataReader : IDisposable
    {
        private readonly SqliteDataReader _inner;

        internal SQLiteDataReader(SqliteDataReader inner)
        {
            _inner = inner;
        }

        public object this[string name]
        {
            get { return SQLiteException.Run(() => _inner[name]); }
        }

        public bool Read()
        {
            return SQLiteException.Run(() => _inner.Read());
        }

        public int GetOrdinal(string name)
        {
            return _inner.GetOrdinal(name);
        }

        public string GetString(int ordinal)
        {
            return _inner.GetString(ordinal);
        }

        public void Close()
        {
            _inner.Close();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }
}
