/*
 * Wraps the DataLink data layer in static methods that run SQL text, stored procedures, paged
 * queries, inserts, updates and deletes, each returning a success flag with results in out
 * parameters. Most methods first call InitSystem, which starts DataLink on first use and retries
 * on later calls until DataLink reports success; the Insert, InsertConnType, UpDate and Delete
 * wrappers call DataLink directly. Most operations come in two forms: one takes a connType that is
 * passed through to DataLink, and one calls DataLink overloads without it. The GetDataSet methods
 * run a query or a JSON-described procedure, then pass the result through GetDataSetData, which
 * reads a metadata row to choose the returned tables and labels.
 */
using DataLinkMesWork;

using System;
using System.Data;

namespace SqlServerCmd
{
    /// <summary>
    /// Holds no state of its own: every member is static, and the only shared condition is
    /// DataLink's InitSystemIsOk flag, which is checked through InitSystem.
    /// </summary>
    public class SqlCmd
    {
        /// <summary>
        /// Returns false when the query fails. In that case ds stays null and the defaults stay
        /// "Table" and "00".
        /// </summary>
        public static bool GetDataSetBySqlCmd(string connType, string sqlCmd, out string tabletype, out string tablecode, out string tableName, out DataSet ds)
        {
            bool flag=false;
            tableName = "Table";
            tabletype = "00";
            tablecode = "00";
            ds = null;
            // The out values are assigned above this early return because C# requires every out
            // parameter to be set on each exit path, so a failed initialisation still hands back
            // the defaults.
            if (InitSystem()==false) return false;
            try
            {
                DataSet dsTemp;
                // This goes through the connType ExecuteSql overload that yields a DataSet, which
                // in turn calls DataLink.ExecuteDataset rather than DataLink.ExecuteSql.
                flag=ExecuteSql(connType, sqlCmd, out dsTemp);
                if(flag)
                {
                    // The defaults are replaced only on success. GetDataSetData reassigns all four
                    // outputs, so when the result has no tablename column, tableName becomes
                    // "TableName" with a timestamp appended, not "Table".
                    GetDataSetData(dsTemp, out ds, out tabletype, out tablecode, out tableName);

                }
                
                // The flag is the query's own result; the work done by GetDataSetData never
                // changes it.
                return flag;
            }
            catch
            {
                // Only an exception escaping ExecuteSql can land here, because GetDataSetData
                // catches its own errors.
                return false;
            }

        }

        /// <summary>
        /// 存储过程参数执行
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string connType, string procedureName,ref ParamData[] paramData)
        {
            if (InitSystem() == false) return false;
            string errorMsg;
            // DataLink's error text is dropped, so callers see only the flag. paramData is passed
            // by ref, so any array DataLink assigns to it reaches the caller's variable.
            return DataLink.ExecuteStoredProcedure(connType, procedureName, ref paramData, out errorMsg);
        }
        /// <summary>
        /// 存储过程参数执行，返回id
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string connType, string procedureName, ref ParamData[] paramData,out long index)
        {
            // index is set to 0 first, so it reads 0 when initialisation fails and DataLink is
            // never called.
            index = 0;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(connType, procedureName, ref paramData,out index, out errorMsg);
        }
        /// <summary>
        /// 存储过程执行，返回存储过程执行后的表DataTable
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string connType, string procedureName,out DataTable dt)
        {
            // There are no parameters, but the DataLink overload takes the array by ref and a ref
            // argument needs a variable, so a local null array stands in.
            ParamData[] paramData=null;
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(connType, procedureName, ref paramData, out dt, out errorMsg);
        }
        /// <summary>
        /// 存储过程执行带参数，返回存储过程执行后的表DataTable
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string connType, string procedureName, ref ParamData[] paramData,out DataTable dt)
        {
            dt = null; 
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(connType, procedureName, ref paramData,out dt, out errorMsg);
        }
        /// <summary>
        /// 存储过程执行带参数，返回存储过程执行后的表DataSet
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string connType, string procedureName, ref ParamData[] paramData,out DataSet ds)
        {
            // When initialisation fails, ds stays null.
            ds = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            // Unlike the DataTable overloads, this one keeps every result set the procedure
            // returns; GetDataSetByJson relies on that so GetDataSetData can pick among them.
            return DataLink.ExecuteStoredProcedure(connType, procedureName, ref paramData,out ds, out errorMsg);
        }

        /// <summary>
        /// 执行 Sql 语句，返回 DataTable 表格，如读取可以用 dt.Rows.Count 表示返回记录条数
        /// </summary>
        /// <param name="connType"></param>
        /// <param name="sql"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ExecuteDataset(string connType, string sql,out DataTable dt)
        {
            // dt is cleared first, so a failed start returns false with dt null.
            dt = null;
            if (InitSystem() == false) return false;
            DataSet ds;
            // The flag from DataLink is returned unchanged. dt is filled separately, only when ds
            // is non-null and has at least one table.
            bool ok = DataLink.ExecuteDataset(connType, sql, out ds);
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    // Only the first table is handed out and any later tables are ignored. dt
                    // still belongs to ds.Tables, so adding it to another DataSet requires
                    // dt.Copy().
                    dt = ds.Tables[0];
                }
            }
            return ok;
        }
        /// <summary>
        ///  执行Sql语句，返回执行后影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool ExecuteNonQuery(string connType, string sql)
        {
            if (InitSystem() == false) return false;
            // This connType overload of DataLink.ExecuteNonQuery takes no error-message parameter,
            // unlike the one used by the overload without connType.
            return DataLink.ExecuteNonQuery(connType, sql);
        }
        /// <summary>
        /// 执行Sql语句，返回执行后影响的行数
        /// </summary>
        /// <param name="connType"></param>
        /// <param name="sql"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static bool ExecuteOutNum(string connType,string sql,out int count)
        {
            count = 0;
            if (InitSystem() == false) return false;
            // count is set to 0 above, so it reads 0 when initialisation fails; otherwise DataLink
            // fills it.
            return DataLink.ExecuteOutNum(connType, sql,out count);
        }

        public static bool ExecuteSql(string connType, string sql)
        {
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(connType, sql, out errorMsg);
        }
        public static bool ExecuteSql(string connType, string sql, ref ParamData[] paramData)
        {
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(connType, sql, ref paramData, out errorMsg);
        }

        public static bool ExecuteSql(string connType, string sql, out DataTable dt)
        {
            // dt is cleared before the InitSystem check, so it is null whenever false comes from a
            // failed start.
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(connType, sql, out dt, out errorMsg);
        }
        /// <summary>
        /// 执行Sql语句，返回查询的表DataSet
        /// </summary>
        /// <param name="connType"></param>
        /// <param name="sql"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool ExecuteSql(string connType, string sql,out DataSet ds)
        {
            ds = null;
            if (InitSystem() == false) return false;
            // Unlike the other ExecuteSql overloads, this one calls DataLink.ExecuteDataset. Both
            // GetDataSetBySqlCmd methods reach DataLink through this path or its twin without
            // connType.
            return DataLink.ExecuteDataset(connType,sql, out ds);
        }
        public static bool ExecuteSql(string connType, string sql, ref ParamData[] paramData, out DataTable dt)
        {
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(connType, sql, ref paramData, out dt, out errorMsg);
        }
        /// <summary>
        /// 分页查询表数据
        /// </summary>
        /// <param name="tbname">查询的表名</param>
        /// <param name="fieldkey">查询字段，为空时返回表全部字段</param>
        /// <param name="where">查询条件，为空时返回表全部记录</param>
        /// <param name="fieldorder">按字段排序</param>
        /// <param name="fieldgroup">按字段分组，如果有分组，则查询字段必须包含在分组字段和聚合函数中</param>
        /// <param name="pagecurrent">当前页码</param>
        /// <param name="pagesize">每页大小</param>
        /// <param name="pagecount">总共多少页</param>
        /// <param name="itemcount">表记录总条数</param>
        /// <param name="dt">返回查询结果表</param>
        /// <returns></returns>
        public static bool ExecPageQueryMesWork(string connType, string tbname, string fieldkey, string where, string fieldshow, string fieldorder, string fieldgroup,
            int pagecurrent, int pagesize, out int pagecount, out int itemcount, out DataTable dt)
        {
            // All three out values are zeroed so they hold 0, 0 and null when initialisation
            // fails. Otherwise DataLink fills pagecount, itemcount and dt from the same call.
            dt = null;
            pagecount = 0;
            itemcount = 0;
            if (InitSystem() == false) return false;
            // The paging arguments pass through unchanged, including fieldshow, which the summary
            // above does not list.
            return DataLink.ExecPageQueryMesWork(connType,tbname, fieldkey, where, fieldshow, fieldorder, fieldgroup, pagecurrent,
                pagesize, out pagecount, out itemcount, out dt);
        }
        /// <summary>
        /// 自动递增
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static bool Insert(string connType,string tableName, ParamData[] paramData)
        {
            string errorMsg;
            // No InitSystem check precedes this call, as in the other Insert, UpDate and Delete
            // wrappers. DataLink's error text is discarded.
            return DataLink.Insert(connType,tableName, paramData, out errorMsg);
        }

      

        /// <summary>
        /// 执行DataLink的 Insert，将DataTable形式的数据插入到指定的表中
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool InsertConnType(string connType,DataTable dt)
        {
            string errorMsg;
            // An Insert(string, DataTable) overload here would clash with Insert(tableName, dt),
            // whose parameter types are the same, so this form has its own name.
            return DataLink.Insert(connType,dt, out errorMsg);
        }
        /// <summary>
        ///自动递增
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="paramData"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool Insert(string connType,string tableName, ParamData[] paramData, out long id)
        {
            string errorMsg;
            // DataLink fills id directly. Because no check precedes the call, nothing in this
            // wrapper assigns id before DataLink does.
            return DataLink.Insert(connType,tableName, paramData, out id, out errorMsg);
        }
        /// <summary>
        /// 自动递增
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool Insert(string connType,string tableName, DataTable dt)
        {
            string errorMsg;
            return DataLink.Insert(connType,tableName, dt, out errorMsg);
        }
        public static bool UpDate(string connType,string tableName, ParamData[] paramSet, ParamData[] paramWhere)
        {
            string errorMsg;
            // This forwards to DataLink.UpData. paramSet and paramWhere are passed as two separate
            // arrays in that order.
            return DataLink.UpData(connType,tableName, paramSet, paramWhere, out errorMsg);
        }
        public static bool Delete(string connType,string tableName, ParamData[] paramWhere)
        {
            string errorMsg;
            return DataLink.Delete(connType,tableName, paramWhere, out errorMsg);
        }

        /// <summary>
        /// 通过sql获得DataSet
        /// </summary>
        /// <param name="sqlCmd"></param>
        /// <param name="tabletype"></param>
        /// <param name="tablecode"></param>
        /// <param name="tableName"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool GetDataSetBySqlCmd(string sqlCmd, out string tabletype, out string tablecode, out string tableName, out DataSet ds)
        {
            bool flag=false;
            tableName = "Table";
            tabletype = "00";
            tablecode = "00";
            ds = null;
            if (InitSystem() == false) return false;
            try
            {
                DataSet dsTemp;
                // The flow matches the connType overload, but the query runs through
                // ExecuteSql(sqlCmd, out DataSet), which uses DataLink.ExecuteDataset without a
                // connType.
                flag=ExecuteSql(sqlCmd, out dsTemp);
                if(flag)
                {
                    GetDataSetData(dsTemp, out ds, out tabletype, out tablecode, out tableName);

                }
                
                return flag;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Treats the first table of a result as a metadata row: the tablename, tabletype and
        /// tablecode columns of row 0 set the outputs, and tabletype decides which tables the
        /// caller receives. ds starts as a new empty DataSet, so it is never null on return, even
        /// when dsTemp is null or an exception is swallowed.
        /// </summary>
        private static void GetDataSetData(DataSet dsTemp, out DataSet ds, out string tabletype, out string tablecode, out string tableName)
        {
            ds = new DataSet();
            tabletype = "00";
            tablecode = "00";
            tableName = "TableName";
            try
            {
                // If dsTemp has no tables, or its first table has a tablename column but no rows,
                // the indexing below throws. The catch then leaves ds empty, and whatever outputs
                // were already set stay.
                if (dsTemp != null)
                {
                    // Without a tablename column, the whole result is returned and the name gets a
                    // timestamp suffix: "TableName" plus 14 digits of yyyyMMddHHmmss, 23
                    // characters in all.
                    if (dsTemp.Tables[0].Columns.Contains("tablename"))
                    { tableName = dsTemp.Tables[0].Rows[0]["tablename"].ToString(); }
                    else
                    {
                        tableName =tableName+ DateTime.Now.ToString("yyyyMMddHHmmss");
                        tabletype = "00";
                        tablecode = "00";
                        ds = dsTemp;
                        return;
                    }

                    // tabletype and tablecode keep "00" when their columns are absent. The values
                    // are compared as text, so "1" does not match the "01" case.
                    if (dsTemp.Tables[0].Columns.Contains("tabletype"))
                    { tabletype = dsTemp.Tables[0].Rows[0]["tabletype"].ToString(); }
                    if (dsTemp.Tables[0].Columns.Contains("tablecode"))
                    { tablecode = dsTemp.Tables[0].Rows[0]["tablecode"].ToString(); }

                    // For the listed codes, the whole result goes to the caller, metadata table
                    // included. Any other code, including the default "00", drops table 0 and
                    // returns copies of tables 1 onward. For example, a three-table result of type
                    // "00" yields two tables, and a one-table result yields an empty ds.
                    switch (tabletype)
                    {
                        case "01":
                        case "10":
                        case "20":
                        case "30":
                        case "21":
                        case "18":
                        case "19":
                        case "22":
                        case "23":
                        case "24":
                        case "25":
                        case "26":
                        case "27":
                        case "28":
                        case "29":
                        case "1001":
                        case "2005":
                            ds = dsTemp;
                            break;
                        default:
                            if (dsTemp.Tables.Count > 1)
                            {
                                for (int i = 1; i < dsTemp.Tables.Count; i++)
                                {
                                    // Copy is needed because a DataTable can belong to only one
                                    // DataSet, and adding dsTemp's own table to ds would throw.
                                    ds.Tables.Add(dsTemp.Tables[i].Copy());
                                }
                            }
                            break;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        ///通过Json执行存储过程，获取DataSet
        /// </summary>
        /// <param name="json"></param>
        /// <param name="tabletype"></param>
        /// <param name="tablecode"></param>
        /// <param name="ds"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static bool GetDataSetByJson(string connType, JsonData json, out string tabletype, out string tablecode, out DataSet ds, out string tableName)
        {
            bool flag = false;
            tableName = "Table";
            tablecode = "00";
            tabletype = "00";
            ds = null;
            if (InitSystem() == false) return false;
            try
            {
                DataSet dsTemp;
                string procedureName;
                ParamData[] paramData;
                // The procedure name comes from the JSON's Name or name key, and its parameters
                // from Param or param, converted by DataLink.GetParamData. A missing name key
                // leaves procedureName null.
                GetParamData(json, out procedureName, out paramData);

                string str=DataLink.GetConnectionStringByConnType(connType);

                // The DataSet overload is used so every result set is kept for GetDataSetData to
                // sort out.
                flag = ExecuteStoredProcedure(connType, procedureName, ref paramData, out dsTemp);
                if (flag)
                {
                    GetDataSetData(dsTemp, out ds, out tabletype, out tablecode, out tableName);
                }
                return flag;
            }
            catch
            {
                return false;
            }

        }
        public static bool GetDataSetByJson(JsonData json, out string tabletype, out string tablecode, out DataSet ds, out string tableName)
        {
            bool flag = false;
            tableName = "Table";
            tablecode = "00";
            tabletype = "00";
            ds = null;
            if (InitSystem() == false) return false;
            try
            {
                DataSet dsTemp;
                string procedureName;
                ParamData[] paramData;
                GetParamData(json, out procedureName, out paramData);
                // This calls the stored-procedure overload without connType, otherwise following
                // the same steps as the connType version.
                flag = ExecuteStoredProcedure(procedureName, ref paramData, out dsTemp);
                if (flag)
                {
                    GetDataSetData(dsTemp, out ds, out tabletype, out tablecode, out tableName);

                }

                return flag;
            }
            catch
            {
                return false;
            }

        }
        public static void GetParamData(JsonData json, out string procedureName, out ParamData[] paramData)
        {
            procedureName = GetJsonDataName(json);
            JsonData paramJson = GetJsonDataParam(json);
            // paramJson is null when neither parameter key exists, and it is passed on to DataLink
            // as it is.
            DataLink.GetParamData(paramJson, out paramData);
        }
        /// <summary>
        /// The capitalised key is checked first, so when both "Type" and "type" exist, the
        /// capitalised one wins. The result is null when neither is present.
        /// </summary>
        static string GetJsonDataType(JsonData json)
        {
            string strJsonDataType = null;
            if (json.ContainsKey("Type"))
            {
                strJsonDataType = json["Type"].ToString();
            }
            else if (json.ContainsKey("type"))
            {
                strJsonDataType = json["type"].ToString();
            }
            return strJsonDataType;
        }
        /// <summary>
        /// This uses the same lookup order as GetJsonDataType, so "Name" is preferred over "name".
        /// </summary>
        static string GetJsonDataName(JsonData json)
        {
            string strJsonDataName = null;
            if (json.ContainsKey("Name"))
            {
                strJsonDataName = json["Name"].ToString();
            }
            else if (json.ContainsKey("name"))
            {
                strJsonDataName = json["name"].ToString();
            }
            return strJsonDataName;
        }
        /// <summary>
        /// Returns the node itself rather than its text, so a nested parameter object reaches
        /// DataLink.GetParamData intact.
        /// </summary>
        static JsonData GetJsonDataParam(JsonData json)
        {
            JsonData paramJson = null;
            if (json.ContainsKey("Param"))
            {
                paramJson = json["Param"];
            }
            else if (json.ContainsKey("param"))
            {
                paramJson = json["param"];
            }
            return paramJson;
        }
        /// <summary>
        /// While InitSystemIsOk is false, each call retries DataLink.InitSystem; once the flag is
        /// true, calls return it without starting again. The error message is discarded, so a
        /// failed start shows up only as false from the calling wrapper.
        /// </summary>
        private static bool InitSystem()
        {
            string errorMsg;
            if (DataLink.InitSystemIsOk == false)
            {
                DataLink.InitSystem(out errorMsg);
            }
            return DataLink.InitSystemIsOk;
        }

        /// <summary>
        /// 存储过程参数执行
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string procedureName, ref ParamData[] paramData)
        {
            // The overloads from here on mirror those above but call DataLink members that take no
            // connType.
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(procedureName, ref paramData, out errorMsg);
        }
        /// <summary>
        /// 存储过程参数执行，返回id
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string procedureName, ref ParamData[] paramData, out long index)
        {
            index = 0;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(procedureName, ref paramData, out index, out errorMsg);
        }
        /// <summary>
        /// 存储过程执行，返回存储过程执行后的表DataTable
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string procedureName, out DataTable dt)
        {
            ParamData[] paramData = null;
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(procedureName, ref paramData, out dt, out errorMsg);
        }
        /// <summary>
        /// 存储过程执行带参数，返回存储过程执行后的表DataTable
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string procedureName, ref ParamData[] paramData, out DataTable dt)
        {
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(procedureName, ref paramData, out dt, out errorMsg);
        }
        /// <summary>
        /// 存储过程执行带参数，返回存储过程执行后的表DataSet
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="paramData"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedure(string procedureName, ref ParamData[] paramData, out DataSet ds)
        {
            ds = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteStoredProcedure(procedureName, ref paramData, out ds, out errorMsg);
        }
        /// <summary>
        /// 执行 Sql 语句，返回 DataTable 表格，如读取可以用 dt.Rows.Count 表示返回记录条数
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ExecuteDataset(string sql, out DataTable dt)
        {
            // As in the connType version, dt is filled only when ds has a table, independent of
            // the returned flag.
            dt = null;
            if (InitSystem() == false) return false;
            DataSet ds;
            bool ok = DataLink.ExecuteDataset(sql, out ds);
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            return ok;

        }
        /// <summary>
        ///  执行Sql语句，返回执行后影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool ExecuteNonQuery(string sql)
        {
            if (InitSystem() == false) return false;
            string errorMsg;
            // This overload receives an error message from DataLink and drops it.
            return DataLink.ExecuteNonQuery(sql, out errorMsg);
        }
        /// <summary>
        /// 执行Sql语句，返回执行后影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static bool ExecuteOutNum(string sql, out int count)
        {
            // count is 0 on a failed start; otherwise it is whatever DataLink.ExecuteOutNum
            // writes.
            count = 0;
            if (InitSystem() == false) return false;
            return DataLink.ExecuteOutNum(sql, out count);
        }

        public static bool ExecuteSql(string sql)
        {
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(sql, out errorMsg);
        }
        public static bool ExecuteSql(string sql, ref ParamData[] paramData)
        {
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(sql, ref paramData, out errorMsg);
        }

        public static bool ExecuteSql(string sql, out DataTable dt)
        {
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(sql, out dt, out errorMsg);
        }
        /// <summary>
        /// 执行Sql语句，返回查询的表DataSet
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool ExecuteSql(string sql, out DataSet ds)
        {
            ds = null;
            if (InitSystem() == false) return false;
            // Like its connType twin, this routes to DataLink.ExecuteDataset, and it is the path
            // used by GetDataSetBySqlCmd without connType.
            return DataLink.ExecuteDataset(sql, out ds);
        }
        public static bool ExecuteSql(string sql, ref ParamData[] paramData, out DataTable dt)
        {
            dt = null;
            if (InitSystem() == false) return false;
            string errorMsg;
            return DataLink.ExecuteSql(sql, ref paramData, out dt, out errorMsg);
        }
        /// <summary>
        /// 分页查询表数据
        /// </summary>
        /// <param name="tbname">查询的表名</param>
        /// <param name="fieldkey">查询字段，为空时返回表全部字段</param>
        /// <param name="where">查询条件，为空时返回表全部记录</param>
        /// <param name="fieldorder">按字段排序</param>
        /// <param name="fieldgroup">按字段分组，如果有分组，则查询字段必须包含在分组字段和聚合函数中</param>
        /// <param name="pagecurrent">当前页码</param>
        /// <param name="pagesize">每页大小</param>
        /// <param name="pagecount">总共多少页</param>
        /// <param name="itemcount">表记录总条数</param>
        /// <param name="dt">返回查询结果表</param>
        /// <returns></returns>
        public static bool ExecPageQueryMesWork(string tbname, string fieldkey, string where, string fieldshow, string fieldorder, string fieldgroup,
            int pagecurrent, int pagesize, out int pagecount, out int itemcount, out DataTable dt)
        {
            dt = null;
            pagecount = 0;
            itemcount = 0;
            if (InitSystem() == false) return false;
            // The same paging call without connType; the out values were zeroed above for the
            // failure path.
            return DataLink.ExecPageQueryMesWork(tbname, fieldkey, where, fieldshow, fieldorder, fieldgroup, pagecurrent,
                pagesize, out pagecount, out itemcount, out dt);
        }
        /// <summary>
        /// 自动递增
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static bool Insert(string tableName, ParamData[] paramData)
        {
            string errorMsg;
            return DataLink.Insert(tableName, paramData, out errorMsg);
        }

        /// <summary>
        /// 执行DataLink的 Insert，将DataTable形式的数据插入到指定的表中
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool Insert(DataTable dt)
        {
            string errorMsg;
            // The target table is not passed here; DataLink.Insert receives only dt.
            return DataLink.Insert(dt, out errorMsg);
        }
        /// <summary>
        /// 自动递增
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="paramData"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool Insert(string tableName, ParamData[] paramData, out long id)
        {
            string errorMsg;
            return DataLink.Insert(tableName, paramData, out id, out errorMsg);
        }

        /// <summary>
        /// 自动递增
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool Insert(string tableName, DataTable dt)
        {
            string errorMsg;
            // Passes null as connType to the connType-taking DataLink.Insert, whereas the other
            // wrappers without connType call DataLink overloads that have no connType.
            return DataLink.Insert(null, tableName, dt, out errorMsg);
        }
        public static bool UpDate(string tableName, ParamData[] paramSet, ParamData[] paramWhere)
        {
            string errorMsg;
            return DataLink.UpData(tableName, paramSet, paramWhere, out errorMsg);
        }
        public static bool Delete(string tableName, ParamData[] paramWhere)
        {
            string errorMsg;
            return DataLink.Delete(tableName, paramWhere, out errorMsg);
        }
    }
}
