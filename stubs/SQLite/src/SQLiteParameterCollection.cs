// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteParameterCollection
    {
        private readonly SqliteParameterCollection _inner;

        internal SQLiteParameterCollection(SqliteParameterCollection inner)
        {
            _inner = inner;
        }

        public SQLiteParameter Add(SQLiteParameter parameter)
        {
            _inner.Add(parameter.Inner);
            return parameter;
        }
    }
}
