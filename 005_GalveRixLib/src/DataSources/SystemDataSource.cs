using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Data.SqlClient;
using System.Data;

namespace GalveRixLib.DataSources
{
    /// <summary>
    /// All static members work on the instance constructed most recently and on the single shared
    /// connection in sql. An instance must therefore exist before any static method runs, otherwise
    /// the first access to instance throws NullReferenceException.
    /// </summary>
    public class SystemDataSource
    {
        static SystemDataSource instance;

        /// <summary>
        /// Represents a static instance of the SQL connection.
        /// </summary>
        public static SqlConnection sql;

        /// <summary>
        /// Represents the name of the database.
        /// </summary>
        public string DataBaseName;
        /// <summary>
        /// Represents the prefix of the table names in the data source.
        /// </summary>
        public string TablePrefix;
        /// <summary>
        /// Represents the user ID for accessing the system data source.
        /// </summary>
        public string UserID;
        /// <summary>
        /// Represents the password for the system data source.
        /// </summary>
        public string Password;
        /// <summary>
        /// Represents the ServerAddress variable that stores the address of the server.
        /// </summary>
        /// <remarks>
        /// This variable is of type string and should contain the IP address or hostname of the server.
        /// </remarks>
        public string ServerAddress;
   
        /// <summary>
        /// Creates a new instance of the SystemDataSource class.
        /// </summary>
        public SystemDataSource()
        {
            Console.WriteLine("new SystemDataSource");
            // Each new SystemDataSource replaces the instance whose settings the static methods
            // use.
            instance = this;
            // UseSQL is static, so constructing any instance switches it on for the whole process.
            UseSQL = true;

        }

        /// <summary>
        /// Replaces variables in a query string.
        /// </summary>
        /// <param name="query">The query string containing variables to be replaced.</param>
        /// <returns>The query string with variables replaced.</returns>
        public static string ReplaceVars(string query)
        {
            // Every occurrence of the token is replaced. For example "[DB_PREFIX]Tasks" with
            // TablePrefix "wf_" becomes "wf_Tasks". A null TablePrefix or DataBaseName removes the
            // token.
            query = query.Replace("[DB_PREFIX]", instance.TablePrefix);
            query = query.Replace("[DB_NAME]", instance.DataBaseName);
            return query;
        }

        /// <summary>
        /// Inserts a job query to be executed later.
        /// </summary>
        /// <param name="jq">The job query to be inserted.</param>
        public static void addQuery(jobQuery jq)
        {
            // The query is pushed first so that a run already in progress still picks it up.
            // pendingQueries is a stack, so queued queries are written newest first.
            pendingQueries.Push(jq);
            if(!InsertRunning)
            {
                RunInsert();
            }
        }
        /// <summary>
        /// Runs the insertion process where job queries are written to the database.
        /// </summary>
        private static void RunInsert()
        {
            // The flag is set before connecting, so addQuery calls made during this run only push
            // and rely on the loop below to drain the stack.
            InsertRunning = true;
            try
            {
                ConnectToCoreDB();
                while(pendingQueries.Count != 0)
                {
                    WriteJob(pendingQueries.Pop());
                }
            }
            finally
            {
                // This runs even when a write throws, so the flag is always reset and the
                // connection closed. Any queries still on the stack wait until the next addQuery
                // call.
                InsertRunning = false;
                sql?.Close();
            }
        }
        /// <summary>
        /// Immediately executes a job query.
        /// </summary>
        /// <param name="jq">The job query to be executed immediately.</param>
        /// <remarks>The job query must not contain delete commands.</remarks>
        public static void StartTransaction(jobQuery jq)
        {
            Console.WriteLine("SQL status: " + System.Data.ConnectionState.Open.ToString());
            if (sql == null || sql.State != System.Data.ConnectionState.Open)
            {
                ConnectToCoreDB();
                Console.WriteLine("SQL status: " + System.Data.ConnectionState.Open.ToString());
            }
            WriteJob(jq);
            // The shared connection is closed after every call, so code that depends on sql
            // staying open must reconnect.
            CloseConnection();

        }
        /// <summary>
        /// Connects to the core database, unless the connection is open already.
        /// </summary>
        private static void ConnectToCoreDB()
        {
            // A new connection is opened only when none exists or the current one is not Open. A
            // connection in any other state is replaced.
            if (sql == null || sql.State != System.Data.ConnectionState.Open)
                ConnectToCoreDB(false);
        }

        /// <summary>
        /// The item as a LIKE pattern that matches only itself: "[", "%" and "_" are escaped.
        /// </summary>
        private static string LikePattern(string item) => item.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");

        /// <summary>
        /// Retrieves the ID of a caption from the system data source.
        /// </summary>
        /// <param name="item">The caption item.</param>
        /// <returns>The ID of the caption.</returns>
        public static int GetCaptionID(string item)
        {
            // The caches are never cleared or trimmed, so an ID read once is reused for the rest
            // of the process. Keys are compared as exact strings.
            if (TemporaryCacheCaption.ContainsKey(item))
            {
                return TemporaryCacheCaption[item];
            }
            else
            {
                ConnectToCoreDB();
                // "[" has to be escaped before "%" and "_", or the brackets added for those would
                // be escaped again. For example "a_b%" becomes "a[_]b[%]", which matches only the
                // literal text "a_b%".
                string itemStringFix = LikePattern(item);
                // The batch inserts the value only when no row matches it, then selects the ID.
                // Repeated calls therefore return the existing row instead of adding a duplicate.
                // Only the database name is concatenated; the value itself goes in as parameters.
                SqlCommand comm = new SqlCommand(
                    ReplaceVars(
                        "USE " + instance.DataBaseName + "; "+
                        "IF NOT EXISTS(SELECT dbID FROM [DB_PREFIX]Captions WHERE Caption LIKE @pattern)" +
                        "INSERT INTO [DB_PREFIX]Captions (Caption)" +
                        "VALUES(@item);" +
                        "SELECT dbID FROM [DB_PREFIX]Captions WHERE Caption LIKE @pattern;"), sql);
                comm.Parameters.AddWithValue("@pattern", itemStringFix);
                comm.Parameters.AddWithValue("@item", item);
                SqlDataReader reader = comm.ExecuteReader();
                // Because of the insert above a row normally exists. When several rows match, the
                // first row's dbID is used. If no row comes back, GetInt32 throws
                // InvalidOperationException and nothing is cached.
                reader.Read();
                int id = reader.GetInt32(0);
                TemporaryCacheCaption.Add(item, id);
                // The reader has to be closed before the shared connection can run another
                // command.
                reader.Close();
                return id;
            }
        }
        /// <summary>
        /// Retrieves the ID of a task meta data item from the system data source.
        /// </summary>
        /// <param name="item">The task meta data item.</param>
        /// <returns>The ID of the task meta data item.</returns>
        public static int GetTaskMetaID(string item)
        {
            if (TemporaryCacheTMetaData.ContainsKey(item))
            {
                return TemporaryCacheTMetaData[item];
            }
            else
            {
                // Same lookup-or-insert as GetCaptionID, run against TaskMetaData.Value with its
                // own cache.
                ConnectToCoreDB();
                string itemStringFix = LikePattern(item);
                SqlCommand comm = new SqlCommand(
                    ReplaceVars(
                        "USE " + instance.DataBaseName + "; " +
                        "IF NOT EXISTS(SELECT dbID FROM [DB_PREFIX]TaskMetaData WHERE Value LIKE @pattern)" +
                        "INSERT INTO [DB_PREFIX]TaskMetaData (Value)" +
                        "VALUES(@item);" +
                        "SELECT dbID FROM [DB_PREFIX]TaskMetaData WHERE Value LIKE @pattern;"), sql);
                comm.Parameters.AddWithValue("@pattern", itemStringFix);
                comm.Parameters.AddWithValue("@item", item);
                SqlDataReader reader = comm.ExecuteReader();
                reader.Read();
                int id = reader.GetInt32(0);
                TemporaryCacheTMetaData.Add(item, id);
                reader.Close();
                return id;
            }
        }

        /// <summary>
        /// Retrieves the ID of an attribute meta data item from the system data source.
        /// </summary>
        /// <param name="item">The attribute meta data item.</param>
        /// <returns>The ID of the attribute meta data item.</returns>
        public static int GetAttributeMetaID(string item)
        {
            if (TemporaryCacheAMetaData.ContainsKey(item))
            {
                return TemporaryCacheAMetaData[item];
            }
            else
            {
                // Same lookup-or-insert as GetCaptionID, run against AttributeMetaData.Value with
                // its own cache.
                ConnectToCoreDB();
                string itemStringFix = LikePattern(item);
                SqlCommand comm = new SqlCommand(
                    ReplaceVars(
                        "USE " + instance.DataBaseName + "; " +
                        "IF NOT EXISTS(SELECT dbID FROM [DB_PREFIX]AttributeMetaData WHERE Value LIKE @pattern)" +
                        "INSERT INTO [DB_PREFIX]AttributeMetaData (Value)" +
                        "VALUES(@item);" +
                        "SELECT dbID FROM [DB_PREFIX]AttributeMetaData WHERE Value LIKE @pattern;"), sql);
                comm.Parameters.AddWithValue("@pattern", itemStringFix);
                comm.Parameters.AddWithValue("@item", item);
                SqlDataReader reader = comm.ExecuteReader();
                reader.Read();
                int id = reader.GetInt32(0);
                TemporaryCacheAMetaData.Add(item, id);
                reader.Close();
                return id;
            }
        }
        /// <summary>
        /// Retrieves the ID of a string item from the system data source.
        /// </summary>
        /// <param name="item">The string item.</param>
        /// <returns>The ID of the string item.</returns>
        public static int GetStringID(string item)
        {
            if (TemporaryCache.ContainsKey(item))
            {
                return TemporaryCache[item];
            }
            else
            {
                ConnectToCoreDB();
                // Same lookup-or-insert as GetCaptionID, run against Strings.StringValue with its
                // own cache.
                string buildString = "USE " + instance.DataBaseName + "; ";
                string itemStringFix = LikePattern(item);
                SqlCommand comm = new SqlCommand(
                    ReplaceVars(
                    buildString + "IF NOT EXISTS(SELECT dbID FROM [DB_PREFIX]Strings WHERE StringValue LIKE @pattern)" +
                    "INSERT INTO [DB_PREFIX]Strings (StringValue)" +
                    "VALUES(@item);" +
                    "SELECT dbID FROM [DB_PREFIX]Strings WHERE StringValue LIKE @pattern;"), sql);
                comm.Parameters.AddWithValue("@pattern", itemStringFix);
                comm.Parameters.AddWithValue("@item", item);
                SqlDataReader reader = comm.ExecuteReader();
                reader.Read();
                int id = reader.GetInt32(0);
                TemporaryCache.Add(item, id);
                reader.Close();
                return id;
            }
        }

        /// <summary>
        /// Updates the user table in the database with the provided list of UserSession objects.
        /// </summary>
        /// <param name="usrs">The list of UserSession objects to update in the database.</param>
        /// <remarks>
        /// This method connects to the core database and performs the necessary operations to update the user table with the provided data.
        /// The user table is defined by a table with the prefix "[DB_PREFIX]WfUsers".
        /// If the table does not exist, it will be created.
        /// The method deletes all existing records in the table and then inserts new records based on the provided UserSession objects.
        /// The userGuid, sAMAccountName, UserFullName and UserLvl properties of each UserSession object, and its first assigned deputy as deputySid, are used to populate the corresponding columns in the table
        /// </remarks>
        public static void UpdateUserInDB(List<UserSession> usrs)
        {
            ConnectToCoreDB();
            string buildString = "USE " + instance.DataBaseName + "; ";
            // object_id returns null when no user table ('U') has this name, so the table is
            // created only on first use. ReplaceVars also substitutes the prefix inside the quoted
            // name.
            buildString += "IF object_id('[DB_PREFIX]WfUsers', 'U') is null ";
            buildString += "CREATE TABLE [DB_PREFIX]WfUsers (userGuid VARCHAR(50) NOT NULL, sAMAccountName VARCHAR(500) NOT NULL, UserFullName VARCHAR(500) NOT NULL, UserLvl VARCHAR(100), deputySid VARCHAR(50) NOT NULL, PRIMARY KEY(userGuid)); ";
            buildString += Environment.NewLine;

            // All rows are deleted, then re-inserted one at a time. Afterwards the table holds
            // exactly usrs, an empty list leaves it empty, and an insert that throws leaves only
            // the rows written before it.
            buildString += "DELETE FROM [DB_PREFIX]WfUsers;";
            SqlCommand comm = new SqlCommand(
                ReplaceVars(
                    buildString
                    ), sql);
            comm.ExecuteNonQuery();
            foreach (UserSession usr in usrs)
            {
                SqlCommand insert = new SqlCommand(
                    ReplaceVars(
                        "INSERT INTO [DB_PREFIX]WfUsers (userGuid, sAMAccountName, UserFullName, UserLvl, deputySid) VALUES (@userGuid, @sAMAccountName, @UserFullName, @UserLvl, @deputySid);"
                        ), sql);
                // userGuid is the primary key, so a repeated userGuid in usrs makes that insert
                // throw and stops the loop.
                insert.Parameters.AddWithValue("@userGuid", usr.userGuid.ToString());
                // Concatenating with "" turns a null into an empty string, so the NOT NULL columns
                // always receive a value.
                insert.Parameters.AddWithValue("@sAMAccountName", "" + usr.sAMAccountName);
                insert.Parameters.AddWithValue("@UserFullName", "" + usr.UserFullName);
                insert.Parameters.AddWithValue("@UserLvl", "" + usr.UserLvl);
                // Only the first assigned deputy is stored. With no deputies the element type's
                // default is used, and a null default becomes the empty string.
                insert.Parameters.AddWithValue("@deputySid", "" + usr.AssignedDeputyUsers.FirstOrDefault());
                insert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Retrieves the ID of a list item from the system data source.
        /// </summary>
        /// <param name="item">The list item.</param>
        /// <returns>The ID of the list item.</returns>
        public static int GetListID(string item)
        {
            if (TemporaryCacheLists.ContainsKey(item))
            {
                return TemporaryCacheLists[item];
            }
            else
            {
                // Same lookup-or-insert as GetCaptionID, run against Lists.ListContent with its
                // own cache.
                ConnectToCoreDB();
                string itemStringFix = LikePattern(item);
                SqlCommand comm = new SqlCommand(
                    ReplaceVars(
                        "USE " + instance.DataBaseName + "; " +
                        "IF NOT EXISTS(SELECT dbID FROM [DB_PREFIX]Lists WHERE ListContent LIKE @pattern)" +
                        "INSERT INTO [DB_PREFIX]Lists (ListContent)" +
                        "VALUES(@item);" +
                        "SELECT dbID FROM [DB_PREFIX]Lists WHERE ListContent LIKE @pattern;"), sql);
                comm.Parameters.AddWithValue("@pattern", itemStringFix);
                comm.Parameters.AddWithValue("@item", item);
                SqlDataReader reader = comm.ExecuteReader();
                reader.Read();
                int id = reader.GetInt32(0);
                TemporaryCacheLists.Add(item, id);
                reader.Close();
                return id;
            }
        }

        /// <summary>
        /// Create a database with the specified creation script.
        /// </summary>
        /// <param name="creation">The creation script for the database.</param>
        public static void CreateDB(string creation)
        {
            // Every failure is caught and only printed, so the caller cannot tell whether the
            // database was created. If CREATE DATABASE fails, for example because the database
            // already exists, the creation script is skipped.
            try
            {
                ConnectToCoreDB();
                SqlCommand comm1 = new SqlCommand(
                    "CREATE DATABASE "+instance.DataBaseName+";", sql);
                comm1.ExecuteNonQuery();
                SqlCommand comm2 = new SqlCommand(
                    "USE " + instance.DataBaseName + ";", sql);
                // USE switches the connection to the new database so the creation script runs
                // there rather than in the login's default database.
                comm2.ExecuteNonQuery();
                SqlCommand comm = new SqlCommand(
                    creation, sql);
                comm.ExecuteNonQuery();
                Console.WriteLine("Database: " + instance.DataBaseName + " created;");
            }
            catch(Exception e)
            {
               Console.WriteLine("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Closes the connection to the system data source.
        /// </summary>
        public static void CloseConnection()
        {
            sql.Close();
        }
        /// <summary>
        /// Connects to the core database with optional information.
        /// </summary>
        /// <param name="info">Specifies whether to include additional information.</param>
        private static void ConnectToCoreDB(bool info)
        {
            if (info) { Console.Write("Create connection string: "); }
            // The connection string names no database, which is why every query begins with USE.
            // Password is not used as stored; it first passes through DataSource.DecodeFrom64.
            var connectionString = String.Format("Server={0};User ID={1};Password={2}", instance.ServerAddress, instance.UserID, DataSource.DecodeFrom64(instance.Password));
            if (info) { Console.WriteLine("OK"); }
            // Every call creates a new connection and assigns it to sql, and the previous object
            // is not closed here.
            sql = new SqlConnection(connectionString);
            if (info) { Console.Write("Open: "); }
            // Open throws on failure, and by then sql already refers to the unopened connection.
            sql.Open();
            if (info) { Console.WriteLine("success"); }
            if (info) { Console.WriteLine("SQL connection status: " + sql.State.ToString()); }

        }
        /// <summary>
        /// Tests the connection to the system data source.
        /// </summary>
        /// <returns>True if the connection is successful; otherwise, false.</returns>
        public static bool TestConnection()
        {
            bool successful = true;
            try
            {
                ConnectToCoreDB(true);
            }
            catch (Exception e)
            {
                successful = false;
                Console.WriteLine("Error: " + e.Message);
            }
            // Close runs whether or not connecting succeeded. An exception from it, such as a null
            // sql, also yields false.
            try
            {
                sql.Close();
            }
            catch
            {
                successful = false;
            }
            return successful;
        }
        /// <summary>
        /// A split on this marker cuts every occurrence, including one inside a literal value. For
        /// example "INSERT INTO a ...; INSERT INTO b ...;" gives two pieces, and each is run as
        /// "INSERT INTO " + piece.
        /// </summary>
        private static string[] sep = new string[] { "INSERT INTO" };
        /// <summary>
        /// Writes a job to the system data source.
        /// </summary>
        /// <param name="jq">The job query containing the necessary information to write the job.</param>
        private static void WriteJob(jobQuery jq)
        {
            // A delete only sets Deleted = 1 on every row with this TaskID, and ReadJobs then
            // skips the task.
            if (jq.justDelete)
            {
                SqlCommand comm2 = new SqlCommand(
                    "USE " + instance.DataBaseName + ";"
                    , sql);
                comm2.ExecuteNonQuery();


                SqlCommand delete = new SqlCommand(
                    "" +
                    ReplaceVars("UPDATE [DB_PREFIX]Tasks SET Deleted = 1 WHERE TaskID = '" + jq.ID.ToString() + "'; ")
                    , sql);
                delete.ExecuteNonQuery();

                return;
            }
            jq.metaCreation.Replace("[DB_PREFIX]", instance.TablePrefix);
            // Only [DB_PREFIX] is substituted in the job text; [DB_NAME] is left as it is.
            String j = jq.jobCreation.Replace("[DB_PREFIX]", instance.TablePrefix);
            SqlCommand comm3 = new SqlCommand(
                "USE " + instance.DataBaseName + ";"
                , sql);
            comm3.ExecuteNonQuery();
            // A failing job statement is appended to sqlErrors.txt in the working directory and
            // execution continues. The lookup below still needs a row to exist.
            try
            {
                SqlCommand createJob = new SqlCommand(
                    j
                    , sql);
                createJob.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                System.IO.File.AppendAllText("sqlErrors.txt", e.Message + Environment.NewLine + j + Environment.NewLine);
                Console.Write("WARNING: (view sqlError.txt)");
            }

            // LastAction as formatted by ToSQL.toSQL must match what jobCreation stored. Otherwise
            // no row is found, GetInt32 throws, and no metadata is written.
            String c = "";
            c += "SELECT dbID FROM [DB_PREFIX]Tasks ";
            c += "WHERE TaskID = '" + jq.ID.ToString() + "' AND LastAction = '" + ToSQL.toSQL(jq.lastAction) + "' ";

            SqlCommand comm = new SqlCommand(
            ReplaceVars(c)
            , sql);
            SqlDataReader reader = comm.ExecuteReader();
            reader.Read();
            int dbIdOfTask = reader.GetInt32(0);

            reader.Close();

            // [DBID] is replaced with the new task's dbID so every metadata row refers to it. Only
            // then are the prefix substituted and the text split into statements.
            foreach (string job in jq.metaCreation.Replace("[DBID]", dbIdOfTask.ToString()).Replace("[DB_PREFIX]", instance.TablePrefix).Split(sep, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each metadata insert fails on its own: the error is logged and the remaining
                // inserts still run.
                try
                {
                    SqlCommand d = new SqlCommand(
                        "INSERT INTO " + job
                        , sql);
                    d.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    System.IO.File.AppendAllText("sqlErrors.txt", e.Message + Environment.NewLine + job + Environment.NewLine);
                    Console.Write("WARNING: (view sqlError.txt)");
                }
            }
        }
        /// <summary>
        /// Stack of job queries.
        /// </summary>
        private static Stack<jobQuery> pendingQueries = new Stack<jobQuery>();
        /// <summary>
        /// Returns true if insert is running, false otherwise.
        /// </summary>
        public static bool InsertRunning = false;
        /// <summary>
        /// Represents a value indicating whether to use file backup.
        /// </summary>
        public static bool UseFileBackup = false;
        /// <summary>
        /// Returns a boolean value indicating whether the instance is in convert mode.
        /// </summary>
        public static bool ConvertMode = false;
        /// <summary>
        /// Dictionary used for temporary caching strings and corresponding ids.
        /// </summary>
        private static Dictionary<string, int> TemporaryCache = new Dictionary<string, int>();
        /// <summary>
        /// Dictionary used for temporary caching captions and IDs.
        /// </summary>
        private static Dictionary<string, int> TemporaryCacheCaption = new Dictionary<string, int>();
        /// <summary>
        /// A dictionary used for temporary caching AMetaData.
        /// </summary>
        private static Dictionary<string, int> TemporaryCacheAMetaData = new Dictionary<string, int>();
        /// <summary>
        /// Dictionary used to temporarily cache TMetaData.
        /// </summary>
        private static Dictionary<string, int> TemporaryCacheTMetaData = new Dictionary<string, int>();
        /// <summary>
        /// Dictionary used for temporary caching lists.
        /// </summary>
        private static Dictionary<string, int> TemporaryCacheLists = new Dictionary<string, int>();

        /// <summary>
        /// Reads jobs from the system data source.
        /// </summary>
        /// <returns>A dictionary containing the jobs, where the key is the job ID and the value is the job object.</returns>
        public static Dictionary<Guid, Job> ReadJobs()
        {
            Dictionary<Guid, Job> jobs = new Dictionary<Guid, Job>();
            Console.Write("Connecting to DB ...");
            ConnectToCoreDB();
            Console.WriteLine("ok");

            // The query keeps, per TaskID, the row whose LastAction equals that task's maximum,
            // but only if it is not deleted. The maximum is taken over deleted rows as well, so a
            // task whose latest row is deleted is dropped entirely. A NULL Deleted also excludes
            // the row, because the comparison is then unknown.
            SqlCommand comm = new SqlCommand(
                ReplaceVars(
                "" +
                "Use [DB_NAME]; " +
                "SELECT dbID FROM [DB_PREFIX]Tasks tmp " +
                "WHERE LastAction = (SELECT MAX(LastAction) from [DB_PREFIX]Tasks WHERE tmp.TaskID = [DB_PREFIX]Tasks.TaskID) AND Deleted != 1; " +
                "")
                , sql);
            Console.Write("counting tasks ...");
            SqlDataReader reader = comm.ExecuteReader();
            List<long> IDList = new List<long>();
            while (reader.Read())
            {
                // dbID is read as int, widened to long and narrowed back later, so values always
                // stay within int range.
                IDList.Add(Convert.ToInt64(reader.GetInt32(0)));
            }

            // This reader must be closed before the per-task queries reuse the connection.
            reader.Close();
            int i = 1;
            int c = IDList.Count;
            foreach (long l in IDList)
            {
                int ID = Convert.ToInt32(l);
                Console.WriteLine("reading tasks (" + i + "/" + c + ")");
                // For example i = 1 and c = 3 gives 33.33, published as 33. The loop runs only
                // when c > 0, so the division never sees zero.
                double percent = (double)(i * 100) / c;
                i++;
                FileWorker.PublicStatus = Math.Round(percent, 0);
                // Every join is INNER, so if any referenced lookup row is missing the query
                // returns nothing. Read then returns false and the first column access throws.
                SqlCommand comm2 = new SqlCommand(
                    ReplaceVars(
                    "" +
                    "Use [DB_NAME]; " +
                    "SELECT TOP 1 tmp.dbID, tmp.TaskID, tmp.WorkFlowID, tmp.UploadUserFiles, tmp.DeleteUserFiles, tmp.LastAction, tmp.CreationDate, tmp.TotalTimeoutDate, tmp.EscalationDate, " +
                    "cp.Caption AS Caption, " +
                    "jc.Value AS JobColor, " +
                    "lu.Value AS LastUserEdit, " +
                    "pd.Value AS PositionsDisplayed, " +
                    "sa.Value AS SelectedAction, " +
                    "it.Value AS ItemTamplateName, " +
                    "jt.Value AS JobType, " +
                    "ds.Value AS Description, " +
                    "ui.Value AS UniqueIdentifier, " +
                    "co.Value AS Comment, " +
                    "wt.Value AS WorkFlowType, " +
                    "md.Value AS Mandator, " +
                    "us.ListContent AS Users, gr.ListContent AS Groups, fp.ListContent AS FilePositionRelations " +
                    "FROM [DB_PREFIX]Tasks tmp " +
                    "INNER JOIN [DB_PREFIX]Captions AS cp ON tmp.Caption=cp.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS jc ON tmp.JobColor=jc.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS lu ON tmp.LastUserEdit=lu.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS pd ON tmp.PositionsDisplayed=pd.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS sa ON tmp.SelectedAction=sa.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS it ON tmp.ItemTamplateName=it.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS jt ON tmp.JobType=jt.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS ds ON tmp.Description=ds.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS ui ON tmp.UniqueIdentifier=ui.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS co ON tmp.Comment=co.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS wt ON tmp.WorkFlowType=wt.dbID " +
                    "INNER JOIN [DB_PREFIX]TaskMetaData AS md ON tmp.Mandator=md.dbID " +
                    "INNER JOIN [DB_PREFIX]Lists AS us ON tmp.Users=us.dbID "+
                    "INNER JOIN [DB_PREFIX]Lists AS gr ON tmp.Groups=gr.dbID "+
                    "INNER JOIN [DB_PREFIX]Lists AS fp ON tmp.FilePositionRelations=fp.dbID "+
                    "WHERE tmp.dbID = '" + ID + "' " +
                    "ORDER BY LastAction DESC;"), sql);

                SqlDataReader reader2 = comm2.ExecuteReader();
                reader2.Read();
                Job job = new Job();
                job.ID = Guid.Parse(reader2["TaskID"].ToString());
                // Column 0 is tmp.dbID, the key that the related tables below are read by.
                job.tmpReadingID = reader2.GetSqlInt32(0).Value;
                job.WorkFlowID = Guid.Parse(reader2["WorkFlowID"].ToString());
                job.Caption = reader2["Caption"].ToString();
                job.UniqueIdentifier = reader2["UniqueIdentifier"].ToString();
                job.Description = reader2["Description"].ToString();
                job.JobType = reader2["JobType"].ToString();
                job.ItemTamplateName = reader2["ItemTamplateName"].ToString();
                job.SelectedAction = reader2["SelectedAction"].ToString();
                job.PositionsDisplayed = reader2["PositionsDisplayed"].ToString();
                job.JobColor = reader2["JobColor"].ToString();
                job.Comment = reader2["Comment"].ToString();
                job.WorkFlowType = reader2["WorkFlowType"].ToString();
                job.Mandator = reader2["Mandator"].ToString();
                job.LastUserEdit = reader2["LastUserEdit"].ToString();
                // A NULL column makes the nullable cast yield null, and the conversion to DateTime
                // then throws InvalidOperationException. These columns must therefore be filled.
                job.LastAction = (DateTime)(reader2["LastAction"] as DateTime?);
                job.CreationDate = (DateTime)(reader2["CreationDate"] as DateTime?);
                job.TotalTimeoutDate = (DateTime)(reader2["TotalTimeoutDate"] as DateTime?);
                job.EscalationDate = (DateTime)(reader2["EscalationDate"] as DateTime?);
                // bool.Parse accepts "True" or "False", so a NULL column, which becomes the empty
                // string, throws FormatException.
                job.UploadUserFiles = bool.Parse(reader2["UploadUserFiles"].ToString());
                job.DeleteUserFiles = bool.Parse(reader2["DeleteUserFiles"].ToString());
                job.FilePositionRelations = ToSQL.ToFilePositionRelations(reader2["FilePositionRelations"].ToString());
                job.Groups = ToSQL.ToListEString(reader2["Groups"].ToString());
                job.Users = ToSQL.ToListEGuid(reader2["Users"].ToString());
                job.IsPublished = true;
                // The reader is closed before the FromSQL calls reuse the same connection.
                reader2.Close();

                job.Actions = ActionDef.FromSQL(sql, job.tmpReadingID);
                job.Attributes = WFAttribute.FromSQL(sql, job.tmpReadingID, job.ID);
                job.Positions = ItemSet.FromSQL(sql, job.tmpReadingID);
                job.MandatoryDocuments = MandatoryDocumentsDescription.FromSQL(sql, job.tmpReadingID);
                job.files = DocumentInfo.FromSQL(sql, job.tmpReadingID);
                // Add throws ArgumentException when two rows share a TaskID, which happens if both
                // carry the same maximum LastAction.
                jobs.Add(job.ID, job);
            }
            return jobs;
        }

        /// <summary>
        /// Represents a boolean value indicating whether the system data source should use SQL for data retrieval.
        /// </summary>
        public static bool UseSQL = false;
    }
}
