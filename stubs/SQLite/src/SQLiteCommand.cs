// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using System;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteCommand : IDisposable
    {
        internal readonly SqliteCommand Inner;

        /// <summary>
        /// A null connection throws here; System.Data.SQLite accepts one and leaves Connection
        /// null.
        /// </summary>
        public SQLiteCommand(SQLiteConnection connection)
        {
            Connection = connection;
            Inner = new SqliteCommand(connection.Inner);
            Parameters = new SQLiteParameterCollection(Inner.Parameters);
        }

        public SQLiteConnection Connection { get; private set; }

        public SQLiteParameterCollection Parameters { get; private set; }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public int ExecuteNonQuery()
        {
            return SQLiteException.Run(() => Inner.ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return SQLiteException.Run(() => Inner.ExecuteScalar());
        }

        public SQLiteDataReader ExecuteReader()
        {
            return new SQLiteDataReader(SQLiteException.Run(() => Inner.ExecuteReader()));
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
