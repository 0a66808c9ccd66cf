/*
 * Runs SQL against a SQLite database, using one connection per instance that the constructor
 * opens. The parameterless constructor uses ConnectionString, which comes either from the main
 * program's appSettings through Config or from a default path under DbFolder, and is cached in
 * static fields along with DbFile. All statement methods share one command object, so CommandText
 * and any parameters added through ParameterCollection carry over from one call to the next.
 * Callers dispose an instance to close its connection; EnsureColumnExists does this itself while
 * adding a column that a table lacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Text.RegularExpressions;


namespace InstUtil
{
    public class DataAccess : IDisposable
    {
        private SQLiteConnection connection = null;
        private string sqlStatement = null;
        private SQLiteCommand cmd = null;
        /// <summary>
        /// The three static path fields are filled on first read and shared by all instances; an
        /// empty value counts as unread and is built again.
        /// </summary>
        private static string _dbFolder = null;
        private static string _dbFile = null;
        private static string _connectionString = null;
        private const string DateTimeFormatFn = "yyyy-MM-dd_HHmmssfff";

        private static int recurseCount = 0;

        #region Public Interfaces
        #region Constructors

        public DataAccess()
            :
            this(ConnectionString)
        { }

        /// <summary>
        /// Open failures are written to the console and not rethrown, so the instance is still
        /// returned; ExecuteReader is the only method here that opens the connection again when it
        /// is not open.
        /// </summary>
        public DataAccess(string connString)
        {
            connection = new SQLiteConnection(connString);
            cmd = new SQLiteCommand(connection);

            try
            {
                connection.Open();
            }
            catch (SQLiteException ex)
            {
                Console.WriteLine(ex.ToString());
            }
            catch (Exception ex2)
            {
                Console.WriteLine(ex2.ToString());
            }
        }


        #endregion

        static DataAccess()
        {
        }

        /// <summary>
        /// Holds the text last run by ExecuteNonQuery or ExecuteScalar; ExecuteQuery and
        /// ExecuteReader set only the command text, not this.
        /// </summary>
        public string SqlStatement
        {
            get
            {
                return sqlStatement;
            }
            set
            {
                sqlStatement = value;
            }
        }

        /// <summary>
        /// Builds a parameter but does not attach it; add it to ParameterCollection for the next
        /// statement to use it.
        /// </summary>
        public SQLiteParameter Parameter(string Name, object value)
        {
            return new SQLiteParameter(Name, value);
        }

        /// <summary>
        /// This is the shared command's collection, so parameters stay attached for every later
        /// statement on this instance until they are removed.
        /// </summary>
        public SQLiteParameterCollection ParameterCollection
        {
            get
            {
                return cmd.Parameters;
            }
        }
        #endregion           

        #region Private
                
        /// <summary>
        /// Built once under the common application data folder, e.g. C:\ProgramData plus
        /// \QuameLix\Broadcaster.
        /// </summary>
        internal static string DbFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_dbFolder))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                    sb.Append(@"\QuameLix\Broadcaster");
                    _dbFolder = sb.ToString();
                }

                return _dbFolder;
            }
        }

        internal static string DbFile
        {
            get
            {
                if (string.IsNullOrEmpty(_dbFile))
                {
                    // ConnectionString is read first so that _connectionString is filled before
                    // IndexOf runs. Everything after the first '=' is taken, e.g. "data
                    // source=C:\x\db\quamelix.db" gives "C:\x\db\quamelix.db".
                    _dbFile = ConnectionString.Substring(_connectionString.IndexOf("=", 0) + 1);
                }

                return _dbFile;
            }
        }

        /// <summary>
        /// Cached after the first read. Any failure reading the SqlConnection key, such as a
        /// missing key or section, selects the default, and %APPPATH% is then replaced by DbFolder;
        /// e.g. with the common folder C:\ProgramData the default becomes data
        /// source=C:\ProgramData\QuameLix\Broadcaster\db\quamelix.db.
        /// </summary>
        internal static string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    try
                    {
                        _connectionString = Config.GetAppSettings("SqlConnection");
                    }
                    catch
                    {
                        _connectionString = "data source=%APPPATH%\\db\\quamelix.db";
                    }
                    _connectionString = _connectionString.Replace("%APPPATH%", DbFolder);
                }

                return _connectionString;
            }
        }

        private static void EnsureDbFilePermission(string dbFile)
        {
            EnsureDbFilePermission(new FileInfo(dbFile));
        }

        private static void EnsureDbFilePermission(FileInfo dbFile)
        {
            if (!BriviRa.Quamelix.AddinFramework.Utils.GetHasEnoughRights(dbFile))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = Path.Combine(Application.StartupPath, "QuameLixRegSrc64.exe"),
                    Arguments = string.Format(@"SetFilePermission ""{0}""", dbFile.FullName)
                };

                Process process = null;
                try
                {
                    process = Process.Start(startInfo);
                }
                catch
                {
                }
                finally
                {
                    if (process != null)
                        process.Dispose();

                }
            }
            Utils.SetFilePropertiesToNormal(dbFile.FullName);
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket, so a]b becomes [a]]b]
        /// and null becomes []; the result is placed directly into SQL text.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
        
        #endregion
        #region Methods
        /// <summary>
        /// Each statement runs in its own transaction, which is committed on success; on a
        /// SQLiteException it is rolled back and the exception is rethrown, so the caller still
        /// sees the error.
        /// </summary>
        public void ExecuteNonQuery(string sqlString)
        {
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                this.sqlStatement = sqlString;
                this.cmd.CommandText = sqlString;
                try
                {
                    this.cmd.ExecuteNonQuery();
                    transaction.Commit();
                }
                catch (SQLiteException)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the first column of the first row
        /// </summary>
        public object ExecuteScalar(string sqlString)
        {
            // A SQLiteException is rolled back and swallowed here, unlike in ExecuteNonQuery, so a
            // null result can mean either no row or a failed statement.
            object result = null;
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                this.sqlStatement = sqlString;
                this.cmd.CommandText = sqlString;

                try
                {
                    result = this.cmd.ExecuteScalar();
                    transaction.Commit();
                }
                catch (SQLiteException)
                {
                    transaction.Rollback();
                }
            }
            return result;
        }



        /// <summary>
        /// Fills a new DataTable from the shared command with no transaction; errors go to the
        /// caller.
        /// </summary>
        public DataTable ExecuteQuery(string sqlString)
        {
            DataTable dt = new DataTable();
            this.cmd.CommandText = sqlString;
            SQLiteDataAdapter sda = new SQLiteDataAdapter(this.cmd);

            try
            {
                sda.Fill(dt);
            }
            catch (SQLiteException)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Don't forget to call it's Close() after using
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql)
        {
            this.cmd.CommandText = sql;

            // Opens the connection again if the constructor could not open it or it has been
            // closed.
            if (this.cmd.Connection.State != ConnectionState.Open)
                this.cmd.Connection.Open();

            try
            {
                return this.cmd.ExecuteReader();
            }
            catch (SQLiteException)
            {
                throw;
            }
        }

        /// <summary>
        /// Closes and disposes the connection, ignores any error while doing so, and clears the
        /// field, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {

            if (connection != null)
            {
                try
                {
                    connection.Close();
                    connection.Dispose();
                }
                catch (ObjectDisposedException)
                {
                }
                catch
                { }
            }
            connection = null;
        }

        #endregion Methods

        #region Static methods

        /// <summary>
        /// Probes the column with a select. If SQLite reports no such column (matched
        /// case-insensitively in the message), the method adds the column; any other error is
        /// rethrown, so a missing table still surfaces as an error. E.g. (Email, TEXT, Users) runs
        /// select [Email] from [Users] and then alter table [Users] add column [Email] TEXT;
        /// typedef is inserted unquoted.
        /// </summary>
        public static void EnsureColumnExists(string columnName, string typedef, string tableName)
        {
            using (DataAccess dac = new DataAccess())
            {
                StringBuilder sBuilder = new StringBuilder();
                sBuilder.AppendFormat("select {0} from {1}", QuoteIdentifier(columnName), QuoteIdentifier(tableName));
                try
                {
                    // ExecuteNonQuery is used because it rethrows SQLiteException, which the check
                    // below needs; ExecuteScalar would swallow it.
                    dac.ExecuteNonQuery(sBuilder.ToString());
                }
                catch (Exception ex)
                {
                    if (Regex.IsMatch(ex.Message, @"no such column", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
                    {
                        // Clears the probe text so the builder can hold the alter statement.
                        sBuilder.Remove(0, sBuilder.Length);
                        sBuilder.AppendFormat("alter table {0} add column {1} {2}", QuoteIdentifier(tableName), QuoteIdentifier(columnName), typedef);
                        dac.ExecuteNonQuery(sBuilder.ToString());
                    }
                    else
                        throw;
                }
            }
        }
        #endregion
    }
}
