/*
 * Stores files as byte arrays in a database through named stored procedures, and retrieves them by
 * file code or ID. It can write a stored file under the current directory to open it with its
 * associated application, and can turn DataTables and DataSets into JSON-like text. Each storage
 * operation exists with and without a connType; both forms build a ParamData array named after the
 * procedure's parameters and pass it to SqlCmd.ExecuteStoredProcedure. The preview path runs
 * FileSelect by ID, then GetPreviewFilePath, File.Create and OpenExcel, in that order.
 */
using DataLinkMesWork;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;

namespace SqlServerCmd
{
    public class SqlCmdExcel {
        /// <summary>
        /// The procedure's success flag is ignored; the outcome depends only on whether dt holds a
        /// row, so a failed call and a missing code both give false. Only the first row is read,
        /// and on false the outputs stay empty strings and null.
        /// </summary>
        public static bool FileSelectBytes(string connType, string fileCode, out string fileNameDownLoad, out string fileExtension, out byte[] fileByte)
        {
            fileNameDownLoad = "";
            fileExtension = "";
            fileByte = null;
            ParamData[] pa = new ParamData[1];
            // A null or empty code returns false before any database call.
            if (fileCode == null) return false;
            if (fileCode.Length == 0) return false;
            string sqlCmd = "_文件存储_查询_根据文件代码";
            pa[0].name = "文件代码"; pa[0].value = fileCode;
            DataTable dt;
            SqlCmd.ExecuteStoredProcedure(connType, sqlCmd, ref pa, out dt);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    fileNameDownLoad = dt.Rows[0]["下载名称"].ToString();
                    fileExtension = dt.Rows[0]["文件后缀"].ToString();
                    // The content column is cast straight to byte[], so a DBNull value there
                    // throws an InvalidCastException out of this method.
                    fileByte = (byte[])dt.Rows[0]["文件内容"];
                    return true;
                }
                else { return false; }

            }
            else { return false; }
          
        }
        public static bool FileInsert(string connType, string fileCode, string fileName, string extension, string fileNameDownLoad, byte[] fileByte )
        {
            // The array length must equal the number of entries filled below, because any unfilled
            // element would still be sent to the procedure.
            ParamData[] pa = new ParamData[5];
            if (fileCode == null) return false;
            if (fileCode.Length == 0) return false;
            string sqlCmd = "_文件存储_增加";
            pa[0].name = "文件代码";    pa[0].value = fileCode;
            pa[1].name = "文件名称"; pa[1].value = fileName;
            pa[2].name = "文件后缀";    pa[2].value = extension;
            pa[3].name = "下载名称"; pa[3].value = fileNameDownLoad;
            pa[4].name = "文件内容"; pa[4].value = fileByte;
            // Returns the procedure's success flag, unlike FileSelectBytes, which judges by the
            // rows returned.
            return SqlCmd.ExecuteStoredProcedure(connType, sqlCmd, ref pa);

        }
        public static void FileSelect(string connType, out DataTable dt)
        {
            string sqlCmd = "_文件存储_查询";
            ParamData[] pa = null;
            // A null parameter array runs the procedure with no arguments. dt is whatever SqlCmd
            // leaves, which is null when initialisation fails.
            SqlCmd.ExecuteStoredProcedure(connType, sqlCmd, ref pa, out dt);
        }
        public static void FileSelect(string connType, out DataTable dt, int id)
        {
            string sqlCmd = "_文件存储_查询";
            ParamData[] pa = new ParamData[1];
            // This is the same procedure as the full listing, narrowed by an ID parameter.
            pa[0].name = "ID"; pa[0].value = id;
            SqlCmd.ExecuteStoredProcedure(connType, sqlCmd, ref pa, out dt);
        }
        public static void FileDelete(string connType, int id)
        {
            string sqlCmd = "_文件存储_删除";
            ParamData[] pa = new ParamData[1];
            pa[0].name = "ID"; pa[0].value = id;
            // The success flag is discarded, so a failed delete is silent to the caller.
            SqlCmd.ExecuteStoredProcedure(connType, sqlCmd, ref pa);
        }
        public static void FileUpdate(string connType, int id, string fileCode, string fileNameDownLoad)
        {
            string sqlCmd = "_文件存储_修改";
            ParamData[] pa = new ParamData[3];
            pa[0].name = "ID"; pa[0].value = id;
            pa[1].name = "文件代码"; pa[1].value = fileCode;
            pa[2].name = "下载名称"; pa[2].value =fileNameDownLoad;
            // As with FileDelete, the result of the update is not returned.
            SqlCmd.ExecuteStoredProcedure(connType, sqlCmd, ref pa);
        }
        public static void getPreViewExcelFile(string connType, int id)
        {
            byte[] fileByte=null;
            string fileName;
            DataTable dt;
            // FileSelect runs before the try block, so only the steps after it are guarded. The
            // method returns quietly when no row comes back, when the name resolves outside the
            // current directory, or when any guarded step throws.
            SqlCmdExcel.FileSelect(connType, out dt, id);
            try
            {
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        fileByte = (byte[])dt.Rows[0]["文件内容"];
                        fileName = GetPreviewFilePath(dt.Rows[0]["下载名称"].ToString());
                        if (fileName == null) return;
                        // File.Create replaces an existing file of that name. The second argument
                        // is the buffer size, set here to the content length.
                        using (FileStream fs = System.IO.File.Create(fileName, fileByte.Length))
                        {
                            fs.Write(fileByte, 0, fileByte.Length);
                        }
                        // The stream is closed before the file opens, so the viewer reads the
                        // complete content.
                        OpenExcel(fileName);
                    }
                }

            }
            catch
            {
            }
        }



        public static bool FileSelectBytes(string fileCode, out string fileNameDownLoad,out string fileExtension, out byte[] fileByte)
        {
            fileNameDownLoad = "";
            fileExtension = "";
            fileByte = null;
            ParamData[] pa = new ParamData[1];
            if (fileCode == null) return false;
            if (fileCode.Length == 0) return false;
            string sqlCmd = "_文件存储_查询_根据文件代码";
            pa[0].name = "文件代码";pa[0].value = fileCode;
            DataTable dt;
            // Mirrors the connType overload through SqlCmd members without connType, with the same
            // row-based result.
            SqlCmd.ExecuteStoredProcedure(sqlCmd, ref pa, out dt);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    fileNameDownLoad = dt.Rows[0]["下载名称"].ToString();
                    fileExtension = dt.Rows[0]["文件后缀"].ToString();
                    fileByte = (byte[])dt.Rows[0]["文件内容"];
                    return true;
                }
                else { return false; }
                
            }
            else { return false; }
        }
        public static bool FileInsert(string fileCode, string fileName, string extension, string fileNameDownLoad, byte[] fileByte)
        {
            ParamData[] pa = new ParamData[5];
            if (fileCode == null) return false;
            if (fileCode.Length == 0) return false;
            string sqlCmd = "_文件存储_增加";
            pa[0].name = "文件代码";pa[0].value = fileCode;
            pa[1].name = "文件名称"; pa[1].value = fileName;
            pa[2].name = "文件后缀";pa[2].value = extension;
            pa[3].name = "下载名称"; pa[3].value = fileNameDownLoad;
            pa[4].name = "文件内容"; pa[4].value = fileByte;
            return SqlCmd.ExecuteStoredProcedure(sqlCmd, ref pa);

        }
        public static void FileSelect(out DataTable dt)
        {
            string sqlCmd = "_文件存储_查询";
            ParamData[] pa = null;
            SqlCmd.ExecuteStoredProcedure(sqlCmd, ref pa, out dt);
        }
        public static void FileSelect(out DataTable dt,int id)
        {
            string sqlCmd = "_文件存储_查询";
            ParamData[] pa = new ParamData[1];
            pa[0].name = "ID";   pa[0].value = id;
            SqlCmd.ExecuteStoredProcedure(sqlCmd, ref pa,out dt);
        }
        public static void FileDelete(int id)
        {
            string sqlCmd = "_文件存储_删除";
            ParamData[] pa = new ParamData[1];
            pa[0].name = "ID";   pa[0].value = id;
            SqlCmd.ExecuteStoredProcedure(sqlCmd, ref pa);
        }
        public static void FileUpdate(int id, string fileCode, string fileNameDownLoad)
        {
            string sqlCmd = "_文件存储_修改";
            ParamData[] pa = new ParamData[3];
            pa[0].name = "ID";   pa[0].value = id;
            pa[1].name = "文件代码";   pa[1].value = fileCode;
            pa[2].name = "下载名称"; pa[2].value = fileNameDownLoad;
            SqlCmd.ExecuteStoredProcedure(sqlCmd, ref pa);
        }

        /// <summary>
        /// UseShellExecute hands the path to the operating system shell, which opens it with the
        /// application registered for its extension; without it, Process.Start would try to run the
        /// file itself. A missing file returns without starting anything.
        /// </summary>
        public static void OpenExcel(string fileExcel)
        {
            if (!File.Exists(fileExcel)) return;
            Process.Start(new ProcessStartInfo(fileExcel) { UseShellExecute = true });
        }

        /// <summary>
        /// Resolves downloadName against the current directory and returns null unless the result
        /// lies strictly inside it. For example, with base /app/, "a.xlsx" gives /app/a.xlsx.
        /// "../b.xlsx" resolves to /b.xlsx and gives null. An empty name resolves to /app/ itself,
        /// whose length equals the base, so it also gives null.
        /// </summary>
        private static string GetPreviewFilePath(string downloadName)
        {
            string baseDir = Path.GetFullPath(Directory.GetCurrentDirectory());
            // The trailing separator makes the prefix test stop at a folder boundary, so a base of
            // /app/ does not accept /app2/x.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) baseDir += Path.DirectorySeparatorChar;
            // An absolute downloadName replaces the base in Path.Combine, so it passes the check
            // below only if it already points inside the base.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, downloadName));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || fullPath.Length == baseDir.Length) return null;
            return fullPath;
        }

        public static void getPreViewExcelFile(int id)
        {
            byte[] fileByte = null;
            string fileName;
            DataTable dt;
            SqlCmdExcel.FileSelect(out dt, id);
            try
            {
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        fileByte = (byte[])dt.Rows[0]["文件内容"];
                        fileName = GetPreviewFilePath(dt.Rows[0]["下载名称"].ToString());
                        if (fileName == null) return;
                        using (FileStream fs = System.IO.File.Create(fileName, fileByte.Length))
                        {
                            fs.Write(fileByte, 0, fileByte.Length);
                        }
                        OpenExcel(fileName);
                    }
                }
                   
            }
            catch { 
            }
        }




        /// <summary>
        /// Json            1、转换datatable
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string DataTableToJson(DataTable dt)
        {
            // Writes every value as a quoted string from ToString, escaped with
            // UnsafeRelaxedJsonEscaping; the table and column names are inserted as they are. For
            // example, table T with one row A=1, B=x gives
            // {"Name":"T","Rows":[{"A":"1","B":"x"}]}.
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"Name\":\"" + dt.TableName + "\",\"Rows");
            sb.Append("\":[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    sb.Append("\"");
                    sb.Append(dt.Columns[j].ColumnName);
                    sb.Append("\":\"");
                    sb.Append(JavaScriptEncoder.UnsafeRelaxedJsonEscaping.Encode(dt.Rows[i][j].ToString()));
                    sb.Append("\",");
                }
                // Drops the comma after the row's last value before the row is closed.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("},");
            }
            // Drops the comma after the last row. With no rows the text ends in "[", nothing is
            // removed, and the result holds "Rows":[].
            if (dt.Rows.Count > 0)
                sb.Remove(sb.Length - 1, 1);
            sb.Append("]");
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// json                3、转换DataTableJSON
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string DatasetToJson(DataSet ds)
        {
            // Joins each table's DataTableToJson text inside {"Tables":[...]}, in table order.
            StringBuilder json = new StringBuilder();
            json.Append("{\"Tables\":");
            json.Append("[");
            foreach (DataTable dt in ds.Tables)
            {
                json.Append(DataTableToJson(dt));
                json.Append(",");
            }
            // With no tables there is no trailing comma, and removing one would eat the "[".
            if (ds.Tables.Count > 0)
                json.Remove(json.Length - 1, 1);
            json.Append("]");
            json.Append("}");

            return json.ToString();
        }



        /// <summary>
        /// DataSt转换成Json格式
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string DataSetToJson(DataSet ds)
        {
            // Produces unquoted keys T1, T2 and so on, with single-quoted values in which a
            // backslash, a single quote and a line break are escaped. The result is JavaScript-style
            // text, not strict JSON.
            string jsonString = string.Empty;
            // Commas are written by index, after every table, row and value except the last,
            // rather than trimmed afterwards.
            try
            {
                //检查ds是否为空
                if (ds.Tables.Count == 0)
                    throw new Exception("DataSet中Tables为0");
                //键等于T1
                jsonString = "{";
                // For example, two tables, the first with one row Id=1 and the second empty, give
                // {T1:[{Id:'1'}],T2:[]}.
                for (int n = 0; n < ds.Tables.Count; n++)
                {
                    jsonString += "T" + (n + 1).ToString() + ":[";
                    //json添加
                    for (int i = 0; i < ds.Tables[n].Rows.Count; i++)
                    {
                        jsonString += "{";
                        for (int j = 0; j < ds.Tables[n].Columns.Count; j++)
                        {
                            // Backslashes are doubled first, so the backslashes added for quotes
                            // and line breaks are not doubled again. For example, the value it's
                            // becomes 'it\'s'. Column names are written unquoted and unescaped.
                            jsonString += ds.Tables[n].Columns[j].ColumnName + ":'" + ds.Tables[n].Rows[i][j].ToString().Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "'";
                            if (j < ds.Tables[n].Columns.Count - 1)
                            {
                                jsonString += ",";
                            }
                        }
                        jsonString += "}";
                        if (i < ds.Tables[n].Rows.Count - 1)
                        {
                            jsonString += ",";
                        }
                    }
                    jsonString += "]";
                    if (n < ds.Tables.Count - 1)
                    {
                        jsonString += ",";
                    }
                }
                jsonString += "}";
            }
            catch (Exception ex)
            {
                // Any error, including the no-tables case, is rethrown as a new plain Exception
                // carrying only the message, so the original exception type and stack trace do not
                // reach the caller.
                throw new Exception(ex.Message);
            }
            return jsonString;
        }


    }
}
