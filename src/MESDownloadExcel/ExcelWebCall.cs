/*
 * Turns a report request, given either as a web-service JSON object or as a raw SQL command
 * string, into spreadsheet bytes, PDF bytes or a Spire.Xls Workbook. Each entry point first has
 * SqlCmd run the request, which hands back a DataSet together with a layout type code, a
 * table-sheet mapping string and a file name. WriteExcel then maps the type code to one
 * WriteExcelNPOI writer that builds the file bytes and reports their extension. PDF entry points
 * convert those bytes afterwards, or wrap them in a Workbook for the caller. Every method comes in
 * two families: one takes connType and passes it to SqlCmd and to the connType-aware writers, and
 * one omits it and calls the connType-free overloads.
 */
using SqlServerCmd;
using System;
using System.Data;
using WriteExcel;
namespace MESDownloadExcel
{
    /// <summary>
    /// All members are static and the class holds no fields, so calls share no state and may run in
    /// any order; everything travels through parameters and out values.
    /// </summary>
    public class ExcelWebCall
    {
        /// <summary>
        /// 生成檔案
        /// </summary>
        /// <param name="connType"> 13:H985管理系統, 16:FabGate安全閘道系統</param>
        /// <param name="json">透過 webservice 呼叫</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFile(string connType, DataLinkMesWork.JsonData json, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            // Outputs are preset so that a failure inside GetDataSetByJson, which the empty catch
            // swallows, leaves the caller with null bytes, an empty name and an empty extension; a
            // null bytesFile is the only failure signal.
            bytesFile = null;
            fileName = "";
            fileExtension = "";
            // These "00" values are never read: GetDataSetByJson must assign its out arguments
            // before returning, and if it throws instead, WriteExcel is skipped.
            string type = "00";
            string tablecode = "00";
            try
            {
                DataSet ds;
                // The query step decides the layout: the type it returns selects the writer, and
                // the DataSet it fills is the only data the writer sees. Its out order is ds then
                // fileName, unlike GetDataSetBySqlCmd below.
                SqlCmd.GetDataSetByJson(connType, json, out type, out tablecode, out ds, out fileName);
                // connType is passed on, so types "02", "03", "04" and "1001" get the
                // connType-aware writers.
                WriteExcel(connType, type, tablecode, ds, out bytesFile, out fileExtension);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 生成PDF檔
        /// </summary>
        /// <param name="connType"> 13:H985管理系統, 16:FabGate安全閘道系統</param>
        /// <param name="json">透過 webservice 呼叫</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFilePdf(string connType, DataLinkMesWork.JsonData json, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            bytesFile = null;
            // fileExtension needs no preset here because it is unconditionally set to "pdf" after
            // the try block.
            fileName = null;
            byte[] excelBytes;
            string type = "00";
            string tablecode = "00";
            try
            {
                DataSet ds;
                SqlCmd.GetDataSetByJson(connType, json, out type, out tablecode, out ds, out fileName);
                // The spreadsheet is built in memory first; its own extension is overwritten
                // later, since only the converted PDF is returned.
                WriteExcel(connType, type, tablecode, ds, out excelBytes, out fileExtension);
                // If any step before this throws, the catch leaves bytesFile null, so callers must
                // test bytesFile rather than the extension.
                WriteExcelNPOI.CreateExcelBytesToPdfBytes(excelBytes, out bytesFile);
            }
            catch
            {

            }
            // Forced to "pdf" on both success and failure, so the extension never reveals whether
            // conversion worked.
            fileExtension = "pdf";
        }

        /// <summary>
        /// 生成PDF檔
        /// </summary>
        /// <param name="connType"> 13:H985管理系統, 16:FabGate安全閘道系統</param>
        /// <param name="json">透過 webservice 呼叫</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static Spire.Xls.Workbook ExcelFilePdf(string connType, DataLinkMesWork.JsonData json,out string fileName, out string fileExtension)
        {
            fileName = null;
            byte[] excelBytes;
            string type = "00";
            string tablecode = "00";
            try
            {
                DataSet ds;
                SqlCmd.GetDataSetByJson(connType, json, out type, out tablecode, out ds, out fileName);
                WriteExcel(connType, type, tablecode, ds, out excelBytes, out fileExtension);
                // Assigned before the return so the out value is "pdf" on the success path instead
                // of the spreadsheet extension WriteExcel just reported.
                fileExtension = "pdf";
                return WriteExcelNPOI.GetWorkbook(excelBytes);
            }
            catch
            {

            }
            // On the failure path the compiler requires fileExtension to be definitely assigned,
            // since the assignment inside the try may not have run.
            fileExtension = "pdf";
            return null;
        }

        /// <summary>
        /// 生成檔案 
        /// </summary>
        /// <param name="connType"> 13:H985管理系統, 16:FabGate安全閘道系統</param>
        /// <param name="sqlCmd">注意 "hex(0x20)hex(0x00)" 不能有空格</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFile(string connType, string sqlCmd, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            // This overload has no try block, so exceptions from GetDataSetBySqlCmd reach the
            // caller directly; the PDF wrapper below relies on its own catch to absorb them.
            bytesFile = null;
            fileName = null;
            string type = "00";
            string tablecode = "00";

            DataSet ds;
            // Here fileName comes before ds in the out list, the reverse of GetDataSetByJson;
            // swapping them would not compile because the types differ.
            SqlCmd.GetDataSetBySqlCmd(connType, sqlCmd, out type, out tablecode, out fileName, out ds);

            WriteExcel(connType, type, tablecode, ds, out bytesFile, out fileExtension);
        }

        /// <summary>
        /// 生成PDF檔 (PDF 只顯示Table 名稱為 TempTable_Report 的表格)
        /// </summary>
        /// <param name="connType"> 13:H985管理系統, 16:FabGate安全閘道系統</param>
        /// <param name="sqlCmd">注意 "hex(0x20)hex(0x00)" 不能有空格</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFilePdf(string connType, string sqlCmd, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            bytesFile = null;
            fileName = "";
            try
            {
                byte[] excelBytes;
                // Reuses the spreadsheet path above, so the connType routing and writer choice are
                // identical to ExcelFile; only the conversion step is added.
                ExcelFile(connType, sqlCmd, out excelBytes, out fileName, out fileExtension);
                WriteExcelNPOI.CreateExcelBytesToPdfBytes(excelBytes, out bytesFile);
            }
            catch
            {

            }
            // As in the JSON variant, the extension is "pdf" even when excelBytes could not be
            // produced.
            fileExtension = "pdf";
        }

        /// <summary>
        /// 依據EXCEL類別, 進行資料表的組裝
        /// </summary>
        /// <param name="connType">13:H985管理系統, 16:FabGate安全閘道系統</param>
        /// <param name="type">EXCEL 類別: 0:單表資訊, 1:主次檔資訊, 2:搜尋區與主次檔資訊</param>
        /// <param name="tablecode"> Table Sheet mapping 格式: "Table,Sheet\nTable,Sheet\n....\nTable,Sheet"</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void WriteExcel(string connType, string type, string tablecode, DataSet ds, out byte[] bytesFile, out string fileExtension)
        {
            // Defaults hold when no case matches: a type string outside the listed codes leaves
            // bytesFile null and fileExtension "xls". Matching is exact string comparison, so "0"
            // or "1" do not match "00" or "01".
            bytesFile = null;
            fileExtension = "xls";
            // A writer failure is swallowed here, so the callers' own catch blocks only see
            // failures from the query or conversion steps.
            try
            {
                // Codes run "00" to "25" plus "1001" and "2005"; each matching case calls exactly
                // one writer and that writer alone sets both outputs.
                switch (type)
                {
                    case "00":
                        WriteExcelNPOI.WriteExcel_00(ds, out bytesFile, out fileExtension);
                        break;
                    case "01":
                        WriteExcelNPOI.WriteExcel_01(ds, out bytesFile, out fileExtension);
                        break;
                    case "02":
                        // Passing connType lets these writers vary the sheet by system (13 or 16
                        // per the summary).
                        WriteExcelNPOI.WriteExcel_02(connType, ds, out bytesFile, out fileExtension);
                        break;
                    case "03":
                        WriteExcelNPOI.WriteExcel_03(connType, ds, out bytesFile, out fileExtension);
                        break;
                    case "04":
                        WriteExcelNPOI.WriteExcel_04(connType, ds, out bytesFile, out fileExtension);
                        break;
                    case "05":
                        WriteExcelNPOI.WriteExcel_05(ds, out bytesFile, out fileExtension);
                        break;
                    case "06":
                        WriteExcelNPOI.WriteExcel_06(ds, out bytesFile, out fileExtension);
                        break;
                    case "07":
                        WriteExcelNPOI.WriteExcel_07(ds, out bytesFile, out fileExtension);
                        break;
                    case "08":
                        WriteExcelNPOI.WriteExcel_08(ds, out bytesFile, out fileExtension);
                        break;
                    case "09":
                        WriteExcelNPOI.WriteExcel_09(ds, out bytesFile, out fileExtension);
                        break;
                    case "10":
                        break;
                    case "11":
                        WriteExcelNPOI.WriteExcel_11(ds, out bytesFile, out fileExtension);
                        break;
                    case "12":
                        WriteExcelNPOI.WriteExcel_12(ds, out bytesFile, out fileExtension);
                        break;
                    case "13":
                        WriteExcelNPOI.WriteExcel_13(ds, out bytesFile, out fileExtension);
                        break;
                    case "14":
                        WriteExcelNPOI.WriteExcel_14(ds, out bytesFile, out fileExtension);
                        break;
                    case "15":
                        WriteExcelNPOI.WriteExcel_15(ds, out bytesFile, out fileExtension);
                        break;
                    case "16":
                        WriteExcelNPOI.WriteExcel_16(ds, out bytesFile, out fileExtension);
                        break;
                    case "17":
                        WriteExcelNPOI.WriteExcel_17(ds, out bytesFile, out fileExtension);
                        break;
                    case "18":
                        WriteExcelNPOI.WriteExcel_18(ds, out bytesFile, out fileExtension);
                        break;
                    case "19":
                        WriteExcelNPOI.WriteExcel_19(ds, out bytesFile, out fileExtension);
                        break;
                    case "20":
                        WriteExcelNPOI.WriteExcel_20(ds, out bytesFile, out fileExtension);
                        break;
                    case "21":
                        WriteExcelNPOI.WriteExcel_21(ds, out bytesFile, out fileExtension);
                        break;
                    case "22":
                        WriteExcelNPOI.WriteExcel_22(ds, out bytesFile, out fileExtension);
                        break;
                    case "23":
                        WriteExcelNPOI.WriteExcel_23(ds, out bytesFile, out fileExtension);
                        break;
                    case "24":
                        WriteExcelNPOI.WriteExcel_24(ds, out bytesFile, out fileExtension);
                        break;
                    case "25":
                        WriteExcelNPOI.WriteExcel_25(ds, out bytesFile, out fileExtension);
                        break;
                    case "1001":
                        // The other connType-aware writer outside the two-digit range; the
                        // connType-free overload below calls WriteExcel_1001 without it.
                        WriteExcelNPOI.WriteExcel_1001(connType, ds, out bytesFile, out fileExtension);
                        break;
                    case "2005":
                        WriteExcelNPOI.WriteExcel_2005(ds, out bytesFile, out fileExtension);
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 生成檔案
        /// </summary>
        /// <param name="json">透過 webservice 呼叫</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFile(DataLinkMesWork.JsonData json, out byte[] bytesFile, out string fileName, ref string fileExtension)
        {
            bytesFile = null;
            fileName = "";
            string type = "00";
            string tablecode = "00";
            try
            {
                DataSet ds;
                // This overload calls the connType-free GetDataSetByJson, so the query is not tied
                // to a particular system.
                SqlCmd.GetDataSetByJson(json, out type, out tablecode, out ds, out fileName);
                // Only type "17" reads the incoming fileExtension; for every other type its input
                // value is ignored and overwritten.
                if (type == "17")
                {
                    // Builds a one-column, one-row table appended after the query tables, so
                    // WriteExcel_17 finds it as the last table in ds.
                    DataTable dt1 = new DataTable();
                    dt1.Columns.Add("t0");
                    DataRow dr1 = dt1.NewRow();
                    // Takes the text after the first comma up to the first newline, e.g.
                    // "a,XYZ\nb" gives "XYZ" and "a,XYZ" gives "XYZ". With no comma, index 1 does
                    // not exist and IndexOutOfRangeException jumps to the catch.
                    dr1[0] = fileExtension.Split(',')[1].Split('\n')[0];
                    dt1.Rows.Add(dr1);
                    ds.Tables.Add(dt1);
                }

                // The writer's reported extension replaces the caller's input value here, so after
                // a successful call the ref argument no longer holds the extra value.
                WriteExcel(type, tablecode, ds, out bytesFile, out fileExtension);
            }
            catch
            {
                // Unlike the other entry points, failure also clears the extension to "", so the
                // caller sees null bytes and an empty extension together.
                fileExtension = "";
            }
        }

        /// <summary>
        /// 生成PDF檔
        /// </summary>
        /// <param name="json">透過 webservice 呼叫</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFilePdf(DataLinkMesWork.JsonData json, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            bytesFile = null;
            fileName = null;
            byte[] excelBytes;
            string type = "00";
            string tablecode = "00";
            try
            {
                DataSet ds;
                // The connType-free query; the rest mirrors the connType overload, including the
                // null-bytes failure signal.
                SqlCmd.GetDataSetByJson(json, out type, out tablecode, out ds, out fileName);
                // Uses the WriteExcel overload without connType, so types "02", "03", "04" and
                // "1001" get their connType-free writers.
                WriteExcel(type, tablecode, ds, out excelBytes, out fileExtension);
                WriteExcelNPOI.CreateExcelBytesToPdfBytes(excelBytes, out bytesFile);
            }
            catch
            {

            }
            // Set after the try block so the out value is "pdf" whether or not the conversion
            // succeeded.
            fileExtension = "pdf";
        }

        /// <summary>
        /// 生成PDF檔
        /// </summary>
        /// <param name="json">透過 webservice 呼叫</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static Spire.Xls.Workbook ExcelFilePdf(DataLinkMesWork.JsonData json, out string fileName, out string fileExtension)
        {
            fileName = null;
            byte[] excelBytes;
            string type = "00";
            string tablecode = "00";
            try
            {
                DataSet ds;
                SqlCmd.GetDataSetByJson(json, out type, out tablecode, out ds, out fileName);
                WriteExcel(type, tablecode, ds, out excelBytes, out fileExtension);
                // Set before returning so the success path reports "pdf" rather than the
                // spreadsheet extension.
                fileExtension = "pdf";
                return WriteExcelNPOI.GetWorkbook(excelBytes);
            }
            catch
            {

            }
            fileExtension = "pdf";
            return null;
        }

        /// <summary>
        /// 生成檔案 
        /// </summary>
        /// <param name="sqlCmd">注意 "hex(0x20)hex(0x00)" 不能有空格</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFile(string sqlCmd, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            // No try block here either; exceptions from the query step propagate to the caller.
            bytesFile = null;
            fileName = null;
            string type = "00";
            string tablecode = "00";

            DataSet ds;
            // Same out order as the connType variant: fileName before ds.
            SqlCmd.GetDataSetBySqlCmd(sqlCmd, out type, out tablecode, out fileName, out ds);

            WriteExcel(type, tablecode, ds, out bytesFile, out fileExtension);
        }

        /// <summary>
        /// 生成PDF檔 (PDF 只顯示Table 名稱為 TempTable_Report 的表格)
        /// </summary>
        /// <param name="sqlCmd">注意 "hex(0x20)hex(0x00)" 不能有空格</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileName">回傳檔案名稱</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void ExcelFilePdf(string sqlCmd, out byte[] bytesFile, out string fileName, out string fileExtension)
        {
            bytesFile = null;
            fileName = "";
            try
            {
                byte[] excelBytes;
                // Calls the connType-free ExcelFile, so any exception it lets through is swallowed
                // by this method's catch and bytesFile stays null.
                ExcelFile(sqlCmd, out excelBytes, out fileName, out fileExtension);
                WriteExcelNPOI.CreateExcelBytesToPdfBytes(excelBytes, out bytesFile);
            }
            catch
            {

            }
            fileExtension = "pdf";
        }

        /// <summary>
        /// 依據EXCEL類別, 進行資料表的組裝
        /// </summary>
        /// <param name="type">EXCEL 類別: 0:單表資訊, 1:主次檔資訊, 2:搜尋區與主次檔資訊</param>
        /// <param name="tablecode"> Table Sheet mapping 格式: "Table,Sheet\nTable,Sheet\n....\nTable,Sheet"</param>
        /// <param name="bytesFile">回傳二進位資料</param>
        /// <param name="fileExtension">回傳檔案副檔名</param>
        public static void WriteExcel(string type, string tablecode, DataSet ds, out byte[] bytesFile, out string fileExtension)
        {
            // Same defaults as the connType overload: null bytes and "xls" stay when the type
            // matches no case.
            bytesFile = null;
            fileExtension = "xls";
            try
            {
                // Same case list as the connType overload; only the four connType-aware writers
                // differ, called here without it.
                switch (type)
                {
                    case "00":
                        WriteExcelNPOI.WriteExcel_00(ds, out bytesFile, out fileExtension);
                        break;
                    case "01":
                        WriteExcelNPOI.WriteExcel_01(ds, out bytesFile, out fileExtension);
                        break;
                    case "02":
                        // Writer overload without connType, unlike the matching case in the
                        // connType overload.
                        WriteExcelNPOI.WriteExcel_02(ds, out bytesFile, out fileExtension);
                        break;
                    case "03":
                        WriteExcelNPOI.WriteExcel_03(ds, out bytesFile, out fileExtension);
                        break;
                    case "04":
                        WriteExcelNPOI.WriteExcel_04(ds, out bytesFile, out fileExtension);
                        break;
                    case "05":
                        WriteExcelNPOI.WriteExcel_05(ds, out bytesFile, out fileExtension);
                        break;
                    case "06":
                        WriteExcelNPOI.WriteExcel_06(ds, out bytesFile, out fileExtension);
                        break;
                    case "07":
                        WriteExcelNPOI.WriteExcel_07(ds, out bytesFile, out fileExtension);
                        break;
                    case "08":
                        WriteExcelNPOI.WriteExcel_08(ds, out bytesFile, out fileExtension);
                        break;
                    case "09":
                        WriteExcelNPOI.WriteExcel_09(ds, out bytesFile, out fileExtension);
                        break;
                    case "10":
                        break;
                    case "11":
                        WriteExcelNPOI.WriteExcel_11(ds, out bytesFile, out fileExtension);
                        break;
                    case "12":
                        WriteExcelNPOI.WriteExcel_12(ds, out bytesFile, out fileExtension);
                        break;
                    case "13":
                        WriteExcelNPOI.WriteExcel_13(ds, out bytesFile, out fileExtension);
                        break;
                    case "14":
                        WriteExcelNPOI.WriteExcel_14(ds, out bytesFile, out fileExtension);
                        break;
                    case "15":
                        WriteExcelNPOI.WriteExcel_15(ds, out bytesFile, out fileExtension);
                        break;
                    case "16":
                        WriteExcelNPOI.WriteExcel_16(ds, out bytesFile, out fileExtension);
                        break;
                    case "17":
                        WriteExcelNPOI.WriteExcel_17(ds, out bytesFile, out fileExtension);
                        break;
                    case "18":
                        WriteExcelNPOI.WriteExcel_18(ds, out bytesFile, out fileExtension);
                        break;
                    case "19":
                        WriteExcelNPOI.WriteExcel_19(ds, out bytesFile, out fileExtension);
                        break;
                    case "20":
                        WriteExcelNPOI.WriteExcel_20(ds, out bytesFile, out fileExtension);
                        break;
                    case "21":
                        WriteExcelNPOI.WriteExcel_21(ds, out bytesFile, out fileExtension);
                        break;
                    case "22":
                        WriteExcelNPOI.WriteExcel_22(ds, out bytesFile, out fileExtension);
                        break;
                    case "23":
                        WriteExcelNPOI.WriteExcel_23(ds, out bytesFile, out fileExtension);
                        break;
                    case "24":
                        WriteExcelNPOI.WriteExcel_24(ds, out bytesFile, out fileExtension);
                        break;
                    case "25":
                        WriteExcelNPOI.WriteExcel_25(ds, out bytesFile, out fileExtension);
                        break;
                    case "1001":
                        // Called without connType; the other WriteExcel overload passes it for the
                        // same code.
                        WriteExcelNPOI.WriteExcel_1001(ds, out bytesFile, out fileExtension);
                        break;
                    case "2005":
                        WriteExcelNPOI.WriteExcel_2005(ds, out bytesFile, out fileExtension);
                        break;
                }
            }
            catch
            {

            }
        }
    }
}
