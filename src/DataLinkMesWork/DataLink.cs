/*
 * Every public call picks a connection string and passes a delegate to Run. Run opens a new
 * connection for that one call, runs the delegate on it and turns any exception into false with a
 * message. The settings are read lazily by LoadSettings on first use, and overloads without
 * connType pass null, which Run reads as the default connection. Command, ProcedureCommand and
 * InsertCommand build parameterized commands from ParamData arrays, and Fill turns each result set
 * into a DataTable. The lambdas write into locals that are copied to the out parameters after Run
 * returns, since C# lambdas may not use ref or out parameters.
 */
using MySqlConnector;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.Json;

namespace DataLinkMesWork
{
    /// <summary>
    /// The data layer: SQL text, stored procedures, paging and row edits on MariaDB through
    /// MySqlConnector. The connection strings come from DataLinkMesWork.json beside the
    /// assemblies: "Default" serves the forms without connType, and "ConnTypes" names one per
    /// connType. Values always travel as parameters; table names, field lists and SQL text are
    /// used as given. A failure returns false with the reason in errorMsg.
    /// </summary>
    public static class DataLink
    {
        /// <summary>
        /// Resolved against AppContext.BaseDirectory, not the working directory, so the file must
        /// be deployed beside the assemblies.
        /// </summary>
        public const string SettingsFile = "DataLinkMesWork.json";

        /// <summary>
        /// Set only by a successful InitSystem, together with connTypes; both stay null until then.
        /// </summary>
        private static string defaultConnection;
        private static Dictionary<string, string> connTypes;

        /// <summary>
        /// Once true, LoadSettings never rereads the file; only an explicit InitSystem call does.
        /// </summary>
        public static bool InitSystemIsOk { get; private set; }

        /// <summary>
        /// Loads the settings file.
        /// </summary>
        public static bool InitSystem( out string errorMsg )
        {
            errorMsg = "";
            try
            {
                // A missing file, bad JSON, a missing "Default" or a non-string value all throw
                // into the catch below.
                string text = File.ReadAllText( Path.Combine( AppContext.BaseDirectory, SettingsFile ) );
                using ( JsonDocument settings = JsonDocument.Parse( text ) )
                {
                    // Built in a local and assigned only after "Default" is read, so a failing
                    // file leaves the previously loaded strings in place.
                    Dictionary<string, string> types = new Dictionary<string, string>();
                    // "ConnTypes" is optional; without it every non-null connType is rejected.
                    if ( settings.RootElement.TryGetProperty( "ConnTypes", out JsonElement list ) )
                    {
                        foreach ( JsonProperty type in list.EnumerateObject() )
                        {
                            types[type.Name] = type.Value.GetString();
                        }
                    }
                    // Unlike "ConnTypes", "Default" is required: GetProperty throws
                    // KeyNotFoundException when it is missing.
                    defaultConnection = settings.RootElement.GetProperty( "Default" ).GetString();
                    connTypes = types;
                }
                InitSystemIsOk = true;
            }
            catch ( Exception ex )
            {
                // Only the exception's message is kept, prefixed with the file name so the caller
                // can tell where it came from.
                errorMsg = SettingsFile + ": " + ex.Message;
                InitSystemIsOk = false;
            }
            return InitSystemIsOk;
        }

        /// <summary>
        /// The connection string of a connType; one that the settings do not name throws.
        /// </summary>
        public static string GetConnectionStringByConnType( string connType )
        {
            // Loads the settings on first use; a settings failure throws InvalidOperationException
            // here rather than returning false.
            LoadSettings();
            // A null connType also fails the lookup and throws, because null means the default
            // connection only inside Run.
            if ( connType != null && connTypes.TryGetValue( connType, out string connection ) )
            {
                return connection;
            }
            // When called from Run this exception is caught and becomes false, which is how an
            // unknown connType such as "99" fails.
            throw new ArgumentException( "connType '" + connType + "' is not named in " + SettingsFile );
        }

        #region SQL text

        public static bool ExecuteSql( string sql, out string errorMsg )
        {
            // A null connType selects the "Default" connection string in Run.
            return ExecuteSql( null, sql, out errorMsg );
        }

        public static bool ExecuteSql( string connType, string sql, out string errorMsg )
        {
            // A null array is allowed: Command treats it as no parameters.
            ParamData[] paramData = null;
            return ExecuteSql( connType, sql, ref paramData, out errorMsg );
        }

        public static bool ExecuteSql( string sql, ref ParamData[] paramData, out string errorMsg )
        {
            return ExecuteSql( null, sql, ref paramData, out errorMsg );
        }

        public static bool ExecuteSql( string connType, string sql, ref ParamData[] paramData, out string errorMsg )
        {
            // The copy is needed because a lambda cannot capture a ref parameter; paramData itself
            // is never reassigned, so the caller gets it back unchanged.
            ParamData[] values = paramData;
            return Run( connType, out errorMsg, connection => Command( connection, sql, values ).ExecuteNonQuery() );
        }

        public static bool ExecuteSql( string sql, out DataTable dt, out string errorMsg )
        {
            return ExecuteSql( null, sql, out dt, out errorMsg );
        }

        public static bool ExecuteSql( string connType, string sql, out DataTable dt, out string errorMsg )
        {
            ParamData[] paramData = null;
            return ExecuteSql( connType, sql, ref paramData, out dt, out errorMsg );
        }

        public static bool ExecuteSql( string sql, ref ParamData[] paramData, out DataTable dt, out string errorMsg )
        {
            return ExecuteSql( null, sql, ref paramData, out dt, out errorMsg );
        }

        /// <summary>
        /// dt is the first result set, or null when the statement returns none.
        /// </summary>
        public static bool ExecuteSql( string connType, string sql, ref ParamData[] paramData, out DataTable dt, out string errorMsg )
        {
            ParamData[] values = paramData;
            DataSet ds = null;
            // On failure ds stays null, so the ok test on the next line is what keeps ds.Tables
            // from being read on a null.
            bool ok = Run( connType, out errorMsg, connection => ds = Fill( Command( connection, sql, values ) ) );
            // Later result sets are filled but dropped; use ExecuteDataset or the DataSet overload
            // to keep them.
            dt = ok && ds.Tables.Count > 0 ? ds.Tables[0] : null;
            return ok;
        }

        public static bool ExecuteDataset( string sql, out DataSet ds )
        {
            return ExecuteDataset( null, sql, out ds );
        }

        /// <summary>
        /// One table per result set.
        /// </summary>
        public static bool ExecuteDataset( string connType, string sql, out DataSet ds )
        {
            DataSet result = null;
            // The message is discarded, so a failure shows only as false with ds null.
            bool ok = Run( connType, out _, connection => result = Fill( Command( connection, sql, null ) ) );
            ds = result;
            return ok;
        }

        public static bool ExecuteNonQuery( string sql, out string errorMsg )
        {
            // Same as ExecuteSql without result rows; it exists under a second name for callers.
            return ExecuteSql( null, sql, out errorMsg );
        }

        public static bool ExecuteNonQuery( string connType, string sql )
        {
            return ExecuteSql( connType, sql, out _ );
        }

        public static bool ExecuteOutNum( string sql, out int count )
        {
            return ExecuteOutNum( null, sql, out count );
        }

        /// <summary>
        /// count is the number of rows the statement affected.
        /// </summary>
        public static bool ExecuteOutNum( string connType, string sql, out int count )
        {
            int affected = 0;
            // Runs without parameters, so any value must already be in the SQL text.
            bool ok = Run( connType, out _, connection => affected = Command( connection, sql, null ).ExecuteNonQuery() );
            count = affected;
            return ok;
        }

        #endregion

        #region Stored procedures

        public static bool ExecuteStoredProcedure( string procedureName, ref ParamData[] paramData, out string errorMsg )
        {
            return ExecuteStoredProcedure( null, procedureName, ref paramData, out errorMsg );
        }

        public static bool ExecuteStoredProcedure( string connType, string procedureName, ref ParamData[] paramData, out string errorMsg )
        {
            ParamData[] values = paramData;
            return Run( connType, out errorMsg, connection => ProcedureCommand( connection, procedureName, values ).ExecuteNonQuery() );
        }

        public static bool ExecuteStoredProcedure( string procedureName, ref ParamData[] paramData, out long index, out string errorMsg )
        {
            return ExecuteStoredProcedure( null, procedureName, ref paramData, out index, out errorMsg );
        }

        /// <summary>
        /// index is the first cell that the procedure returns, such as a new row's ID.
        /// </summary>
        public static bool ExecuteStoredProcedure( string connType, string procedureName, ref ParamData[] paramData, out long index, out string errorMsg )
        {
            ParamData[] values = paramData;
            object first = null;
            // ExecuteScalar reads only the first cell of the first result set; later result sets
            // and rows are ignored.
            bool ok = Run( connType, out errorMsg, connection => first = ProcedureCommand( connection, procedureName, values ).ExecuteScalar() );
            // No row or a NULL cell gives 0, as does a failed Run. The conversion runs after Run
            // returns, so a first cell that is not numeric throws to the caller instead of giving
            // false.
            index = first == null || first is DBNull ? 0 : Convert.ToInt64( first );
            return ok;
        }

        public static bool ExecuteStoredProcedure( string procedureName, ref ParamData[] paramData, out DataTable dt, out string errorMsg )
        {
            return ExecuteStoredProcedure( null, procedureName, ref paramData, out dt, out errorMsg );
        }

        /// <summary>
        /// dt is the first result set, or null when the procedure returns none.
        /// </summary>
        public static bool ExecuteStoredProcedure( string connType, string procedureName, ref ParamData[] paramData, out DataTable dt, out string errorMsg )
        {
            // Reuses the DataSet overload, so parameter matching and errors are the same.
            bool ok = ExecuteStoredProcedure( connType, procedureName, ref paramData, out DataSet ds, out errorMsg );
            dt = ok && ds.Tables.Count > 0 ? ds.Tables[0] : null;
            return ok;
        }

        public static bool ExecuteStoredProcedure( string procedureName, ref ParamData[] paramData, out DataSet ds, out string errorMsg )
        {
            return ExecuteStoredProcedure( null, procedureName, ref paramData, out ds, out errorMsg );
        }

        /// <summary>
        /// One table per result set.
        /// </summary>
        public static bool ExecuteStoredProcedure( string connType, string procedureName, ref ParamData[] paramData, out DataSet ds, out string errorMsg )
        {
            ParamData[] values = paramData;
            DataSet result = null;
            bool ok = Run( connType, out errorMsg, connection => result = Fill( ProcedureCommand( connection, procedureName, values ) ) );
            ds = result;
            return ok;
        }

        #endregion

        #region Paging

        public static bool ExecPageQueryMesWork( string tbname, string fieldkey, string where, string fieldshow, string fieldorder, string fieldgroup,
            int pagecurrent, int pagesize, out int pagecount, out int itemcount, out DataTable dt )
        {
            return ExecPageQueryMesWork( null, tbname, fieldkey, where, fieldshow, fieldorder, fieldgroup, pagecurrent, pagesize,
                out pagecount, out itemcount, out dt );
        }

        /// <summary>
        /// Selects fieldkey (empty: all) from tbname, filtered by where and grouped by fieldgroup
        /// when they are given; dt is page pagecurrent (counting from 1) of that selection in
        /// fieldorder, showing the columns fieldshow (empty: all). itemcount counts all matching
        /// rows and pagecount the pages they fill.
        /// </summary>
        public static bool ExecPageQueryMesWork( string connType, string tbname, string fieldkey, string where, string fieldshow, string fieldorder, string fieldgroup,
            int pagecurrent, int pagesize, out int pagecount, out int itemcount, out DataTable dt )
        {
            // The inner selection holds filter and grouping; fieldkey defines the columns that
            // fieldshow and fieldorder may refer to, since both apply to page_source and not to
            // tbname.
            string selection = "SELECT " + ( string.IsNullOrWhiteSpace( fieldkey ) ? "*" : fieldkey ) + " FROM " + tbname
                + ( string.IsNullOrWhiteSpace( where ) ? "" : " WHERE " + where )
                + ( string.IsNullOrWhiteSpace( fieldgroup ) ? "" : " GROUP BY " + fieldgroup );
            // LIMIT takes skip and size as parameters, but every other piece is concatenated text.
            string page = "SELECT " + ( string.IsNullOrWhiteSpace( fieldshow ) ? "*" : fieldshow ) + " FROM (" + selection + ") AS page_source"
                + ( string.IsNullOrWhiteSpace( fieldorder ) ? "" : " ORDER BY " + fieldorder )
                + " LIMIT @pageskip, @pagesize";
            int count = 0, pages = 0;
            DataTable rows = null;
            bool ok = Run( connType, out _, connection =>
            {
                // Counts rows of the same selection, so with GROUP BY it counts groups. Example:
                // five rows with 数量 1 to 5 and where "数量 > 1" give count 4.
                count = Convert.ToInt32( Command( connection, "SELECT COUNT(*) FROM (" + selection + ") AS page_source", null ).ExecuteScalar() );
                // Rounds up: count 4 and pagesize 2 give (4 + 1) / 2 = 2 pages, count 5 gives 3. A
                // pagesize of 0 throws DivideByZeroException, which Run turns into false.
                pages = ( count + pagesize - 1 ) / pagesize;
                MySqlCommand command = Command( connection, page, null );
                // Pages count from 1: pagecurrent 2 with pagesize 2 skips 2 rows, so LIMIT 2, 2
                // returns the third and fourth rows in fieldorder.
                command.Parameters.AddWithValue( "@pageskip", ( pagecurrent - 1 ) * pagesize );
                command.Parameters.AddWithValue( "@pagesize", pagesize );
                // A single SELECT always yields one result set, so Tables[0] exists even when the
                // page is empty.
                rows = Fill( command ).Tables[0];
            } );
            // On failure these keep whatever was reached: itemcount may be set while dt is null.
            itemcount = count;
            pagecount = pages;
            dt = rows;
            return ok;
        }

        #endregion

        #region Insert, update, delete

        public static bool Insert( string tableName, ParamData[] paramData, out string errorMsg )
        {
            return Insert( null, tableName, paramData, out errorMsg );
        }

        public static bool Insert( string connType, string tableName, ParamData[] paramData, out string errorMsg )
        {
            return Insert( connType, tableName, paramData, out long _, out errorMsg );
        }

        public static bool Insert( string tableName, ParamData[] paramData, out long id, out string errorMsg )
        {
            return Insert( null, tableName, paramData, out id, out errorMsg );
        }

        /// <summary>
        /// id is the new row's auto-increment value.
        /// </summary>
        public static bool Insert( string connType, string tableName, ParamData[] paramData, out long id, out string errorMsg )
        {
            long newId = 0;
            bool ok = Run( connType, out errorMsg, connection =>
            {
                // Column names come from paramData as given; only the values become parameters.
                MySqlCommand command = InsertCommand( connection, tableName, paramData );
                command.ExecuteNonQuery();
                // Read from the same command right after it runs, so it belongs to this insert
                // alone.
                newId = command.LastInsertedId;
            } );
            id = newId;
            return ok;
        }

        public static bool Insert( DataTable dt, out string errorMsg )
        {
            return Insert( null, dt, out errorMsg );
        }

        /// <summary>
        /// Inserts every row of dt into the table named by dt.TableName.
        /// </summary>
        public static bool Insert( string connType, DataTable dt, out string errorMsg )
        {
            // The table is chosen by dt.TableName; the overload taking tableName ignores that
            // name.
            return Insert( connType, dt.TableName, dt, out errorMsg );
        }

        /// <summary>
        /// Inserts every row of dt into tableName, column by column, all or none.
        /// </summary>
        public static bool Insert( string connType, string tableName, DataTable dt, out string errorMsg )
        {
            return Run( connType, out errorMsg, connection =>
            {
                // If any insert throws, the using disposes the transaction without Commit, so the
                // earlier rows of dt are rolled back and Run returns false.
                using ( MySqlTransaction transaction = connection.BeginTransaction() )
                {
                    foreach ( DataRow row in dt.Rows )
                    {
                        // ParamData is a struct, so the elements below are filled in place in the
                        // array without being created first.
                        ParamData[] values = new ParamData[dt.Columns.Count];
                        for ( int i = 0; i < values.Length; i++ )
                        {
                            values[i].name = dt.Columns[i].ColumnName;
                            // Values are taken by column position, matching the name at the same
                            // position.
                            values[i].value = row[i];
                        }
                        MySqlCommand command = InsertCommand( connection, tableName, values );
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                    // Commit is reached only after every row is inserted.
                    transaction.Commit();
                }
            } );
        }

        public static bool UpData( string tableName, ParamData[] paramSet, ParamData[] paramWhere, out string errorMsg )
        {
            return UpData( null, tableName, paramSet, paramWhere, out errorMsg );
        }

        /// <summary>
        /// Sets the columns of paramSet on the rows whose columns equal every value of paramWhere.
        /// </summary>
        public static bool UpData( string connType, string tableName, ParamData[] paramSet, ParamData[] paramWhere, out string errorMsg )
        {
            return Run( connType, out errorMsg, connection =>
            {
                // The text is set after Pairs runs, because Pairs adds the parameters to this
                // command and returns the text that names them.
                MySqlCommand command = Command( connection, "", null );
                // The "set" and "where" prefixes keep the names apart, e.g. @set0 and @where0 for
                // the same position. An empty or null paramWhere adds no WHERE, so every row is
                // updated.
                command.CommandText = "UPDATE " + tableName + " SET " + Pairs( command, paramSet, "set", ", " ) + Where( command, paramWhere );
                command.ExecuteNonQuery();
            } );
        }

        public static bool Delete( string tableName, ParamData[] paramWhere, out string errorMsg )
        {
            return Delete( null, tableName, paramWhere, out errorMsg );
        }

        /// <summary>
        /// Deletes the rows whose columns equal every value of paramWhere.
        /// </summary>
        public static bool Delete( string connType, string tableName, ParamData[] paramWhere, out string errorMsg )
        {
            return Run( connType, out errorMsg, connection =>
            {
                MySqlCommand command = Command( connection, "", null );
                // As with UpData, an empty or null paramWhere deletes every row of the table.
                command.CommandText = "DELETE FROM " + tableName + Where( command, paramWhere );
                command.ExecuteNonQuery();
            } );
        }

        #endregion

        /// <summary>
        /// Each member of the request's "Param" object becomes one ParamData; no Param, no
        /// parameters.
        /// </summary>
        public static void GetParamData( JsonData json, out ParamData[] paramData )
        {
            List<ParamData> values = new List<ParamData>();
            // A null json gives an empty array rather than an error.
            if ( json != null )
            {
                // Members yields the object's members in document order, with JSON null as DBNull,
                // numbers as long or decimal and nested values as raw JSON text.
                foreach ( KeyValuePair<string, object> member in json.Members() )
                {
                    values.Add( new ParamData { name = member.Key, value = member.Value } );
                }
            }
            paramData = values.ToArray();
        }

        private static void LoadSettings()
        {
            // Loads at most once after success; each failed attempt is retried on the next call.
            if ( !InitSystemIsOk && !InitSystem( out string errorMsg ) )
            {
                throw new InvalidOperationException( errorMsg );
            }
        }

        private static string DefaultConnection()
        {
            LoadSettings();
            return defaultConnection;
        }

        /// <summary>
        /// Opens the connection of connType (null: the default one) and runs work on it.
        /// </summary>
        private static bool Run( string connType, out string errorMsg, Action<MySqlConnection> work )
        {
            errorMsg = "";
            try
            {
                // Resolving the connection inside the try lets an unknown connType or a broken
                // settings file come back as false, not as an exception.
                string connectionString = connType != null ? GetConnectionStringByConnType( connType ) : DefaultConnection();
                // The using closes the connection even when work throws.
                using ( MySqlConnection connection = new MySqlConnection( connectionString ) )
                {
                    connection.Open();
                    work( connection );
                }
                return true;
            }
            catch ( Exception ex )
            {
                // Only the message is kept; the exception type and stack are lost.
                errorMsg = ex.Message;
                return false;
            }
        }

        private static MySqlCommand Command( MySqlConnection connection, string sql, ParamData[] paramData )
        {
            MySqlCommand command = new MySqlCommand( sql, connection );
            // A null array means no parameters.
            foreach ( ParamData param in paramData ?? new ParamData[0] )
            {
                // The name gets an @ unless it has one, so "qty" and "@qty" both bind @qty. A null
                // value is sent as SQL NULL.
                command.Parameters.AddWithValue( param.name.StartsWith( "@" ) ? param.name : "@" + param.name, param.value ?? DBNull.Value );
            }
            return command;
        }

        private static DataSet Fill( MySqlCommand command )
        {
            DataSet ds = new DataSet();
            using ( MySqlDataAdapter adapter = new MySqlDataAdapter( command ) )
            {
                // Each result set becomes one DataTable in order; the connection is already open,
                // so Fill leaves it open for the rest of work.
                adapter.Fill( ds );
            }
            return ds;
        }

        /// <summary>
        /// CALL with every parameter the procedure declares, in its order. A parameter the caller
        /// does not pass goes as NULL; one the procedure does not declare is an error.
        /// </summary>
        private static MySqlCommand ProcedureCommand( MySqlConnection connection, string procedureName, ParamData[] paramData )
        {
            // Reads the procedure's declared parameter names in declaration order from the current
            // database; a procedure that does not exist yields an empty list and fails later at
            // CALL.
            MySqlCommand lookup = Command( connection, "SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE()"
                + " AND SPECIFIC_NAME = @procedure AND ROUTINE_TYPE = 'PROCEDURE' AND PARAMETER_NAME IS NOT NULL ORDER BY ORDINAL_POSITION", null );
            lookup.Parameters.AddWithValue( "@procedure", procedureName );
            List<string> declared = new List<string>();
            // The reader is closed before the CALL runs, as one connection carries only one open
            // reader at a time.
            using ( MySqlDataReader reader = lookup.ExecuteReader() )
            {
                while ( reader.Read() )
                {
                    declared.Add( reader.GetString( 0 ) );
                }
            }

            // Matching ignores case and a leading @; if the same name is given twice, the last
            // value wins.
            Dictionary<string, object> given = new Dictionary<string, object>( StringComparer.OrdinalIgnoreCase );
            foreach ( ParamData param in paramData ?? new ParamData[0] )
            {
                given[param.name.TrimStart( '@' )] = param.value;
            }
            // Rejects undeclared names before anything runs, e.g. passing 没有 to a procedure
            // declaring 名称 and 数量 throws ArgumentException.
            foreach ( string name in given.Keys )
            {
                if ( !declared.Exists( d => string.Equals( d, name, StringComparison.OrdinalIgnoreCase ) ) )
                {
                    throw new ArgumentException( "procedure " + procedureName + " has no parameter " + name );
                }
            }

            MySqlCommand command = Command( connection, "", null );
            List<string> arguments = new List<string>();
            for ( int i = 0; i < declared.Count; i++ )
            {
                arguments.Add( "@arg" + i );
                // Arguments are bound by position as @arg0, @arg1 and so on, so procedure names
                // need not be valid placeholders. Example: declared (名称, 数量) with only 名称 = 乙
                // gives CALL p(@arg0, @arg1) with @arg0 = 乙 and @arg1 = NULL.
                command.Parameters.AddWithValue( "@arg" + i, given.TryGetValue( declared[i], out object value ) && value != null ? value : DBNull.Value );
            }
            command.CommandText = "CALL " + procedureName + "(" + string.Join( ", ", arguments ) + ")";
            return command;
        }

        private static MySqlCommand InsertCommand( MySqlConnection connection, string tableName, ParamData[] paramData )
        {
            MySqlCommand command = Command( connection, "", null );
            List<string> columns = new List<string>();
            List<string> values = new List<string>();
            // A null paramData throws here; inside Run that becomes false.
            for ( int i = 0; i < paramData.Length; i++ )
            {
                columns.Add( paramData[i].name );
                values.Add( "@value" + i );
                command.Parameters.AddWithValue( "@value" + i, paramData[i].value ?? DBNull.Value );
            }
            // Example: 名称 = 甲 and 数量 = 1 give INSERT INTO t (名称, 数量) VALUES (@value0, @value1).
            command.CommandText = "INSERT INTO " + tableName + " (" + string.Join( ", ", columns ) + ") VALUES (" + string.Join( ", ", values ) + ")";
            return command;
        }

        /// <summary>
        /// "name = @prefixN" for each value, joined by separator, with the values added to command.
        /// </summary>
        private static string Pairs( MySqlCommand command, ParamData[] paramData, string prefix, string separator )
        {
            List<string> pairs = new List<string>();
            // A null array is treated as empty, giving an empty string.
            for ( int i = 0; i < ( paramData ?? new ParamData[0] ).Length; i++ )
            {
                // Column names are used as given; only values travel as parameters.
                pairs.Add( paramData[i].name + " = @" + prefix + i );
                command.Parameters.AddWithValue( "@" + prefix + i, paramData[i].value ?? DBNull.Value );
            }
            return string.Join( separator, pairs );
        }

        private static string Where( MySqlCommand command, ParamData[] paramWhere )
        {
            string condition = Pairs( command, paramWhere, "where", " AND " );
            // Example: 名称 = 乙 gives " WHERE 名称 = @where0"; two values join with " AND ".
            return condition.Length == 0 ? "" : " WHERE " + condition;
        }
    }
}
