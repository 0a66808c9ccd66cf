// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteParameter
    {
        internal readonly SqliteParameter Inner;

        public SQLiteParameter(string parameterName, object value)
        {
            Inner = new SqliteParameter(parameterName, value);
        }
    }
}
