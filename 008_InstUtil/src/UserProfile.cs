/*
 * Holds one user's account record and moves it between objects and a local SQLite store through a
 * DataAccess helper. The static lookups build a SELECT that joins UserProfile with UserSettings
 * and hand it to GetUserProfile, which reads the first row into a new instance and leaves HasData
 * false when no row matches. The instance methods write the fields back: Create inserts into both
 * tables, UpdateProfile and UpdateMyProfile rewrite UserProfile columns, and Delete removes the id
 * from both tables. Dates are written and parsed as invariant text in DateTimeFormat, and settings
 * XML goes through Utils.XMLEncrypt on write and Utils.XMLDecrypt on read. Several methods call
 * DataAccess.EnsureColumnExists before running SQL that names AccountApproved, AuthResult or
 * ParentId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
namespace InstUtil
{
    /// <summary>
    /// XmlRoot has no name, so the root element takes the class name; the XmlElement properties
    /// become child elements, several under renamed elements.
    /// </summary>
    [System.Xml.Serialization.XmlRoot]
    internal sealed class UserProfile : IDisposable
    {
        /// <summary>
        /// Leaves every field at its default; GetUserProfile starts from this and assigns the
        /// private fields directly.
        /// </summary>
        public UserProfile()
        {
        }
        
        /// <summary>
        /// Reads the first row of the table named User for this id. The id is assigned before the
        /// query, so it is kept even when no row matches.
        /// </summary>
        public UserProfile(int id)
        {
            this.id = id;
            var query = new StringBuilder();
            query.Append("select * from User where id = ");
            query.Append("'" + id + "'");
            using (var da = new DataAccess())
                using (var reader = da.ExecuteReader(query.ToString()))
                {
                    // Read returns false when there are no rows; in that case every other field
                    // keeps its default value.
                    hasData = reader.Read();
                    if (hasData)
                    {
                        //Specific Users
                        country = Convert.ToInt32(reader["Country"]);
                        // The bool result of TryParseExact is ignored, so text that does not match
                        // DateTimeFormat leaves date as DateTime.MinValue instead of throwing. The
                        // same variable is reused and overwritten for each of the four date
                        // columns.
                        DateTime date;
                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("Created_Date")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        createdDate = date;
                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("dateOfBirth")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        dateOfBirth = date;
                        // A direct cast of a NULL column (DBNull) to string throws
                        // InvalidCastException here, whereas GetUserProfile maps a NULL Fullname
                        // to an empty string.
                        email = (string)reader["Email"];
                        fullname = (string)reader["Fullname"];
                        gender = (bool)reader["Gender"];
                        // Decodes the byte array through Image.FromStream, as GetUserProfile does.
                        image = reader["Image"] == DBNull.Value ? null : Image.FromStream(new MemoryStream((byte[])reader["Image"]));
                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("Password_date")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        passwordDate = date;
                        username = (string)reader["UserName"];
                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("LastModified_Date")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        lastModifiedDate = date;
                    }
                }
        }

                /// <summary>
                /// Sets only the id and credentials; hasData stays false and every other field
                /// stays at its default until it is assigned.
                /// </summary>
                public UserProfile(int id, string username, string password)
        {
                this.id = id;
                this.password = password;
                this.username = username;

        }

        //Migrator
        private static readonly object MigLock = new object();
        /// <summary>
        /// Static, so a single queue and its lock are shared by every UserProfile instance; each
        /// MigQueItem holds an id, a settings string and a flag.
        /// </summary>
        private static Queue<MigQueItem> MigQueue = new Queue<MigQueItem>();

        private struct MigQueItem
        {
            public int id;
            public string xmlsettings;
            public bool fromserver;
        }

        //WSF
        private static readonly object WsfLock = new object();
        /// <summary>
        /// Also static and shared by all instances, holding string key/value pairs under WsfLock.
        /// </summary>
        private static Queue<KeyValuePair<string, string>> WsfQueue = new Queue<KeyValuePair<string, string>>();


        #region "Public/Private variables and properties"

        /// <summary>
        /// Set only by the two reading paths. The lookups never return null, so callers must test
        /// HasData to learn whether a row was found.
        /// </summary>
        private bool hasData;
        [System.Xml.Serialization.XmlElement]
        public bool HasData
        {
            get { return hasData; }
            set { hasData = value; }
        }

        private int id;
        [System.Xml.Serialization.XmlElement]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private string username;
        [System.Xml.Serialization.XmlElement]
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }

        private string password;
        [System.Xml.Serialization.XmlElement]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        private string fullname;
        [System.Xml.Serialization.XmlElement]
        public string FullName
        {
            get { return fullname; }
            set { fullname = value; }
        }

        private string email;
        [System.Xml.Serialization.XmlElement]
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        private bool gender;
        [System.Xml.Serialization.XmlElement]
        public bool Gender
        {
            get { return gender; }
            set { gender = value; }
        }

        /// <summary>
        /// Has no XmlElement attribute. It is filled from the Image column in the id constructor
        /// and from AvatarImage in GetUserProfile; no write method here stores it.
        /// </summary>
        private Image image;
        public Image AvatarImage
        {
            get { return image; }
            set { image = value; }
        }


        private DateTime dateOfBirth;
        [System.Xml.Serialization.XmlElement]
        public DateTime DateOfBirth
        {
            get { return dateOfBirth; }
            set { dateOfBirth = value; }
        }



        private int country;
        /// <summary>
        /// Serialized under the element name CountryID rather than the property name.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "CountryID")]
        public int Country
        {
            get { return country; }
            set { country = value; }
        }

        private DateTime createdDate;
        [System.Xml.Serialization.XmlElement(ElementName = "CreatedDate")]
        public DateTime Create_date
        {
            get { return createdDate; }
            set { createdDate = value; }
        }

        private DateTime passwordDate;
        [System.Xml.Serialization.XmlElement(ElementName = "PasswordDate")]
        public DateTime Password_date
        {
            get { return passwordDate; }
            set { passwordDate = value; }
        }

        private DateTime lastModifiedDate;
        [System.Xml.Serialization.XmlElement(ElementName = "LastModifiedDate")]
        public DateTime LastModified_Date
        {
            get { return lastModifiedDate; }
            set { lastModifiedDate = value; }
        }

        /// <summary>
        /// After GetUserProfile this holds the text returned by Utils.XMLDecrypt; Create passes it
        /// through Utils.XMLEncrypt before insert.
        /// </summary>
        private string xmlSettings;
        [System.Xml.Serialization.XmlElement(ElementName = "Settings")]
        public string XMLSettings
        {
            get { return xmlSettings; }
            set { xmlSettings = value; }
        }

        /// <summary>
        /// Written to the database only by the static SaveAuthToken; GetUserProfile reads it when
        /// the column is not NULL.
        /// </summary>
        private string authToken;
        public string AuthToken
        {
            get { return authToken; }
            set { authToken = value; }
        }


        /// <summary>
        /// Gets set on logout if user should be deleted
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean DeleteOnLogout { get; set; }

        /// <summary>
        /// Read as false when the column is NULL; written by Create, UpdateProfile and
        /// UpdateMyProfile.
        /// </summary>
        public Boolean AccountApproved { get; set; }


        /// <summary>
        /// Key is the number from the first stored part, Value.Key the third part and Value.Value
        /// the date parsed from the second part.
        /// </summary>
        public KeyValuePair<int,KeyValuePair<string,DateTime> > AuthResult { get; set; }

        /// <summary>
        /// Stays 0 when the ParentId column cannot be converted; written only through SaveParentId.
        /// </summary>
        public int ParentId { get; set; }


        /// <summary>
        /// Every date is written and parsed with this invariant pattern: 24-hour time with no
        /// fraction or offset, so milliseconds and DateTimeKind are lost on a round trip.
        /// </summary>
        protected const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        #endregion


        #region "Public functions"

        /// <summary>
        /// Inserts the profile row and then a settings row with the same ID, Username and Email,
        /// both through one DataAccess instance.
        /// </summary>
        public bool Create()
        {
            // Runs before the INSERT because the statement names the AccountApproved column.
            DataAccess.EnsureColumnExists("AccountApproved", "BOOL", "UserProfile");

            using (var da = new DataAccess())
            {
                var query = new StringBuilder();
                query.Append("INSERT INTO UserProfile (");
                query.Append("ID, Username, Password, ");
                query.Append("FullName, Email, Country, DateOfBirth, ");
                query.Append("Gender, Created_Date, Password_Date, LastModified_Date, AccountApproved)");
                query.Append("Values( ");
                query.Append("@ID, @Username, @Password, ");
                query.Append("@FullName, @Email, @Country, @DateOfBirth, ");
                query.Append("@Gender,  @Created_Date, @Password_Date, @LastModified_Date, @accountApproved )");


                da.ParameterCollection.Add(new SQLiteParameter("@ID", this.Id));
                da.ParameterCollection.Add(new SQLiteParameter("@Username", this.UserName));
                da.ParameterCollection.Add(new SQLiteParameter("@Password", this.Password));
                da.ParameterCollection.Add(new SQLiteParameter("@FullName", this.FullName));
                da.ParameterCollection.Add(new SQLiteParameter("@Email", this.Email));
                da.ParameterCollection.Add(new SQLiteParameter("@Country", this.Country));
                // Dates are bound as formatted text, which matches what the readers parse with
                // TryParseExact.
                da.ParameterCollection.Add(new SQLiteParameter("@DateOfBirth", this.DateOfBirth.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@Gender", this.Gender));
                da.ParameterCollection.Add(new SQLiteParameter("@Created_Date", this.Create_date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@Password_Date", this.Password_date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@LastModified_Date", this.LastModified_Date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@accountApproved", this.AccountApproved));

                // ExecuteScalar runs the INSERT; its return value is discarded.
                da.ExecuteScalar(query.ToString());

                // The second INSERT reuses the same DataAccess, so its parameters are added to the
                // ParameterCollection that still holds the first statement's ones.
                query = new StringBuilder();
                query.Append("INSERT INTO UserSettings (");
                query.Append("ID, Username, ");
                query.Append(" Email, XMLSettings, Autologin, DefaultUser )");
                query.Append("Values( ");
                query.Append("@ID, @Username,  ");
                // @XMLSettings is bound below to the encrypted settings, or NULL when there are none.
                query.Append("@Email, @XMLSettings, @Autologin, @DefaultUser )");
                da.ParameterCollection.Add(new SQLiteParameter("@XMLSettings", this.XMLSettings == null ? (object)DBNull.Value : Utils.XMLEncrypt(this.XMLSettings)));
                da.ParameterCollection.Add(new SQLiteParameter("@ID", this.Id));
                da.ParameterCollection.Add(new SQLiteParameter("@Username", this.UserName));
                da.ParameterCollection.Add(new SQLiteParameter("@Email", this.Email));
                // Every new user is stored with Autologin and DefaultUser set to 1.
                da.ParameterCollection.Add(new SQLiteParameter("@Autologin", 1));
                da.ParameterCollection.Add(new SQLiteParameter("@DefaultUser", 1));
                da.ExecuteScalar(query.ToString());



            }
            // Returns true unconditionally once both statements have run.
            return true;
        }

        public bool Delete()
        {
            using (var da = new DataAccess())
            {
                da.ParameterCollection.Add(da.Parameter("@id", this.id));
                da.ExecuteNonQuery("delete from userprofile where id = @id");
                da.ExecuteNonQuery("delete from usersettings where id = @id");
            }
            return true;
        }

        /// <summary>
        /// Updates only name, username, country, gender, birth date, modified date and approval;
        /// Password, Email, Created_Date and Password_Date keep their stored values.
        /// </summary>
        public bool UpdateMyProfile()
        {
            DataAccess.EnsureColumnExists("AccountApproved", "BOOL", "UserProfile");

            using (var da = new DataAccess())
            {
                var query = new StringBuilder();
                query.Append("Update UserProfile ");
                query.Append("Set FullName = @fullname,");
                query.Append(" username = @username,");
                query.Append(" Country = @country,");
                query.Append(" Gender = @gender,");
                query.Append(" DateOfBirth = @dateofbirth, ");
                query.Append(" LastModified_Date = @LastModified_Date,");
                query.Append(" AccountApproved = @accountApproved");
                query.Append(" Where Id = @Id");

                da.ParameterCollection.Add(da.Parameter("@Id", Id));
                da.ParameterCollection.Add(da.Parameter("@fullname", FullName));
                da.ParameterCollection.Add(da.Parameter("@username", UserName));
                da.ParameterCollection.Add(da.Parameter("@country", Country));
                da.ParameterCollection.Add(da.Parameter("@gender", Gender));
                da.ParameterCollection.Add(da.Parameter("@dateofbirth", DateOfBirth.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(da.Parameter("@LastModified_Date", LastModified_Date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(da.Parameter("@accountApproved", AccountApproved));
                da.ExecuteNonQuery(query.ToString());
                return true;
            }
        }

        /// <summary>
        /// Static, so it writes a token for any user id without loading a profile; the token is
        /// stored as passed.
        /// </summary>
        public static bool SaveAuthToken(int uid,string token)
        {
            using (var da = new DataAccess())
            {
                string query = "Update UserProfile Set AuthToken = @AuthToken where Id = @Id";

                da.ParameterCollection.Add(da.Parameter("@Id", uid));
                da.ParameterCollection.Add(da.Parameter("@AuthToken", token));

                da.ExecuteNonQuery(query);
                return true;
            }

        }

                /// <summary>
                /// Rewrites every UserProfile column listed except AuthToken, ParentId, image and
                /// settings, matching on ID.
                /// </summary>
                internal bool UpdateProfile()
        {
            DataAccess.EnsureColumnExists("AccountApproved", "BOOL", "UserProfile");

            using (var da = new DataAccess())
            {
                //Update settings in Userprofile database
                var query = new StringBuilder();
                query.Append("UPDATE UserProfile SET ");
                query.Append("Username = @Username, Password = @Password, ");
                query.Append("FullName = @FullName, ");
                query.Append("Email = @Email, Country = @Country, DateOfBirth = @DateOfBirth, ");
                query.Append("Gender = @Gender, ");
                query.Append("Created_Date = @Created_Date, Password_Date = @Password_Date, ");
                query.Append("LastModified_Date = @LastModified_Date, ");
                query.Append("AccountApproved = @accountApproved ");
                query.Append("WHERE ID = @ID");


                da.ParameterCollection.Add(new SQLiteParameter("@ID", this.Id));
                da.ParameterCollection.Add(new SQLiteParameter("@Username", this.UserName));
                da.ParameterCollection.Add(new SQLiteParameter("@Password", this.Password));
                da.ParameterCollection.Add(new SQLiteParameter("@FullName", this.FullName));
                da.ParameterCollection.Add(new SQLiteParameter("@Email", this.Email));
                da.ParameterCollection.Add(new SQLiteParameter("@Country", this.Country));
                da.ParameterCollection.Add(new SQLiteParameter("@DateOfBirth", this.DateOfBirth.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@Gender", this.Gender));
                da.ParameterCollection.Add(new SQLiteParameter("@Created_Date", this.Create_date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@Password_Date", this.Password_date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ParameterCollection.Add(new SQLiteParameter("@accountApproved", AccountApproved));

                // Parameters are named, so adding @LastModified_Date after the others does not
                // change which placeholder it fills.
                da.ParameterCollection.Add(da.Parameter("@LastModified_Date", LastModified_Date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ExecuteScalar(query.ToString());
                return true;
            }
        }


        /// <summary>
        /// Updates Only the last_modified_date field
        /// </summary>
        /// <returns>True aftre saving to local db</returns>
        internal bool UpdateModifiedDate()
        {
            // Changes only LastModified_Date for this Id, so the caller sets LastModified_Date
            // before calling.
            using (var da = new DataAccess())
            {
                var query = new StringBuilder();
                query.Append("UPDATE UserProfile SET ");
                query.Append("LastModified_Date = @LastModified_Date ");
                query.Append("WHERE ID = @ID");

                da.ParameterCollection.Add(new SQLiteParameter("@ID", this.Id));
                da.ParameterCollection.Add(da.Parameter("@LastModified_Date", LastModified_Date.ToString(DateTimeFormat, CultureInfo.InvariantCulture)));
                da.ExecuteScalar(query.ToString());
                return true;
            }
        }

        /// <summary>
        /// The LEFT JOIN returns a profile even without a UserSettings row; the settings columns
        /// then read as NULL.
        /// </summary>
        public static UserProfile GetProfileInfo(int id)
        {
            var query = new StringBuilder();
            query.Append("select * from userProfile LEFT JOIN UserSettings ON userProfile.ID = UserSettings.ID where userProfile.id = ");
            query.Append("'" + id + "'");

            return GetUserProfile(query.ToString());
        }

        public static UserProfile GetInfoByUsername(string username)
        {
            var query = new StringBuilder();
            query.Append("select * from userProfile LEFT JOIN UserSettings ON userProfile.ID = UserSettings.ID where userProfile.username = ");
            query.Append("@username");
            return GetUserProfile(query.ToString(), new SQLiteParameter("@username", username));

        }

        /// <summary>
        /// Both sides are lowered, so the match ignores case; a null email throws
        /// NullReferenceException at ToLower before any query runs.
        /// </summary>
        public static UserProfile GetInfoByEmail(string email)
        {
            var query = new StringBuilder();
            query.Append("select * from userProfile LEFT JOIN UserSettings ON userProfile.ID = UserSettings.ID where lower(userProfile.email) = ");
            query.Append("@email");
            return GetUserProfile(query.ToString(), new SQLiteParameter("@email", email.ToLower()));
        }

        /// <summary>
        /// Shared reader behind all three lookups: binds the given parameters, runs the SQL and
        /// copies the first row into a new instance.
        /// </summary>
        private static UserProfile GetUserProfile(string sql, params SQLiteParameter[] parameters)
        {
            var userprofile = new UserProfile();

            // Run before the reader opens, because the row is later read by the names AuthResult,
            // ParentId and AccountApproved.
            DataAccess.EnsureColumnExists("AuthResult", "text", "UserProfile");
            DataAccess.EnsureColumnExists("ParentId", "text", "UserProfile");
            DataAccess.EnsureColumnExists("AccountApproved", "BOOL", "UserProfile");

            using (var da = new DataAccess())
            {
                // The array may be empty; GetProfileInfo passes no parameters.
                foreach (var parameter in parameters)
                {
                    da.ParameterCollection.Add(parameter);
                }

                using (var reader = da.ExecuteReader(sql))
                {
                    // Only the first row is read; any further matching rows are ignored.
                    userprofile.hasData = reader.Read();

                    if (userprofile.hasData)
                    {
                        userprofile.id = Convert.ToInt32(reader["ID"]);
                        

                        //Specific Users
                        userprofile.country = Convert.ToInt32(reader["Country"]);

                        DateTime date;
                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("Created_Date")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        userprofile.createdDate = date;

                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("dateOfBirth")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        userprofile.dateOfBirth = date;

                        userprofile.email = (string)reader["Email"];
                        // A NULL Fullname becomes an empty string, unlike Email and Password,
                        // whose casts throw on NULL.
                        userprofile.fullname = (reader["Fullname"] == DBNull.Value ? "" : (string)reader["Fullname"]);
                        userprofile.gender = (bool)reader["Gender"];
                        userprofile.password = (string)reader["Password"];

                        // AssumeUniversal treats the stored text as UTC, and the parse returns
                        // local time; ToUniversalTime then converts it back, so the field holds
                        // the stored clock time with Kind Utc.
                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("LastModified_Date")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date);
                        userprofile.lastModifiedDate = date.ToUniversalTime(); //all datetime needs to be UTC

                        // Only a non-NULL AvatarImage is decoded; otherwise image stays null.
                        if (!reader["AvatarImage"].Equals(DBNull.Value))
                        {
                            var imgBinaryArr = (byte[])reader["AvatarImage"];
                            var streamMs = new MemoryStream(imgBinaryArr, 0, imgBinaryArr.Length);
                            userprofile.image = Image.FromStream(streamMs);
                        }

                        DateTime.TryParseExact(reader.GetString(reader.GetOrdinal("Password_date")), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        userprofile.Password_date = date;

                        userprofile.username = (string)reader["UserName"];

                        if (!reader["AuthToken"].Equals(DBNull.Value))
                        {
                            userprofile.AuthToken = (string) reader["AuthToken"];

                        }



                        // When the column is NULL, xmlSettings keeps its default null before the
                        // XMLDecrypt call below.
                        if (!reader["XMLSettings"].Equals(DBNull.Value))
                        {
                            userprofile.xmlSettings = (string)reader["XMLSettings"];
                        }
                        userprofile.xmlSettings = Utils.XMLDecrypt(userprofile.xmlSettings);
                        // NULL reads as false; otherwise the stored value is cast to Boolean.
                        userprofile.AccountApproved = reader["AccountApproved"] != DBNull.Value && (Boolean)reader["AccountApproved"];
                        // Auth result & date
                        try
                        {

                                // Splits the decrypted text into at most three parts and drops
                                // empty ones. For "5|d|abc" the result is Key 5, Value ("abc", d
                                // parsed); any '|' after the second stays in the third part.
                                var arr = Utils.Decrypt((string) reader["AuthResult"], null).Split(new [] { '|' }, 3, StringSplitOptions.RemoveEmptyEntries);

                            userprofile.AuthResult = new KeyValuePair<int, KeyValuePair<string, DateTime>>(Convert.ToInt32(arr[0]), new KeyValuePair<string, DateTime>(arr[2],Convert.ToDateTime(arr[1])));
                        }
                        catch (Exception value)
                        {
                            // Any failure falls back to (0, ("", DateTime.MaxValue)): a NULL
                            // column (the string cast throws), fewer than three parts, or a number
                            // or date that does not convert.
                            userprofile.AuthResult = new KeyValuePair<int, KeyValuePair<string, DateTime>>(0, new KeyValuePair<string, DateTime>("",DateTime.MaxValue));

                        }
                        
                        // Convert.ToInt32 throws on DBNull or non-numeric text; the exception is
                        // swallowed and ParentId stays 0.
                        try
                        {
                            userprofile.ParentId = Convert.ToInt32(reader["ParentId"]);

                        }
                        catch (Exception value)
                        {

                        }

                    }
                }
            }
            // Always returns an instance, even when no row matched; HasData tells the cases apart.
            return userprofile;
        }

        /// <summary>
        /// Ensures the ParentId column with type integer before the UPDATE writes it.
        /// </summary>
        public static void SaveParentId(int userId, int parentId)
        {
            DataAccess.EnsureColumnExists("ParentId", "integer", "UserProfile");

            using (var da = new DataAccess())
            {
                var query = new StringBuilder();
                query.Append("Update UserProfile Set");
                query.Append(" ParentId = @parentId");
                query.Append(" where Id = @userId");

                da.ParameterCollection.Add(da.Parameter("@userId", userId));
                da.ParameterCollection.Add(da.Parameter("@parentId", parentId));

                da.ExecuteNonQuery(query.ToString());
            }
        }

        /// <summary>
        /// Releases nothing itself; it only calls GC.SuppressFinalize, and the Image held in image
        /// is left as is.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        #region "Private Functions"


        /// <summary>
        /// Replaces the whole XMLSettings value of the user's UserSettings row with the encrypted
        /// OuterXml of the given document.
        /// </summary>
        private static void SaveChannels(int userId, XmlDocument settingsXmlDocument)
        {
            using (DataAccess da = new DataAccess())
            {
                da.ParameterCollection.Add(da.Parameter("@Id", userId));
                da.ParameterCollection.Add(da.Parameter("@XMLSettings", Utils.XMLEncrypt(settingsXmlDocument.OuterXml)));
                da.ExecuteNonQuery("Update UserSettings Set XMLSettings = @XMLSettings where Id = @Id");
            }
        }



        #endregion

    }
}
