// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteDataAdapter
    {
        private readonly SqliteDataAdapter _inner;

        public SQLiteDataAdapter(SQLiteCommand command)
        {
            _inner = new SqliteDataAdapter(command.Inner);
        }

        public int Fill(DataTable dataTable)
        {
            return SQLiteException.Run(() => _inner.Fill(dataTable));
        }
    }
}
