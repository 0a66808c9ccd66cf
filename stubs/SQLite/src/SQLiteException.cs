// Replacement for System.Data.SQLite over Mono.Data.Sqlite (see the project file).
using System;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteException : DbException
    {
        public SQLiteException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Runs a call of the Mono provider, raising its errors as SQLiteException.
        /// </summary>
        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (SqliteException ex)
            {
                throw new SQLiteException(ex.Message, ex);
            }
        }

        internal static void Run(Action call)
        {
            Run<object>(() => { call(); return null; });
        }
    }
}
