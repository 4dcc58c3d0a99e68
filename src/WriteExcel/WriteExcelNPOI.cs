/*
 * Reads Excel workbooks into DataTables and builds report workbooks with NPOI, returning most
 * reports as byte arrays or files. GetHSSFWorkbook picks the HSSF (xls) or XSSF (xlsx) reader from
 * the extension. Each report writer either loads a template by code or creates a new workbook,
 * then fills header cells, writes a body from a start row, applies thin-border styles and
 * serializes through OutExcelFileMemoryStream. Template writers read a position map on sheet 1 and
 * a body start row on sheet 2, so RemoveSheetNoUsing must run after those reads. Master/detail
 * writers stack detail rows under each master row, merge master columns vertically, and take
 * header merges from GetMergeCell.
 */
using DataLinkMesWork;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace WriteExcel {

    /// <summary>
    /// 用NPOI实现简单Excel表格读取-->DataSet,DataTable 以及报表导出
    /// </summary>

    public class WriteExcelNPOI {

        //整个excel文件对象
        public DataTable excelDataTable;

        //2005报表 边框样式 (one per thread, so reports written at the same time keep their own)
        [ThreadStatic]
        private static ICellStyle CellStyle_Border;
        //2005报表 居中样式
        [ThreadStatic]
        private static ICellStyle CellStyle_center;

        /// <summary>
        /// Loads the first sheet of the file through ExcelToTable. Sheet row 0 becomes the column
        /// names and the rows below become data, so row 0 of excelDataTable is the first sheet row
        /// under the header. A path with neither an .xls nor an .xlsx part gives a null workbook,
        /// and the constructor then throws on the first sheet access.
        /// </summary>
        public WriteExcelNPOI( string filepath ) {
            excelDataTable = ExcelToTable( filepath );
        }

        /// <summary>
        /// Returns the stored value at row i, column j of excelDataTable. It returns null when the
        /// table is null or when i or j is not below the row or column count. A cell that was empty
        /// in the sheet comes back as DBNull.Value, not null, because ExcelToTable never assigns
        /// fields for missing cells.
        /// </summary>
        public object GetExcelCell( int i, int j ) {
            object excelCell = null;
            if ( excelDataTable != null ) {
                if ( excelDataTable.Rows.Count > i ) {
                    if ( excelDataTable.Columns.Count > j ) {
                        excelCell = excelDataTable.Rows[i][j];
                    }
                }
            }
            return excelCell;
        }

        /// <summary>
        /// Returns the DataRow at index i of excelDataTable. It returns null when the table is null
        /// or i is not below Rows.Count; the caller gets the live row, so writes to it change
        /// excelDataTable.
        /// </summary>
        public System.Data.DataRow GetExcelRow( int i ) {
            System.Data.DataRow excelRow = null;
            if ( excelDataTable != null ) {
                if ( excelDataTable.Rows.Count > i ) {
                    excelRow = excelDataTable.Rows[i];
                }
            }
            return excelRow;
        }

        /// <summary>
        /// ExcelToTable   无表头 首行也作为数据
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static DataTable ExcelToTable_NoHeader( string file ) {
            // Reads the first sheet into a table in which every sheet row is data, the first one
            // included. The column count comes from the first physical row's LastCellNum, which is
            // one past its last cell index, so cells further right in later rows are dropped.
            DataTable dt = new DataTable();
            IWorkbook workbook = GetHSSFWorkbook( file );
            //获取excel的第一个sheet
            ISheet sheet = workbook.GetSheetAt( 0 );

            // Each column name is the first row's cell text with the column index appended, so the
            // text Qty in column 3 becomes Qty3 and an empty cell becomes Columns3. Appending the
            // index keeps two equal header texts from colliding in the DataColumnCollection.
            IRow headerRow = sheet.GetRow( sheet.FirstRowNum );//表头
            List<int> columns = new List<int>();
            for ( int i = 0; i < headerRow.LastCellNum; i++ ) {
                object obj = GetValueType( headerRow.GetCell( i ) );
                if ( obj == null || obj.ToString() == string.Empty ) {
                    dt.Columns.Add( new DataColumn( "Columns" + i.ToString() ) );
                } else dt.Columns.Add( new DataColumn( obj.ToString() + i.ToString() ) );
                columns.Add( i );
            }

            // The loop starts at FirstRowNum, not one past it, so the row that supplied the names
            // is also the first data row. A row missing from the sheet still adds an all-DBNull
            // DataRow, which keeps table positions in step with sheet rows counted from
            // FirstRowNum.
            for ( int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++ ) {
                DataRow dr = dt.NewRow();
                foreach ( int j in columns ) {
                    if ( sheet.GetRow( i ) != null ) {
                        var v = sheet.GetRow( i ).GetCell( j );
                        if ( v != null ) {
                            // dr[j] addresses the column by position; this matches because columns
                            // were added in index order, so column j of the sheet is the j-th
                            // column of the table.
                            dr[j] = GetValueType( v as ICell );
                        }
                    }
                }
                dt.Rows.Add( dr );
            }
            return dt;
        }
        /// <summary>
        /// ExcelToTable   有表头
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static DataTable ExcelToTable( string file ) {
            // Reads the first sheet with its first physical row as header and each later row as
            // data. Header texts become column names as written, and an empty header cell becomes
            // Columns plus its index. Two header cells with the same text make Columns.Add throw a
            // DuplicateNameException, so the header must be unique.
            DataTable dt = new DataTable();
            IWorkbook workbook = GetHSSFWorkbook( file );
            //获取excel的第一个sheet
            ISheet sheet = workbook.GetSheetAt( 0 );
            IRow headerRow = sheet.GetRow( sheet.FirstRowNum );
            List<int> columns = new List<int>();
            for ( int i = 0; i < headerRow.LastCellNum; i++ ) {
                object obj = GetValueType( headerRow.GetCell( i ) );
                if ( obj == null || obj.ToString() == string.Empty ) {
                    dt.Columns.Add( new DataColumn( "Columns" + i.ToString() ) );
                } else dt.Columns.Add( new DataColumn( obj.ToString() ) );
                columns.Add( i );
            }

            // Data starts one past the header row. Rows absent from the sheet become all-DBNull
            // rows, so the table has one row per sheet row index up to LastRowNum; cells beyond
            // the header's width are ignored.
            for ( int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++ ) {
                DataRow dr = dt.NewRow();
                foreach ( int j in columns ) {
                    if ( sheet.GetRow( i ) != null ) {
                        if ( sheet.GetRow( i ).GetCell( j ) != null ) {
                            dr[j] = GetValueType( sheet.GetRow( i ).GetCell( j ) );
                        }
                    }
                }
                dt.Rows.Add( dr );
            }
            return dt;
        }


        /// <summary>
        /// 获取Excel单元格的值 公式转为文本
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private static object GetValueTypeNoFormula( ICell cell ) {
            if ( cell == null )
                return null;
            switch ( cell.CellType ) {
                case CellType.Blank:
                    return null;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Error:
                    return cell.ErrorCellValue;
                case CellType.Formula:
                    cell.SetCellType( CellType.String );
                    return cell.StringCellValue;
            }
            return "=" + cell.CellFormula;
        }


        /// <summary>
        /// 获取Excel单元格的值 公式返回公式文本
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private static object GetValueType( ICell cell ) {
            // Converts a cell to a CLR value: null for a null or blank cell, bool, double for
            // numeric cells (date cells included, as their serial numbers), string, or the byte
            // error code. Formula cells fall past the switch and return their formula text with a
            // leading =, not the computed result, so a SUM formula comes back as =SUM(A1:A3).
            if ( cell == null )
                return null;
            switch ( cell.CellType ) {
                case CellType.Blank:
                    return null;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Error:
                    return cell.ErrorCellValue;
            }
            return "=" + cell.CellFormula;
        }

        /// <summary>
        /// 将excel中的sheetName工作簿固定区域导出到DataTable
        /// </summary>
        /// <param name="file">Excel文件路径</param>
        /// <param name="sheetName">工作簿名</param>
        /// <returns>返回DataTable</returns>
        public static DataTable ExcelToTable( string file, string sheetName ) {
            // Same header-and-data reading as the single-argument ExcelToTable, but on the sheet
            // named sheetName. GetSheet yields null for a name the workbook does not have, so the
            // name must exist or the header read throws.
            DataTable dt = new DataTable();

            IWorkbook workbook = GetHSSFWorkbook( file );
            ISheet sheet = workbook.GetSheet( sheetName );
            //表头  
            IRow headerRow = sheet.GetRow( sheet.FirstRowNum );
            List<int> columns = new List<int>();
            for ( int i = 0; i < headerRow.LastCellNum; i++ ) {
                object obj = GetValueType( headerRow.GetCell( i ) );
                if ( obj == null || obj.ToString() == string.Empty ) {
                    dt.Columns.Add( new DataColumn( "Columns" + i.ToString() ) );
                } else dt.Columns.Add( new DataColumn( obj.ToString() ) );
                columns.Add( i );
            }
            //数据  
            for ( int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++ ) {
                DataRow dr = dt.NewRow();
                foreach ( int j in columns ) {
                    if ( sheet.GetRow( i ) != null ) {
                        if ( sheet.GetRow( i ).GetCell( j ) != null ) {
                            dr[j] = GetValueType( sheet.GetRow( i ).GetCell( j ) );
                        }
                    }
                }
                dt.Rows.Add( dr );
            }
            return dt;
        }

        #region 数据库到excel

        /// <summary>
        /// Template report 19. Tables[0] row 0 carries tablecode, firstBodyRow and ishasbottom;
        /// Tables[1] row 0 flags numeric body columns with 1; Tables[2] lists header cells as
        /// address (序号) and text (内容); Tables[3] is the body. Any exception returns false with
        /// bytes still null, since serialization is the last step of the try block.
        /// </summary>
        public static bool WriteExcel_19( DataSet ds, out byte[] bytes, out string fileExtension ) {
            fileExtension = "xls";
            ISheet sheet = null;
            bytes = null;

            DataTable dt1, dt, dt2;
            int isHasBottom = 0;//表体底部后是否还有数据
            int firstBodyRow = 0;//表体第一行 是空出的要填充数据的行
            try {

                dt1 = ds.Tables[1];
                dt = ds.Tables[2];
                dt2 = ds.Tables[3];
                string tablename = "";
                fileExtension = "xls";
                // A missing column or an empty Tables[0] throws into the catch.
                string templatecode = ds.Tables[0].Rows[0]["tablecode"].ToString();
                firstBodyRow = Convert.ToInt32( ds.Tables[0].Rows[0]["firstBodyRow"] );
                isHasBottom = Convert.ToInt32( ds.Tables[0].Rows[0]["ishasbottom"] );
                byte[] bytesModel;
                // The template bytes and the template's own extension come back through the out
                // parameters, so fileExtension can change from the initial xls, and
                // GetHSSFWorkbook then picks HSSF or XSSF from that value.
                SqlServerCmd.SqlCmdExcel.FileSelectBytes( templatecode, out tablename, out fileExtension, out bytesModel );
                IWorkbook wk = GetHSSFWorkbook( bytesModel, fileExtension );
                sheet = wk.GetSheetAt( 0 );
                WriteHead19( sheet, dt );//表头
                if ( isHasBottom != 0 ) {
                    // When ishasbottom is nonzero the template has content below the body. Rows
                    // from firstBodyRow to the last row move down by the body's row count so the
                    // body can be written into the gap. With firstBodyRow 5, template rows 5 to 6
                    // and 3 body rows, rows 5 to 6 move to 8 to 9 and the body fills 5 to 7.
                    sheet.ShiftRows( firstBodyRow, sheet.LastRowNum, dt2.Rows.Count, true, true );
                }
                WriteBody19( dt1, dt2, firstBodyRow, sheet );//表体

                // DefaultRowHeight is in twentieths of a point, so 500 is 25 points. This is the
                // height rows get when the sheet gives them none; body rows are set to the same
                // value one by one in WriteBody19.
                sheet.DefaultRowHeight = 500;
                OutExcelFileMemoryStream( wk, out bytes );
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// 表体 dt1首行为"1"的列按数字写入
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt"></param>
        /// <param name="firstBodyRow"></param>
        /// <param name="sheet"></param>
        private static bool WriteBody19( DataTable dt1, DataTable dt, int firstBodyRow, ISheet sheet ) {
            // Writes dt from firstBodyRow down, one sheet row per data row at height 500 (25
            // points). It then gives every existing cell on the sheet one shared thin-border
            // centered style, template header and footer included. Returns true only when dt had
            // rows; the border pass also runs for an empty body.
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;
                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + firstBodyRow );
                        row.Height = 500;
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            try {
                                // A column is numeric when dt1 row 0 holds "1" at the same index.
                                // The exception is swallowed per cell: a value that fails to
                                // convert leaves 0 in the cell, already made numeric, and a dt1
                                // narrower than dt leaves the cell empty.
                                if ( dt1.Rows[0][j].ToString() == "1" ) {
                                    cell.SetCellType( CellType.Numeric );
                                    cell.SetCellValue( Convert.ToDouble( dt.Rows[i][j] ) );
                                } else {
                                    cell.SetCellValue( dt.Rows[i][j].ToString() );
                                }
                            } catch {
                            }
                        }
                    }
                    flag = true;
                }

                // The pass walks every row up to LastRowNum and every cell index up to
                // LastCellNum, skipping gaps, so any style the template gave its cells is replaced
                // by styleBorder. A single style object is shared so the workbook's style table
                // gains one entry, not one per cell.
                for ( int i = 0; i <= sheet.LastRowNum; i++ ) {
                    IRow row1 = sheet.GetRow( i );
                    if ( row1 == null ) {
                        continue;
                    }
                    for ( int j = 0; j <= row1.LastCellNum; j++ ) {
                        ICell cell1 = row1.GetCell( j );
                        if ( cell1 == null ) {
                            continue;
                        }
                        cell1.CellStyle = styleBorder;
                    }
                }


                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Fills template header cells from dt1. Each row gives an A1-style address in 序号, turned
        /// into a 0-based row and column by GetExcelRowColumn, and text in 内容, written as a string.
        /// The addressed row and cell must already exist in the template; otherwise GetRow or
        /// GetCell returns null, the next call throws, and the caller's catch fails the whole
        /// export.
        /// </summary>
        private static void WriteHead19( ISheet sheet, DataTable dt1 ) {
            int row = 0;
            int col = 0;
            string val;
            string pos;
            for ( int i = 0; i < dt1.Rows.Count; i++ ) {

                pos = dt1.Rows[i]["序号"].ToString();

                GetExcelRowColumn( pos, out row, out col );
                val = dt1.Rows[i]["内容"].ToString();
                ICell cell = sheet.GetRow( row ).GetCell( col );
                cell.SetCellValue( val );
            }
        }
        /// <summary>
        /// 合格证
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytes"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static bool WriteExcel_20( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 20 runs the same steps as WriteExcel_19 on the first template sheet, then
            // fills header cells of the second sheet from Tables[4]. The template therefore needs
            // at least two sheets and the data set at least five tables.
            fileExtension = "xls";
            ISheet sheet = null;
            bytes = null;

            DataTable dt1, dt, dt2;
            int isHasBottom = 0;//表体底部后是否还有数据
            int firstBodyRow = 0;//表体第一行 是空出的要填充数据的行
            try {

                dt1 = ds.Tables[1];
                dt = ds.Tables[2];
                dt2 = ds.Tables[3];
                string tablename = "";
                fileExtension = "xls";
                string templatecode = ds.Tables[0].Rows[0]["tablecode"].ToString();
                firstBodyRow = Convert.ToInt32( ds.Tables[0].Rows[0]["firstBodyRow"] );
                isHasBottom = Convert.ToInt32( ds.Tables[0].Rows[0]["ishasbottom"] );
                byte[] bytesModel;
                SqlServerCmd.SqlCmdExcel.FileSelectBytes( templatecode, out tablename, out fileExtension, out bytesModel );
                IWorkbook wk = GetHSSFWorkbook( bytesModel, fileExtension );
                sheet = wk.GetSheetAt( 0 );
                WriteHead20( sheet, dt );//表头
                if ( isHasBottom != 0 ) {
                    // Same footer shift as in WriteExcel_19, made before the body is written so
                    // the new body rows land in the gap it opens.
                    sheet.ShiftRows( firstBodyRow, sheet.LastRowNum, dt2.Rows.Count, true, true );
                }
                WriteBody20( dt1, dt2, firstBodyRow, sheet );//表体

                sheet.DefaultRowHeight = 500;

                // The second sheet receives only header cells; it gets no body, no row height and
                // no border pass.
                sheet = wk.GetSheetAt( 1 );
                WriteHead20( sheet, ds.Tables[4] );

                OutExcelFileMemoryStream( wk, out bytes );
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// 表体 dt1首行为"1"的列按数字写入
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt"></param>
        /// <param name="firstBodyRow"></param>
        /// <param name="sheet"></param>
        private static bool WriteBody20( DataTable dt1, DataTable dt, int firstBodyRow, ISheet sheet ) {
            // Same body writer as WriteBody19: a column is numeric when dt1 row 0 holds 1 at that
            // index, a cell whose value fails to convert is left as it stands, and every cell on
            // the sheet ends with one shared thin-border style.
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;
                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + firstBodyRow );
                        row.Height = 500;
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            try {
                                if ( dt1.Rows[0][j].ToString() == "1" ) {
                                    cell.SetCellType( CellType.Numeric );
                                    cell.SetCellValue( Convert.ToDouble( dt.Rows[i][j] ) );
                                } else {
                                    cell.SetCellValue( dt.Rows[i][j].ToString() );
                                }
                            } catch {
                            }
                        }
                    }
                    flag = true;
                }

                for ( int i = 0; i <= sheet.LastRowNum; i++ ) {
                    IRow row1 = sheet.GetRow( i );
                    if ( row1 == null ) {
                        continue;
                    }
                    for ( int j = 0; j <= row1.LastCellNum; j++ ) {
                        ICell cell1 = row1.GetCell( j );
                        if ( cell1 == null ) {
                            continue;
                        }
                        cell1.CellStyle = styleBorder;
                    }
                }


                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Address-based header fill identical to WriteHead19; each 序号 address must name a cell
        /// that already exists in the sheet passed in, which here is either sheet 0 or sheet 1.
        /// </summary>
        private static void WriteHead20( ISheet sheet, DataTable dt1 ) {
            int row = 0;
            int col = 0;
            string val;
            string pos;
            for ( int i = 0; i < dt1.Rows.Count; i++ ) {

                pos = dt1.Rows[i]["序号"].ToString();

                GetExcelRowColumn( pos, out row, out col );
                val = dt1.Rows[i]["内容"].ToString();
                ICell cell = sheet.GetRow( row ).GetCell( col );
                cell.SetCellValue( val );
            }
        }


        /// <summary>
        /// only header
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytes"></param>
        /// <param name="fileExtension"></param>
        public static bool WriteExcel_18( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 18 fills header cells only. Tables[0] row 0 gives tablecode for the template
            // lookup, Tables[1] lists addresses and texts, and the template's first sheet is
            // otherwise returned as loaded, other sheets included.
            fileExtension = "xls";
            ISheet sheet = null;
            bytes = null;
            try {

                string tablename = "";
                fileExtension = "xls";
                string templatecode = ds.Tables[0].Rows[0]["tablecode"].ToString();
                byte[] bytesModel;
                SqlServerCmd.SqlCmdExcel.FileSelectBytes( templatecode, out tablename, out fileExtension, out bytesModel );

                IWorkbook wk = GetHSSFWorkbook( bytesModel, fileExtension );

                sheet = wk.GetSheetAt( 0 );

                WriteHead18( sheet, ds.Tables[1] );

                OutExcelFileMemoryStream( wk, out bytes );


                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Same address-based fill as WriteHead19, writing each 内容 as text into the existing cell
        /// named by 序号.
        /// </summary>
        private static void WriteHead18( ISheet sheet, DataTable dt1 ) {
            int row = 0;
            int col = 0;
            string val;
            string pos;
            for ( int i = 0; i < dt1.Rows.Count; i++ ) {

                pos = dt1.Rows[i]["序号"].ToString();

                GetExcelRowColumn( pos, out row, out col );
                val = dt1.Rows[i]["内容"].ToString();
                ICell cell = sheet.GetRow( row ).GetCell( col );
                cell.SetCellValue( val );
            }
        }


        /// <summary>
        /// table1=列宽  table2=表体  table3=图片(base64)
        /// 超过20000行导出xlsx
        /// </summary>
        public static bool WriteExcel_17( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 17 builds a new workbook: Tables[1] column names on row 0, Tables[0] row 0 as
            // column widths, Tables[1] rows as text from row 1, and a base64 image from Tables[2]
            // row 0, column 0 placed below the body. Any exception returns false with bytes null.
            fileExtension = "xls";
            DataTable dt1, dt2, dt3;
            bytes = null;
            try {
                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];
                dt3 = ds.Tables[2];

                int count = dt2.Columns.Count;
                int rowCount = dt2.Rows.Count;

                ISheet sheet;

                // Above 20000 body rows the export uses XSSF and reports xlsx. Both branches
                // otherwise run the same steps; fileExtension is also the value InsertPicToCell
                // uses to choose XSSF or HSSF drawing classes, so it must be set before the
                // picture step.
                if ( rowCount > 20000 ) {
                    XSSFWorkbook xssfWorkbook = new XSSFWorkbook();
                    fileExtension = "xlsx";
                    sheet = xssfWorkbook.CreateSheet( "Sheet1" );

                    IRow row0 = sheet.CreateRow( 0 );
                    for ( int j = 0; j < count; j++ ) {
                        ICell cell = row0.CreateCell( j );
                        cell.SetCellValue( dt2.Columns[j].ColumnName );
                    }

                    // Widths are in 1/256 of a character, so 2560 is ten characters. A value that
                    // cannot convert, or a width row with fewer columns than the header, throws
                    // inside the per-column try and leaves that column at the default width.
                    for ( int i = 0; i < row0.LastCellNum; i++ ) {
                        try {
                            int columnWidth = Convert.ToInt32( dt1.Rows[0][i] );
                            sheet.SetColumnWidth( i, columnWidth );
                        } catch {
                        }
                    }
                    // CreateSheet17 writes the body from row 1 and borders every cell; the picture
                    // step must come after it because the anchor row is taken from the sheet's
                    // last row.
                    CreateSheet17( dt2, sheet );//表体
                    CreateSheet17_InsertPic( dt3, sheet, fileExtension );//插入图片

                    OutExcelFileMemoryStream( xssfWorkbook, out bytes );
                    return true;
                } else {

                    HSSFWorkbook hssfworkbook = new HSSFWorkbook();
                    fileExtension = "xls";
                    sheet = hssfworkbook.CreateSheet( "Sheet1" );

                    ICell cellLast;
                    IRow row0 = sheet.CreateRow( 0 );
                    for ( int j = 0; j < count; j++ ) {
                        cellLast = row0.CreateCell( j );
                        cellLast.SetCellValue( dt2.Columns[j].ColumnName );
                    }

                    for ( int i = 0; i < row0.LastCellNum; i++ ) {
                        try {
                            int columnWidth = Convert.ToInt32( dt1.Rows[0][i] );
                            sheet.SetColumnWidth( i, columnWidth );
                        } catch {
                        }
                    }

                    CreateSheet17( dt2, sheet );//表体
                    CreateSheet17_InsertPic( dt3, sheet, fileExtension );//插入图片

                    OutExcelFileMemoryStream( hssfworkbook, out bytes );
                    return true;
                }


            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Writes each row of dt as text from sheet row 1, leaving row 0 for the names the caller
        /// wrote. It then gives every cell on the sheet, row 0 included, one shared thin-border
        /// style. Returns true only if dt had rows; an exception returns false and skips the rest
        /// of the border pass.
        /// </summary>
        private static bool CreateSheet17( DataTable dt, ISheet sheet ) {
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;

                    int columnCount = dt.Columns.Count;

                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                        }
                    }
                    flag = true;
                }

                for ( int i = 0; i <= sheet.LastRowNum; i++ ) {
                    IRow row1 = sheet.GetRow( i );
                    if ( row1 == null ) {
                        continue;
                    }

                    for ( int j = 0; j <= row1.LastCellNum; j++ ) {
                        ICell cell1 = row1.GetCell( j );
                        if ( cell1 == null ) {
                            continue;
                        }
                        cell1.CellStyle = styleBorder;
                    }

                }
            } catch ( Exception ) {
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Anchors the picture at column 1 of row LastRowNum + 2, leaving one empty row under the
        /// body: with a header row and 10 body rows LastRowNum is 10 and the picture starts at row
        /// 12. An empty image table or text that is not base64 throws to the caller, whose catch
        /// returns false.
        /// </summary>
        private static void CreateSheet17_InsertPic( DataTable dt, ISheet sheet, string fileExtension ) {
            //单元格位置  第一锚点 左上角 第二锚点 右下角
            int col1, row1, col2, row2;
            double scale = 1;

            col1 = 1;
            col2 = col1 + 1;
            row1 = sheet.LastRowNum + 2;
            row2 = row1 + 1;
            //图片base64
            byte[] bytes = Convert.FromBase64String( dt.Rows[0][0].ToString() );
            InsertPicToCell( sheet, bytes, col1, row1, col2, row2, scale, fileExtension );
        }
        /// <summary>
        /// 制程检验记录表
        /// table1=excel列宽
        /// table2=表体
        /// table3=图片(base64)
        /// </summary>
        public static bool WriteExcel_16( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 16 is the xls-only form of report 17: a new workbook with header names from
            // Tables[1], widths from Tables[0] row 0, a text body, and the base64 image from
            // Tables[2] below it. fileExtension stays xls, so InsertPicToCell takes the HSSF
            // drawing path.
            fileExtension = "xls";
            DataTable dt1, dt2, dt3;
            ISheet sheet = null;
            IWorkbook wk = new HSSFWorkbook();
            bytes = null;
            try {

                sheet = wk.CreateSheet( "Sheet1" );

                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];
                dt3 = ds.Tables[2];

                int count = dt2.Columns.Count;

                ICell cell;
                IRow row0 = sheet.CreateRow( 0 );
                for ( int j = 0; j < count; j++ ) {
                    cell = row0.CreateCell( j );
                    cell.SetCellValue( dt2.Columns[j].ColumnName );
                }



                for ( int i = 0; i < row0.LastCellNum; i++ ) {
                    try {
                        int columnWidth = Convert.ToInt32( dt1.Rows[0][i] );
                        sheet.SetColumnWidth( i, columnWidth );
                    } catch {
                    }
                }

                CreateSheet16( dt2, sheet );
                CreateSheet16_InsertPic( dt3, sheet, fileExtension );
                OutExcelFileMemoryStream( wk, out bytes );
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Same text body from row 1 and whole-sheet border pass as CreateSheet17; returns true
        /// only when dt had rows.
        /// </summary>
        private static bool CreateSheet16( DataTable dt, ISheet sheet ) {
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;

                    int columnCount = dt.Columns.Count;

                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                        }
                    }
                    flag = true;
                }

                for ( int i = 0; i <= sheet.LastRowNum; i++ ) {
                    IRow row1 = sheet.GetRow( i );
                    if ( row1 == null ) {
                        continue;
                    }

                    for ( int j = 0; j <= row1.LastCellNum; j++ ) {
                        ICell cell1 = row1.GetCell( j );
                        if ( cell1 == null ) {
                            continue;
                        }
                        cell1.CellStyle = styleBorder;
                    }

                }
            } catch ( Exception ) {
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Same placement as CreateSheet17_InsertPic: anchored at column 1, one blank row below the
        /// last sheet row.
        /// </summary>
        private static void CreateSheet16_InsertPic( DataTable dt, ISheet sheet, string fileExtension ) {
            //单元格位置  第一锚点 左上角 第二锚点 右下角
            int col1, row1, col2, row2;
            double scale = 1;

            col1 = 1;
            col2 = col1 + 1;
            row1 = sheet.LastRowNum + 2;
            row2 = row1 + 1;
            //图片base64
            byte[] bytes = Convert.FromBase64String( dt.Rows[0][0].ToString() );
            InsertPicToCell( sheet, bytes, col1, row1, col2, row2, scale, fileExtension );
        }

        /// <summary>
        /// Adds the bytes to the workbook's picture list as JPEG, whatever format they hold, and
        /// draws them on the sheet with XSSF or HSSF classes chosen by fileExtension; the casts
        /// need the sheet to match that type. MoveDontResize keeps the picture's size when
        /// surrounding rows or columns change, and Resize sets the picture to the image's own size
        /// from the top-left anchor, so col2 and row2 only seed the anchor.
        /// </summary>
        private static void InsertPicToCell( ISheet sheet, byte[] bytes, int col1, int row1, int col2, int row2, double scale, string fileExtension ) {
            try {
                int pictureIdx = sheet.Workbook.AddPicture( bytes, PictureType.JPEG );
                if ( fileExtension == "xlsx" ) {
                    XSSFDrawing patriarch = (XSSFDrawing)sheet.CreateDrawingPatriarch();
                    XSSFClientAnchor anchor = new XSSFClientAnchor( 0, 0, 0, 0, col1, row1, col2, row2 );
                    anchor.AnchorType = AnchorType.MoveDontResize;
                    XSSFPicture pict = (XSSFPicture)patriarch.CreatePicture( anchor, pictureIdx );
                    pict.Resize();
                } else {
                    HSSFPatriarch patriarch = (HSSFPatriarch)sheet.CreateDrawingPatriarch();
                    HSSFClientAnchor anchor = new HSSFClientAnchor( 0, 0, 0, 0, col1, row1, col2, row2 );
                    anchor.AnchorType = AnchorType.MoveDontResize;
                    HSSFPicture pict = (HSSFPicture)patriarch.CreatePicture( anchor, pictureIdx );
                    pict.Resize();
                }
            } catch ( Exception ) {
                // Exceptions from the picture calls reach the caller, where the report's catch
                // turns them into a false result.
                throw;
            }
        }

        public void Resize( double scale ) {
        }
        public void Resize() {
        }

        #region 制程检验记录表继续修改 20201017

        /// <summary>
        /// 数据表格 dt1首行为"1"的列按数字写入
        /// table1=列宽 table2=数值列标识 table3=表体
        /// </summary>
        public static bool WriteExcel_15( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 15: Tables[0] row 0 gives widths, Tables[1] gives the header names and, in
            // its row 0, the numeric-column flags, and Tables[2] is the body. Because one table
            // supplies both names and flags, its columns must line up one for one with the body's
            // columns.
            fileExtension = "xls";
            DataTable dt1, dt2, dt3;
            ISheet sheet = null;
            IWorkbook wk = new HSSFWorkbook();
            bytes = null;
            try {
                sheet = wk.CreateSheet( "Sheet1" );
                sheet.DefaultRowHeight = 500;
                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];
                dt3 = ds.Tables[2];

                ICell cell;

                //获取dt2中的列数   
                int count = dt2.Columns.Count;

                //创建第1行
                IRow row00 = sheet.CreateRow( 0 );

                //把dt2的列名加进去
                for ( int j = 0; j < count; j++ ) {
                    cell = row00.CreateCell( j );
                    cell.SetCellValue( dt2.Columns[j].ColumnName );
                }
                for ( int i = 0; i < row00.LastCellNum; i++ ) {
                    try {
                        int columnWidth = Convert.ToInt32( dt1.Rows[0][i] );
                        sheet.SetColumnWidth( i, columnWidth );
                    } catch {
                    }
                }

                // dt2 goes in as the flags table and dt3 as the body, matching CreateSheet15's
                // parameter order; the default height of 500 twips set above applies to the body
                // rows.
                CreateSheet15( dt2, dt3, sheet );


                OutExcelFileMemoryStream( wk, out bytes );
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// dt1 row 0 marks numeric columns with "1"; dt holds the body. A failed conversion leaves
        /// 0 in that one cell.
        /// </summary>
        private static bool CreateSheet15( DataTable dt1, DataTable dt, ISheet sheet ) {
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;

                    int columnCount = dt.Columns.Count;

                    // Body rows start at sheet row 1 under the names written by WriteExcel_15.
                    // Column j of the body is checked against column j of the flags row, and
                    // non-flagged values are written with ToString.
                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            try {
                                if ( dt1.Rows[0][j].ToString() == "1" ) {
                                    cell.SetCellType( CellType.Numeric );

                                    cell.SetCellValue( Convert.ToDouble( dt.Rows[i][j] ) );
                                } else {
                                    cell.SetCellValue( dt.Rows[i][j].ToString() );
                                }
                            } catch {
                            }
                        }
                    }
                    flag = true;
                }

                // Every cell, header row included, gets one shared thin-border style; an exception
                // before or during this pass returns false and leaves later cells unstyled.
                for ( int i = 0; i <= sheet.LastRowNum; i++ ) {
                    IRow row1 = sheet.GetRow( i );
                    if ( row1 == null ) {
                        continue;
                    }

                    for ( int j = 0; j <= row1.LastCellNum; j++ ) {
                        ICell cell1 = row1.GetCell( j );
                        if ( cell1 == null ) {
                            continue;
                        }
                        cell1.CellStyle = styleBorder;
                    }

                }
            } catch ( Exception ) {
                return false;
            }
            return flag;
        }

        #endregion



        /// <summary>
        /// 正常记录单 工序列号放在第一列
        /// </summary>
        public static void WriteExcel_09( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 09: Tables[0] may name the join column in a keyword column (default 序号);
            // Tables[1] row 0 gives widths; Tables[2] holds master rows and Tables[3] detail rows
            // sharing the join value. Failures are swallowed, leaving bytesFile null.
            string keyword = "序号";
            DataTable dt1;
            ISheet sheet;
            DataTable dt2, dt3, dt4;
            int firstBodyRow;
            IRow row = null;
            ICell cell = null;
            IWorkbook wk = new HSSFWorkbook();

            fileExtension = "xls";
            bytesFile = null;
            try {

                //创建sheet
                sheet = wk.CreateSheet( "Sheet1" );

                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];
                dt3 = ds.Tables[2];
                dt4 = ds.Tables[3];
                if ( dt1.Columns.Contains( "keyword" ) ) {
                    keyword = dt1.Rows[0]["keyword"].ToString();
                }

                row = sheet.CreateRow( 0 );

                if ( dt3 != null && dt3.Rows.Count > 0 ) {
                    for ( int j = 0; j < dt3.Columns.Count; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt3.Columns[j].ColumnName );
                    }
                }
                // Detail column 0 is the join column and is not shown. Detail columns 1 onward
                // follow the master columns at index j + masterColumns - 1: with 3 master columns
                // and 4 detail columns, detail columns 1 to 3 land in sheet columns 3 to 5. Each
                // block is written only when its table has rows.
                if ( dt4 != null && dt4.Rows.Count > 0 ) {
                    for ( int j = 1; j < dt4.Columns.Count; j++ ) {
                        cell = row.CreateCell( j + dt3.Columns.Count - 1 );
                        cell.SetCellValue( dt4.Columns[j].ColumnName );
                    }
                }
                // Widths come from Tables[1] row 0 by position across every header cell; a missing
                // or non-numeric width leaves that column at the default.
                for ( int i = 0; i < row.LastCellNum; i++ ) {
                    try {
                        int columnWidth = Convert.ToInt32( dt2.Rows[0][i] );
                        sheet.SetColumnWidth( i, columnWidth );
                    } catch {
                    }
                }

                firstBodyRow = 1;

                WriteBody_09( sheet, dt3, dt4, firstBodyRow, keyword );


                OutExcelFileMemoryStream( wk, out bytesFile );
            } catch {

            }

        }
        /// <summary>
        /// 正常记录单 工序列号放在第一列
        /// </summary>
        private static void WriteBody_09( ISheet sheet, DataTable dt2, DataTable dt3, int firstBodyRow, string keyword ) {

            // Lays out each master row of dt2 with its matching dt3 rows beneath. A master row
            // takes as many sheet rows as it has details, at least one; detail values go right of
            // the master columns, and master columns are merged down across the detail rows with
            // the text in the top cell. j is the next free sheet row and k the first row of the
            // current block.
            ICellStyle styleBorder = GetBorderStyle_Thin( sheet );

            int cellIndex = 0;

            string snno;
            DataRow[] drs;

            string itemText;
            int rowIndex;
            int conIndex;

            int j;
            int k;
            IRow projectHeadRow;
            ICell cellLast;

            //合并单元格集合
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );

            // GetMergeCell reads row firstBodyRow - 1, the header row that WriteExcel_09 writes on
            // a new sheet without merged regions, so every lookup in hs_Range gives null and the
            // single-column paths are the ones taken.
            j = firstBodyRow;
            bool flag;
            for ( int k0 = 0; k0 < dt2.Rows.Count; k0++ ) {
                // An exception in one master row is dropped and the loop goes on to the next; rows
                // already created for it stay on the sheet, and j keeps the value it had reached.
                try {
                    flag = false;
                    k = j;
                    //序号
                    snno = dt2.Rows[k0][keyword].ToString();
                    //找到dt3中的对应行的数据
                    drs = null;
                    // The join value is quoted with its single quotes doubled, so the filter
                    // compares it as text. When the detail table lacks the keyword column, drs
                    // stays null and the master row gets a single row of its own.
                    if ( dt3.Columns.Contains( keyword ) ) {
                        drs = dt3.Select( keyword + "='" + snno.Replace( "'", "''" ) + "'" );
                    }
                    if ( drs != null ) {
                        if ( drs.Length > 0 ) {
                            flag = true;
                            // Each matching detail row becomes one sheet row. Master cells are
                            // created empty first so every row of the block has cells there for
                            // the merge and border passes, then detail columns 1 onward are
                            // written through CreateCellRight09.
                            for ( int t = 0; t < drs.Length; t++ ) {
                                //重置cell位置
                                cellIndex = 0;

                                rowIndex = j;

                                //dt3新增行
                                projectHeadRow = sheet.CreateRow( rowIndex );
                                //初始化行
                                for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                                    cellLast = projectHeadRow.CreateCell( i0 );
                                }
                                for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                                    itemText = drs[t][i0].ToString();
                                    conIndex = i0 + dt2.Columns.Count - 1;
                                    CreateCellRight09( projectHeadRow, hs_Range, itemText, rowIndex, conIndex, j, ref cellIndex );
                                }
                                j++;
                            }

                        } else {
                            // A master row without details still takes one sheet row, with empty
                            // cells across both master and detail columns so the border pass
                            // frames the full width.
                            flag = false;
                            cellIndex = 0;

                            rowIndex = j;

                            projectHeadRow = sheet.CreateRow( rowIndex );
                            //初始化行
                            for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                                cellLast = projectHeadRow.CreateCell( i0 );
                            }
                            for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                                conIndex = i0 + dt2.Columns.Count - 1;
                                cellLast = projectHeadRow.CreateCell( conIndex );
                            }
                            j++;
                        }
                    } else {
                        // Without the keyword column in the detail table, the row holds master
                        // cells only and nothing right of them.
                        flag = false;
                        cellIndex = 0;

                        rowIndex = j;

                        projectHeadRow = sheet.CreateRow( rowIndex );
                        //初始化行
                        for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                            cellLast = projectHeadRow.CreateCell( i0 );
                        }
                        j++;
                    }

                    int dtcolnum = 0;
                    if ( drs != null ) {
                        dtcolnum = drs.Length;
                    }
                    cellIndex = 0;

                    for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                        if ( flag ) {
                            projectHeadRow = sheet.GetRow( k );
                            // With more than one detail row, master column i0 is merged from row k
                            // down to k + dtcolnum - 1. A master row with 3 details starting at
                            // row 4 merges rows 4 to 6, and the next master row starts at row 7.
                            if ( dtcolnum > 1 ) {
                                conIndex = i0;

                                CellRangeAddress cellAddresses1 = (CellRangeAddress)hs_Range[conIndex];
                                if ( cellAddresses1 != null ) {

                                    int firstRow1 = cellAddresses1.FirstRow + k + 1;
                                    int lastRow1 = cellAddresses1.LastRow + k + 1 + dtcolnum;
                                    int firstCol1 = cellAddresses1.FirstColumn;
                                    int lastCol1 = cellAddresses1.LastColumn;

                                    projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                                } else {

                                    int firstRow1 = k;
                                    int lastRow1 = k + dtcolnum - 1;
                                    int firstCol1 = conIndex;
                                    int lastCol1 = conIndex;
                                    try {
                                        projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                                    } catch {

                                    }
                                }
                            }

                            // The master text goes only in the top row of the block; cells below
                            // are recreated empty, and a merged area displays only its top-left
                            // value.
                            itemText = dt2.Rows[k0][i0].ToString();
                            for ( int t = 0; t < dtcolnum; t++ ) {
                                projectHeadRow = sheet.GetRow( t + k );
                                cellLast = projectHeadRow.CreateCell( i0 );
                                if ( t == 0 ) {
                                    cellLast.SetCellValue( itemText );
                                }

                            }


                        } else {
                            // Without details the master values go straight into the single row
                            // created above for this master row.
                            projectHeadRow = sheet.GetRow( k );
                            cellLast = projectHeadRow.CreateCell( i0 );
                            itemText = dt2.Rows[k0][i0].ToString();
                            cellLast.SetCellValue( itemText );
                        }
                    }
                } catch ( Exception ) {
                }
            }

            //设定边框
            for ( int i0 = 0; i0 <= sheet.LastRowNum; i0++ ) {
                IRow row1 = sheet.GetRow( i0 );

                if ( row1 == null ) {
                    continue;
                }

                for ( int i1 = 0; i1 <= row1.LastCellNum; i1++ ) {
                    ICell cell1 = row1.GetCell( i1 );
                    if ( cell1 == null ) {
                        continue;
                    }
                    cell1.CellStyle = styleBorder;
                }

            }

        }



        /// <summary>
        /// 09
        /// </summary>
        /// <param name="row"></param>
        /// <param name="hs_Range"></param>
        /// <param name="itemText"></param>
        /// <param name="conIndex">序号列位置</param>
        /// <param name="cellIndex"></param>
        private static void CreateCellRight09( IRow row, Hashtable hs_Range, string itemText, int rowIndex, int conIndex, int rangeLastRow, ref int cellIndex ) {
            // Writes one detail value into the row. When hs_Range has a merged range for conIndex,
            // the text goes into the range's first column, cells are created across the range and
            // a merged region is added; otherwise the text goes to column conIndex.
            CellRangeAddress cellAddresses = null;
            ICell cellLast;

            if ( hs_Range[conIndex] != null ) {
                cellIndex = 1;
                cellAddresses = (CellRangeAddress)hs_Range[conIndex];

                for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {
                    if ( i == cellAddresses.FirstColumn ) {
                        cellLast = row.CreateCell( cellAddresses.FirstColumn );
                        cellLast.SetCellValue( itemText );
                    } else {
                        cellLast = row.CreateCell( i );
                    }
                }
                //合并并移动
                row.Sheet.AddMergedRegion( new CellRangeAddress(
                    cellAddresses.FirstRow + rowIndex + 1, cellAddresses.LastRow + rowIndex + 1 + rangeLastRow,
                    cellAddresses.FirstColumn, cellAddresses.LastColumn ) );//合并单元格
            } else {
                if ( cellAddresses == null ) {
                    cellLast = row.CreateCell( conIndex );
                    cellLast.SetCellValue( itemText );

                } else {
                    cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                    cellLast.SetCellValue( itemText );
                    cellIndex = cellIndex + 1;
                }
            }
        }
        /// <summary>
        /// 数据库生产日报表 20200106
        /// </summary>
        public static bool WriteExcel_08( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 08: a new sheet with Tables[1] column names on row 0, widths from Tables[0]
            // row 0, and Tables[1] rows as text below, all at a 500-twip (25-point) default
            // height.
            fileExtension = "xls";
            DataTable dt1, dt;
            ISheet sheet = null;
            IWorkbook wk = new HSSFWorkbook();
            bytes = null;
            try {
                sheet = wk.CreateSheet( "Sheet1" );
                sheet.DefaultRowHeight = 500;
                dt1 = ds.Tables[0];
                dt = ds.Tables[1];


                ICell cell;

                //获取dt中的列数   
                int count = dt.Columns.Count;

                //创建第1行
                IRow row0 = sheet.CreateRow( 0 );

                //把dt的列名加进去
                for ( int j = 0; j < count; j++ ) {
                    cell = row0.CreateCell( j );
                    cell.SetCellValue( dt.Columns[j].ColumnName );
                }
                for ( int i = 0; i < row0.LastCellNum; i++ ) {
                    try {
                        int columnWidth = Convert.ToInt32( dt1.Rows[0][i] );
                        sheet.SetColumnWidth( i, columnWidth );
                    } catch {
                    }
                }

                CreateSheet08( dt, sheet );


                OutExcelFileMemoryStream( wk, out bytes );
                return true;
            } catch {
                return false;
            }
        }


        /// <summary>
        /// Same text body from row 1 and whole-sheet border pass as CreateSheet17; returns true
        /// only when dt had rows.
        /// </summary>
        private static bool CreateSheet08( DataTable dt, ISheet sheet ) {
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;

                    int columnCount = dt.Columns.Count;

                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                        }
                    }
                    flag = true;
                }
                for ( int i = 0; i <= sheet.LastRowNum; i++ ) {
                    IRow row1 = sheet.GetRow( i );
                    if ( row1 == null ) {
                        continue;
                    }

                    for ( int j = 0; j <= row1.LastCellNum; j++ ) {
                        ICell cell1 = row1.GetCell( j );
                        if ( cell1 == null ) {
                            continue;
                        }
                        cell1.CellStyle = styleBorder;
                    }

                }
            } catch ( Exception ) {
                return false;
            }
            return flag;
        }
        /// <summary>
        /// 模块化数据表格
        /// </summary>
        public static void WriteExcel_01( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 01 turns a plain value table into labelled columns: the template code from
            // Tables[0] (default 00) selects label and property pairs, Tables[1] supplies values
            // keyed by property name, and WriteExcel_00 writes the result as one simple sheet.
            // Errors are swallowed, leaving bytesFile null.
            bytesFile = null;
            fileExtension = "xls";
            try {
                DataTable dt_prop, dtModularData;
                string tableCode;
                GetTableCode( ds, out tableCode );
                dt_prop = ds.Tables[1];
                GetModularDataByTableCode( tableCode, dt_prop, out dtModularData );
                DataSet dsExcel = new DataSet();
                dsExcel.Tables.Add( dtModularData );
                WriteExcel_00( dsExcel, out bytesFile, out fileExtension );

            } catch {

            }
        }



        /// <summary>
        /// 加工工序报表
        /// </summary>
        public static void WriteExcel_07( DataSet ds, out byte[] bytesFile, out string fileExtension ) {

            // Report 07 works like report 09 with the join column fixed to 序号 and header cells
            // styled as written. Tables[0] row 0 gives widths, Tables[1] master rows, Tables[2]
            // detail rows. There is no try here, so exceptions outside the body writer reach the
            // caller.
            ISheet sheet;
            DataTable dt1, dt2, dt3;
            IWorkbook wk = new HSSFWorkbook();

            fileExtension = "xls";
            bytesFile = null;

            sheet = wk.CreateSheet( "Sheet1" );

            IRow row = null;
            ICell cell = null;
            dt1 = ds.Tables[0];
            dt2 = ds.Tables[1];
            dt3 = ds.Tables[2];

            ICellStyle styleBorder = GetBorderStyle_Thin( sheet );

            row = sheet.CreateRow( 0 );
            if ( dt2 != null && dt2.Rows.Count > 0 ) {
                for ( int j = 0; j < dt2.Columns.Count; j++ ) {
                    cell = row.CreateCell( j );
                    cell.SetCellValue( dt2.Columns[j].ColumnName );
                    cell.CellStyle = styleBorder;
                }
            }
            // Detail column 0 (序号) is not shown; detail columns 1 onward follow the master
            // columns, placed at j + masterColumns - 1.
            if ( dt3 != null && dt3.Rows.Count > 0 ) {
                for ( int j = 1; j < dt3.Columns.Count; j++ ) {
                    cell = row.CreateCell( j + dt2.Columns.Count - 1 );
                    cell.SetCellValue( dt3.Columns[j].ColumnName );
                    cell.CellStyle = styleBorder;
                }
            }

            //设置列宽
            for ( int i = 0; i < row.LastCellNum; i++ ) {
                try {
                    int columnWidth = Convert.ToInt32( dt1.Rows[0][i] );
                    sheet.SetColumnWidth( i, columnWidth );
                } catch {
                }
            }

            int firstBodyRow = 1;

            WriteBody_07( sheet, dt2, dt3, firstBodyRow );


            OutExcelFileMemoryStream( wk, out bytesFile );
        }
        /// <summary>
        /// Master/detail layout shared with WriteBody_09: each master row spans its detail rows,
        /// detail values sit right of the master columns, and master columns merge vertically with
        /// the text on top. An exception in one master row is dropped and the next master row
        /// continues from the current j.
        /// </summary>
        private static void WriteBody_07( ISheet sheet, DataTable dt2, DataTable dt3, int firstBodyRow ) {

            //设置通用样式
            ICellStyle styleBorder = GetBorderStyle_Thin( sheet );

            int sum = 0;

            string snno;
            DataRow[] drs;

            string itemText;
            int rowIndex;
            int conIndex;

            int j;
            int k;
            IRow projectHeadRow;
            ICell cellLast;

            //合并单元格集合
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );

            j = firstBodyRow;
            bool flag;
            for ( int k0 = 0; k0 < dt2.Rows.Count; k0++ ) {
                try {
                    flag = false;
                    k = j;
                    //序号
                    snno = dt2.Rows[k0]["序号"].ToString();
                    //找到dt3中的对应行的数据
                    drs = null;
                    // Details are looked up only when the detail table has a 序号 column; otherwise
                    // each master row gets one row of master cells, and the filter compares 序号
                    // with the master's value as written.
                    if ( dt3.Columns.Contains( "序号" ) ) {
                        //筛选出序号snno对应多项目
                        drs = dt3.Select( "序号=" + snno );
                    }
                    if ( drs != null ) {
                        if ( drs.Length > 0 ) {
                            flag = true;
                            // Each detail row becomes one sheet row; sum is reset per row and
                            // passed by reference to CreateCellRight07 as its column cursor.
                            for ( int t = 0; t < drs.Length; t++ ) {
                                //重置cell位置
                                sum = 0;

                                rowIndex = j;

                                //dt3新增行
                                projectHeadRow = sheet.CreateRow( rowIndex );
                                //初始化行
                                for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                                    cellLast = projectHeadRow.CreateCell( i0 );
                                }
                                for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                                    itemText = drs[t][i0].ToString();
                                    conIndex = i0 + dt2.Columns.Count - 1;
                                    CreateCellRight07( projectHeadRow, hs_Range, itemText, rowIndex, conIndex, j, ref sum );
                                }
                                //创建下行
                                j++;
                            }

                        } else {
                            flag = false;
                            sum = 0;

                            rowIndex = j;

                            projectHeadRow = sheet.CreateRow( rowIndex );
                            //初始化行
                            for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                                cellLast = projectHeadRow.CreateCell( i0 );
                            }
                            for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                                conIndex = i0 + dt2.Columns.Count - 1;
                                cellLast = projectHeadRow.CreateCell( conIndex );
                            }
                            //创建下行
                            j++;
                        }
                    } else {
                        flag = false;
                        sum = 0;

                        rowIndex = j;

                        projectHeadRow = sheet.CreateRow( rowIndex );
                        //初始化行
                        for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                            cellLast = projectHeadRow.CreateCell( i0 );
                        }
                        //创建下行
                        j++;
                    }

                    int dtcolnum = 0;
                    if ( drs != null ) {
                        dtcolnum = drs.Length;
                    }
                    sum = 0;
                    //构建dt2表格
                    for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                        if ( flag ) {
                            projectHeadRow = sheet.GetRow( k );

                            // A vertical merge of master column i0 is needed only when the block
                            // has two or more detail rows; a single-detail block is one row
                            // already.
                            if ( dtcolnum > 1 ) {
                                conIndex = i0;

                                CellRangeAddress cellAddresses1 = (CellRangeAddress)hs_Range[conIndex];
                                if ( cellAddresses1 != null ) {

                                    //dt2高度合并
                                    int firstRow1 = cellAddresses1.FirstRow + k + 1;
                                    int lastRow1 = cellAddresses1.LastRow + k + 1 + dtcolnum;
                                    int firstCol1 = cellAddresses1.FirstColumn;
                                    int lastCol1 = cellAddresses1.LastColumn;

                                    projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格

                                } else {

                                    int firstRow1 = k;
                                    int lastRow1 = k + dtcolnum - 1;
                                    int firstCol1 = conIndex;
                                    int lastCol1 = conIndex;
                                    try {
                                        projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                                    } catch {

                                    }
                                }
                            }

                            // Master text goes in the block's top row only; the lower cells are
                            // recreated empty so the merged area shows a single value.
                            itemText = dt2.Rows[k0][i0].ToString();
                            for ( int t = 0; t < dtcolnum; t++ ) {
                                projectHeadRow = sheet.GetRow( t + k );
                                cellLast = projectHeadRow.CreateCell( i0 );
                                if ( t == 0 ) {
                                    cellLast.SetCellValue( itemText );
                                }

                            }


                        } else {
                            projectHeadRow = sheet.GetRow( k );
                            cellLast = projectHeadRow.CreateCell( i0 );
                            itemText = dt2.Rows[k0][i0].ToString();
                            cellLast.SetCellValue( itemText );
                        }
                    }

                } catch ( Exception ) {
                }
            }

            // Every existing cell on the sheet gets the shared thin-border style, including master
            // cells recreated above without a style.
            for ( int i0 = 0; i0 <= sheet.LastRowNum; i0++ ) {
                IRow row1 = sheet.GetRow( i0 );

                if ( row1 == null ) {
                    continue;
                }

                for ( int i1 = 0; i1 <= row1.LastCellNum; i1++ ) {
                    ICell cell1 = row1.GetCell( i1 );
                    if ( cell1 == null ) {
                        continue;
                    }
                    cell1.CellStyle = styleBorder;
                }

            }

        }

        private static void SetCellStyle( ISheet sheet ) {
            ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
            for ( int k = 0; k <= sheet.LastRowNum; k++ ) {
                IRow row = sheet.GetRow( k );
                if ( row == null ) {
                    continue;
                }

                for ( int cellIndex = 0; cellIndex <= row.LastCellNum; cellIndex++ ) {
                    if ( row.GetCell( cellIndex ) == null ) {
                        continue;
                    }
                    row.GetCell( cellIndex ).CellStyle = styleBorder;
                }
            }

        }
        /// <summary>
        /// 07
        /// </summary>
        /// <param name="row"></param>
        /// <param name="hs_Range"></param>
        /// <param name="itemText"></param>
        /// <param name="conIndex">序号列位置</param>
        /// <param name="cellIndex"></param>
        private static void CreateCellRight07( IRow row, Hashtable hs_Range, string itemText, int rowIndex, int conIndex, int rangeLastRow, ref int cellIndex ) {
            // Detail value writer used by WriteBody_07. With a merged header range at conIndex the
            // text goes into the range's first column, cells are created across it and a merged
            // region is added; otherwise the text goes to column conIndex.
            CellRangeAddress cellAddresses = null;
            ICell cellLast;

            if ( hs_Range[conIndex] != null ) {
                cellIndex = 1;
                cellAddresses = (CellRangeAddress)hs_Range[conIndex];


                for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {
                    if ( i == cellAddresses.FirstColumn ) {
                        cellLast = row.CreateCell( cellAddresses.FirstColumn );
                        cellLast.SetCellValue( itemText );
                    } else {
                        cellLast = row.CreateCell( i );
                    }
                }

                row.Sheet.AddMergedRegion( new CellRangeAddress(
                    cellAddresses.FirstRow + rowIndex + 1, cellAddresses.LastRow + rowIndex + 1 + rangeLastRow,
                    cellAddresses.FirstColumn, cellAddresses.LastColumn ) );//合并单元格
            } else {
                if ( cellAddresses == null ) {
                    cellLast = row.CreateCell( conIndex );
                    cellLast.SetCellValue( itemText );
                } else {
                    cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                    cellLast.SetCellValue( itemText );
                    cellIndex = cellIndex + 1;
                }
            }
        }
        /// <summary>
        /// Template report 1001 with a connection selector. Tables[0] row 0 gives templatecode,
        /// firstBodyRow and ishasbottom, connType is passed on to the template lookup, and the
        /// filled workbook comes back in bytesFile, which stays null if anything throws.
        /// </summary>
        public static void WriteExcel_1001( string connType, DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            int isHasBottom = 0;//表体底部后是否还有数据
            int firstBodyRow = 0;//表体第一行 是空出的要填充数据的行
            string tableName = "";
            fileExtension = "xls";
            string templatecode = "00";
            try {
                templatecode = ds.Tables[0].Rows[0]["templatecode"].ToString();
                firstBodyRow = Convert.ToInt32( ds.Tables[0].Rows[0]["firstBodyRow"] );
                isHasBottom = Convert.ToInt32( ds.Tables[0].Rows[0]["ishasbottom"] );
                byte[] bytesModel;
                SqlServerCmd.SqlCmdExcel.FileSelectBytes( connType, templatecode, out tableName, out fileExtension, out bytesModel );
                WriteExcel_1001( bytesModel, fileExtension, firstBodyRow, isHasBottom, ds, out bytesFile );
            } catch {

            }
        }
        /// <summary>
        /// 导出 ds-报表code，body，table  fileExtension-xls，bytes
        /// 服务端模板不用再传入 20191213 
        /// </summary>
        public static void WriteExcel_1001( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Same as the connType overload but with the template lookup that takes no connection
            // selector.
            bytesFile = null;
            int isHasBottom = 0;//表体底部后是否还有数据
            int firstBodyRow = 0;//表体第一行 是空出的要填充数据的行
            string tableName = "";
            fileExtension = "xls";
            string templatecode = "00";

            try {
                templatecode = ds.Tables[0].Rows[0]["templatecode"].ToString();
                firstBodyRow = Convert.ToInt32( ds.Tables[0].Rows[0]["firstBodyRow"] );
                isHasBottom = Convert.ToInt32( ds.Tables[0].Rows[0]["ishasbottom"] );
                byte[] bytesModel;
                SqlServerCmd.SqlCmdExcel.FileSelectBytes( templatecode, out tableName, out fileExtension, out bytesModel );
                WriteExcel_1001( bytesModel, fileExtension, firstBodyRow, isHasBottom, ds, out bytesFile );
            } catch {

            }
        }
        /// <summary>
        /// 导出 ds-报表code，body，table  fileExtension-xls，bytes
        /// </summary>
        public static void WriteExcel_1001( byte[] bytes, string fileExtension, int firstBodyRow, int ishasbottom, DataSet ds, out byte[] bytesOut ) {
            // Loads the template bytes, fills sheet 0 through WriteExcel1001 and serializes.
            // GetHSSFWorkbook gives null for an extension other than xls or xlsx, and
            // WriteExcel1001 then throws out of this method on the first sheet access.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            WriteExcel1001( ref wk, ds, firstBodyRow, ishasbottom );
            OutExcelFileMemoryStream( wk, out bytesOut );
        }

        private static void WriteExcel1001( ref IWorkbook wk, DataSet ds, int firstBodyRow, int ishasbottom ) {
            // Chooses the layout by table count. Two tables means body only, from Tables[1]; three
            // means an address-based header from Tables[1], an optional footer shift, then the
            // body from Tables[2]. Any other count leaves the template unchanged. Exceptions are
            // dropped here, so a partly filled workbook is still serialized.
            ISheet sheet = wk.GetSheetAt( 0 );
            try {
                switch ( ds.Tables.Count ) {
                    case 2:
                        WriteBody( sheet, ds.Tables[1], firstBodyRow );
                        break;
                    case 3:
                        WriteHead1001( sheet, ds.Tables[1] );
                        if ( ishasbottom != 0 ) {
                            // The shift moves rows from firstBodyRow down by the body's row count
                            // before WriteBody creates rows there, so template rows below the body
                            // end up after it.
                            sheet.ShiftRows( firstBodyRow, sheet.LastRowNum, ds.Tables[2].Rows.Count, true, true );
                        }
                        WriteBody( sheet, ds.Tables[2], firstBodyRow );
                        break;
                }
            } catch {

            }

        }

        /// <summary>
        /// Address-based header fill, as in WriteHead19; each 序号 address must name a cell that
        /// exists in sheet 0.
        /// </summary>
        private static void WriteHead1001( ISheet sheet, DataTable dt1 ) {
            int row = 0;
            int col = 0;
            string val;
            string pos;
            for ( int i = 0; i < dt1.Rows.Count; i++ ) {

                pos = dt1.Rows[i]["序号"].ToString();

                GetExcelRowColumn( pos, out row, out col );
                val = dt1.Rows[i]["内容"].ToString();
                ICell cell = sheet.GetRow( row ).GetCell( col );
                cell.SetCellValue( val );
            }
        }

        /// <summary>
        /// 标题-副标题-数据表格
        /// </summary>
        public static void WriteExcel_14( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 14 wraps DataTableToExcel_14 and sets fileExtension to xls; its bool result
            // is not passed on, so a failure shows only as null bytes.
            bytesFile = null;
            fileExtension = "xls";
            DataTableToExcel_14( ds, out bytesFile );
        }

        /// <summary>
        /// -标题-副标题-数据表格 table3为列宽 table4为数据
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool DataTableToExcel_14( DataSet ds, out byte[] bytes ) {
            // Builds a title row, a subtitle row and a table. Tables[0] and Tables[1] give the
            // title and subtitle in row 0, column 0; Tables[2] row 0 gives widths; Tables[3] is
            // the data. Rows 0 and 1 are merged across the data's column count, and the table
            // starts at row 2.
            bytes = null;
            try {
                DataTable dt1, dt2, dt3, dt4;

                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];
                dt3 = ds.Tables[2];
                dt4 = ds.Tables[3];
                string tablename1 = dt1.Rows[0][0].ToString();
                string tablename2 = dt2.Rows[0][0].ToString();
                int columnCount = dt4.Columns.Count;

                IWorkbook wbook = new HSSFWorkbook();

                ISheet sheet1 = wbook.CreateSheet( "Sheet1" );
                sheet1.DefaultRowHeight = 500;

                //标题样式
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet1 );

                //副标题样式
                ICellStyle styleBorder1 = GetBorderStyle_Thin( sheet1 );

                ICell cell;

                //创建第一行
                IRow rowt = sheet1.CreateRow( 0 );
                rowt.HeightInPoints = 22;

                IFont font = wbook.CreateFont();
                // FontHeight is in twentieths of a point: 289 is about 14.5 points for the title,
                // and 14 * 14 = 196 is 9.8 points for the subtitle.
                font.FontHeight = 289;
                styleBorder.SetFont( font );

                for ( int j = 0; j < columnCount; j++ ) {
                    cell = rowt.CreateCell( j );
                    if ( j == 0 ) {
                        cell.SetCellValue( tablename1 );
                    }
                }

                // The merge spans columns 0 to columnCount - 1, so a four-column data table merges
                // A1:D1; the subtitle merge below does the same on row 1.
                sheet1.AddMergedRegion( new CellRangeAddress( 0, 0, 0, columnCount - 1 ) );

                //创建第二行
                rowt = sheet1.CreateRow( 1 );
                rowt.HeightInPoints = 17;
                font = wbook.CreateFont();
                font.FontHeight = 14 * 14;
                styleBorder1.SetFont( font );

                for ( int j = 0; j < columnCount; j++ ) {
                    cell = rowt.CreateCell( j );
                    if ( j == 0 ) {
                        cell.SetCellValue( tablename2 );
                        cell.CellStyle = styleBorder1;
                    }
                    cell.CellStyle = styleBorder1;
                }
                //行 列
                sheet1.AddMergedRegion( new CellRangeAddress( 1, 1, 0, columnCount - 1 ) );

                int index = 2;
                // This CreateSheet overload writes column names on row 2 and data from row 3, sets
                // widths from Tables[2] for as many columns as row 0 has cells, and ends by giving
                // every cell on the sheet one thin-border style, title and subtitle rows included.
                CreateSheet( dt3, dt4, sheet1, index );

                OutExcelFileMemoryStream( wbook, out bytes );

                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// -标题-数据表格
        /// </summary>
        public static void WriteExcel_13( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 13 wraps DataTableToExcel_13 and sets fileExtension to xls; a failure shows
            // only as null bytes.
            bytesFile = null;
            fileExtension = "xls";
            DataTableToExcel_13( ds, out bytesFile );
        }

        /// <summary>
        /// -标题-数据表格 table2为列宽 table3为数据
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool DataTableToExcel_13( DataSet ds, out byte[] bytes ) {
            // Title plus table: Tables[0] row 0, column 0 is the title, merged across row 0;
            // Tables[1] row 0 gives widths; Tables[2] is written with its column names on row 1
            // and data from row 2. Any exception returns false with bytes null.
            bytes = null;
            try {
                DataTable dt0, dt1, dt;

                dt0 = ds.Tables[0];
                dt1 = ds.Tables[1];
                dt = ds.Tables[2];

                string tablename1 = dt0.Rows[0][0].ToString();
                int columnCount = dt.Columns.Count;
                IWorkbook wbook = new HSSFWorkbook();
                ISheet sheet1 = wbook.CreateSheet( "Sheet1" );
                sheet1.DefaultRowHeight = 500;
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet1 );

                ICell cell;


                //创建第一行
                IRow rowt = sheet1.CreateRow( 0 );
                rowt.HeightInPoints = 22;

                IFont font = wbook.CreateFont();
                font.FontHeight = 289;
                styleBorder.SetFont( font );

                for ( int j = 0; j < columnCount; j++ ) {
                    cell = rowt.CreateCell( j );
                    if ( j == 0 ) {
                        cell.SetCellValue( tablename1 );
                    }
                }

                sheet1.AddMergedRegion( new CellRangeAddress( 0, 0, 0, columnCount - 1 ) );

                int index = 1;
                CreateSheet( dt1, dt, sheet1, index );

                OutExcelFileMemoryStream( wbook, out bytes );

                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// 列名行+数据行 列宽取dt0
        /// </summary>
        /// <param name="dt0"></param>
        /// <param name="dt"></param>
        /// <param name="sheet"></param>
        /// <param name="firstRowCount"></param>
        /// <returns></returns>
        private static bool CreateSheet( DataTable dt0, DataTable dt, ISheet sheet, int firstRowCount ) {
            // Writes column names at row firstRowCount and data rows as text after it, then sets
            // widths and borders. SetColumnsWidth counts columns from sheet row 0, so that row
            // must exist and be as wide as the table. SetCellThin runs last and gives every cell
            // on the sheet one new style, replacing any style set on those cells before.
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                if ( dt != null && dt.Rows.Count > 0 ) {
                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;

                    row = sheet.CreateRow( firstRowCount );

                    for ( int j = 0; j < columnCount; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt.Columns[j].ColumnName );
                    }

                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 + firstRowCount );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                        }
                    }
                    SetColumnsWidth( sheet, dt0 );
                    SetCellThin( sheet );
                    flag = true;
                }
                return flag;
            } catch ( Exception ) {
                return false;
            }
        }


        /// <summary>
        /// Report 12 wraps DataTableToExcel_12 and sets fileExtension to xls; a failure shows only
        /// as null bytes.
        /// </summary>
        public static void WriteExcel_12( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
            DataTableToExcel_12( ds, out bytesFile );
        }

        /// <summary>
        /// Title, subtitle and table: Tables[0] and Tables[1] row 0, column 0 give the two texts
        /// and Tables[2] the data. Every cell of rows 0 and 1 gets its row's style so the border
        /// runs along the whole merged span. Any exception returns false with bytes null.
        /// </summary>
        public static bool DataTableToExcel_12( DataSet ds, out byte[] bytes ) {
            bytes = null;
            try {
                DataTable dt1, dt2, dt;

                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];
                dt = ds.Tables[2];

                string tablename1 = dt1.Rows[0][0].ToString();
                string tablename2 = dt2.Rows[0][0].ToString();
                int columnCount = dt.Columns.Count;

                IWorkbook wbook = new HSSFWorkbook();
                ISheet sheet1 = wbook.CreateSheet( "Sheet1" );
                sheet1.DefaultRowHeight = 500;

                //标题样式
                ICellStyle styleBorder1 = GetBorderStyle_Thin( sheet1 );

                //副标题样式
                ICellStyle styleBorder = GetBorderStyle_Thin( sheet1 );

                ICell cell;

                //创建第一行
                IRow rowt = sheet1.CreateRow( 0 );
                rowt.HeightInPoints = 22;

                IFont font = wbook.CreateFont();
                font.FontHeight = 289;
                styleBorder1.SetFont( font );

                for ( int j = 0; j < columnCount; j++ ) {
                    cell = rowt.CreateCell( j );
                    if ( j == 0 ) {
                        cell.SetCellValue( tablename1 );
                        cell.CellStyle = styleBorder1;
                    }

                    cell.CellStyle = styleBorder1;
                }

                sheet1.AddMergedRegion( new CellRangeAddress( 0, 0, 0, columnCount - 1 ) );

                //创建第二行
                rowt = sheet1.CreateRow( 1 );
                rowt.HeightInPoints = 17;
                font = wbook.CreateFont();
                font.FontHeight = 14 * 14;
                styleBorder.SetFont( font );

                for ( int j = 0; j < columnCount; j++ ) {
                    cell = rowt.CreateCell( j );
                    if ( j == 0 ) {
                        cell.SetCellValue( tablename2 );
                        cell.CellStyle = styleBorder;
                    }

                    cell.CellStyle = styleBorder;
                }

                sheet1.AddMergedRegion( new CellRangeAddress( 1, 1, 0, columnCount - 1 ) );

                int index = 2;
                // The three-argument CreateSheet styles each name and data cell as it writes them
                // and auto-sizes the table's columns instead of reading widths; rows 0 and 1 keep
                // the styles set here.
                CreateSheet( dt, sheet1, index );

                OutExcelFileMemoryStream( wbook, out bytes );

                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// -标题-数据表格
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        /// <param name="fileExtension"></param>
        public static void WriteExcel_11( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 11 wraps DataTableToExcel_11 and sets fileExtension to xls; exceptions from
            // DataTableToExcel_11 reach the caller.
            bytesFile = null;
            fileExtension = "xls";
            DataTableToExcel_11( ds, out bytesFile );
        }


        /// <summary>
        /// Title row from Tables[0] row 0, column 0, merged across the data width, then Tables[1]
        /// from row 1 with auto-sized columns. There is no try block, so a missing table or row
        /// throws to the caller instead of returning false.
        /// </summary>
        public static bool DataTableToExcel_11( DataSet ds, out byte[] bytes ) {

            string tablename1 = ds.Tables[0].Rows[0][0].ToString();
            int columnCount = ds.Tables[1].Columns.Count;

            IWorkbook wbook = new HSSFWorkbook();

            ISheet sheet1 = wbook.CreateSheet( "Sheet1" );
            //cell格式
            ICellStyle styleBorder = GetBorderStyle_Thin( sheet1 );

            ICell cell;

            //标题行
            IRow rowt = sheet1.CreateRow( 0 );
            rowt.HeightInPoints = 22;

            IFont font = wbook.CreateFont();
            font.FontHeight = 289;
            styleBorder.SetFont( font );

            for ( int j = 0; j < columnCount; j++ ) {
                cell = rowt.CreateCell( j );
                if ( j == 0 ) {
                    cell.SetCellValue( tablename1 );
                    cell.CellStyle = styleBorder;
                }

                cell.CellStyle = styleBorder;
            }

            sheet1.AddMergedRegion( new CellRangeAddress( 0, 0, 0, columnCount - 1 ) );

            int index = 1;
            CreateSheet( ds.Tables[1], sheet1, index );

            OutExcelFileMemoryStream( wbook, out bytes );
            return true;
        }

        /// <summary>
        /// Demo 11
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fileName"></param>
        public static void GetDataSetDemo11( out DataSet ds, out string fileName ) {
            // Sample input for report 11: a one-row title table and a four-column data table of 14
            // rows, returned with the download name Table11.
            ds = new DataSet();
            //标题
            DataTable dt1 = new DataTable();
            //数据表格
            DataTable dt2 = new DataTable();

            fileName = "Table11";

            dt1.Columns.Add( "内容" );

            dt1.Rows.Add( new object[] { "文件标题测试用" } );

            dt2.Columns.Add( "序号" );
            dt2.Columns.Add( "发票号" );
            dt2.Columns.Add( "开票金额" );
            dt2.Columns.Add( "开票日期" );

            dt2.Rows.Add( new object[] { "1", "3452345265641", "34354.11", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "2", "3452345265642", "34354.12", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "3", "3452345265643", "34354.13", "2019/12/14" } );
            dt2.Rows.Add( new object[] { "4", "3452345265644", "34354.14", "2019/12/15" } );
            dt2.Rows.Add( new object[] { "5", "3452345265645", "34354.15", "2019/12/16" } );
            dt2.Rows.Add( new object[] { "6", "3452345265651", "34354.21", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "7", "3452345265652", "34354.22", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "8", "3452345265631", "34354.31", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "9", "3452345265632", "34354.32", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "10", "3452345265633", "34354.33", "2019/12/14" } );
            dt2.Rows.Add( new object[] { "11", "3452345265644", "34354.41", "2019/12/15" } );
            dt2.Rows.Add( new object[] { "12", "3452345265655", "34354.51", "2019/12/16" } );
            dt2.Rows.Add( new object[] { "13", "3452345265651", "34354.52", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "14", "3452345265652", "34354.53", "2019/12/13" } );

            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );
        }

        /// <summary>
        /// Demo 12
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fileName"></param>
        public static void GetDataSetDemo12( out DataSet ds, out string fileName ) {
            // Sample input for report 12: a title table, a subtitle table and the same
            // four-column, 14-row data table, returned with the name Table12.
            ds = new DataSet();
            //标题
            DataTable dt1 = new DataTable();
            //副标题
            DataTable dt2 = new DataTable();
            //数据表格
            DataTable dt3 = new DataTable();

            fileName = "Table12";


            dt1.Columns.Add( "内容" );

            dt1.Rows.Add( new object[] { "文件标题测试用" } );

            dt2.Columns.Add( "内容" );

            dt2.Rows.Add( new object[] { "文件副标题测试用" } );

            dt3.Columns.Add( "序号" );
            dt3.Columns.Add( "发票号" );
            dt3.Columns.Add( "开票金额" );
            dt3.Columns.Add( "开票日期" );

            dt3.Rows.Add( new object[] { "1", "3452345265641", "34354.11", "2019/12/12" } );
            dt3.Rows.Add( new object[] { "2", "3452345265642", "34354.12", "2019/12/13" } );
            dt3.Rows.Add( new object[] { "3", "3452345265643", "34354.13", "2019/12/14" } );
            dt3.Rows.Add( new object[] { "4", "3452345265644", "34354.14", "2019/12/15" } );
            dt3.Rows.Add( new object[] { "5", "3452345265645", "34354.15", "2019/12/16" } );
            dt3.Rows.Add( new object[] { "6", "3452345265651", "34354.21", "2019/12/12" } );
            dt3.Rows.Add( new object[] { "7", "3452345265652", "34354.22", "2019/12/13" } );
            dt3.Rows.Add( new object[] { "8", "3452345265631", "34354.31", "2019/12/12" } );
            dt3.Rows.Add( new object[] { "9", "3452345265632", "34354.32", "2019/12/13" } );
            dt3.Rows.Add( new object[] { "10", "3452345265633", "34354.33", "2019/12/14" } );
            dt3.Rows.Add( new object[] { "11", "3452345265644", "34354.41", "2019/12/15" } );
            dt3.Rows.Add( new object[] { "12", "3452345265655", "34354.51", "2019/12/16" } );
            dt3.Rows.Add( new object[] { "13", "3452345265651", "34354.52", "2019/12/12" } );
            dt3.Rows.Add( new object[] { "14", "3452345265652", "34354.53", "2019/12/13" } );

            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );
            ds.Tables.Add( dt3 );

        }

        /// <summary>
        /// 获取报表编码 默认00
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="tablecode"></param>
        private static void GetTableCode( DataSet ds, out string tablecode ) {
            // Returns Tables[0] row 0 tablecode when the set has more than one table and Tables[0]
            // has that column; otherwise 00. A Tables[0] that has the column but no rows throws.
            tablecode = "00";
            if ( ds != null ) {
                if ( ds.Tables.Count > 1 ) {
                    if ( ds.Tables[0].Columns.Contains( "tablecode" ) ) {
                        tablecode = ds.Tables[0].Rows[0]["tablecode"].ToString();
                    }
                }
            }
        }
        /// <summary>
        /// 模块化数据转换
        /// </summary>
        /// <param name="tableCode"></param>
        /// <param name="dt_prop"></param>
        /// <param name="dtModularData"></param>
        public static void GetModularDataByTableCode( string tableCode, DataTable dt_prop, out DataTable dtModularData ) {
            // Builds a table whose columns are the labels from ColumnSelect and whose rows copy
            // dt_prop's values through each label's property name. Label Qty with property qty
            // takes each row's qty value into column Qty. A label seen twice keeps its first
            // property; a property dt_prop lacks leaves that cell DBNull.
            string lable;
            string prop;
            DataTable dt_TableLableProp;
            DataRow drModularData;
            Hashtable hsProp = new Hashtable();
            dtModularData = new DataTable();
            // When ColumnSelect yields a null table, the result stays empty, with no columns and
            // no rows.
            ColumnSelect( tableCode, out dt_TableLableProp );
            if ( dt_TableLableProp != null ) {
                for ( int i = 0; i < dt_TableLableProp.Rows.Count; i++ ) {
                    lable = dt_TableLableProp.Rows[i]["lable"].ToString();
                    if ( !hsProp.ContainsKey( lable ) ) {
                        prop = dt_TableLableProp.Rows[i]["prop"].ToString();
                        hsProp.Add( lable, prop );
                        dtModularData.Columns.Add( lable );
                    }
                }
                if ( dt_prop != null ) {
                    for ( int j = 0; j < dt_prop.Rows.Count; j++ ) {
                        drModularData = dtModularData.NewRow();
                        for ( int k = 0; k < dtModularData.Columns.Count; k++ ) {
                            lable = dtModularData.Columns[k].ColumnName;
                            prop = hsProp[lable].ToString();
                            if ( dt_prop.Columns.Contains( prop ) ) {
                                drModularData[k] = dt_prop.Rows[j][prop].ToString();
                            }
                        }
                        dtModularData.Rows.Add( drModularData );
                    }
                }

            }
        }
        /// <summary>
        /// 查询表头标签和属性
        /// </summary>
        /// <param name="tableCode"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool ColumnSelect( string tableCode, out DataTable dt ) {
            // Passes proName and the single tableCode parameter to
            // SqlServerCmd.SqlCmd.ExecuteStoredProcedure and returns its result, with the label
            // and property rows coming back through dt.
            DataLinkMesWork.ParamData[] pda = new DataLinkMesWork.ParamData[1];
            string proName = "_报表表头模板_查询";
            pda[0].name = "tableCode";
            pda[0].value = tableCode;
            return SqlServerCmd.SqlCmd.ExecuteStoredProcedure( proName, ref pda, out dt );
        }
        /// <summary>
        /// 简单数据表格
        /// </summary>
        public static bool WriteExcel_00( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Writes each non-null table of ds to its own sheet, named Sheet1, Sheet2 and so on by
            // table position, with column names on row 0, data as text below, thin borders and
            // auto-sized columns. A table without rows still gets a sheet, left empty. A null ds
            // leaves bytes null.
            fileExtension = "xls";
            ISheet sheet = null;
            IWorkbook wk = new HSSFWorkbook();
            bytes = null;
            try {
                if ( ds != null ) {
                    for ( int i = 0; i < ds.Tables.Count; i++ ) {
                        DataTable dt = ds.Tables[i];
                        if ( dt != null ) {
                            int sheetindex = i + 1;
                            sheet = wk.CreateSheet( "Sheet" + sheetindex.ToString() );
                            CreateSheet( dt, sheet );
                        }
                    }
                    OutExcelFileMemoryStream( wk, out bytes );
                }
                return true;
            } catch {
                return true;
            }
        }

        /// <summary>
        /// Reads the first sheet of a file into a table, with row 0 as column names when
        /// isColumnName is true and names column1, column2 and so on otherwise. Returns null if
        /// anything throws or the path has neither extension, and an empty table when the sheet's
        /// LastRowNum is 0.
        /// </summary>
        public static DataTable ExcelToDataTable( string filePath, bool isColumnName ) {
            DataTable dataTable = null;
            FileStream fs = null;
            DataColumn column = null;
            DataRow dataRow = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;
            try {
                // The .xlsx test comes first because .xls is contained in .xlsx; IndexOf > 0 needs
                // the extension text after the first character of the path.
                using ( fs = File.OpenRead( filePath ) ) {
                    // 2007版本
                    if ( filePath.IndexOf( ".xlsx" ) > 0 )
                        workbook = new XSSFWorkbook( fs );
                    // 2003版本
                    else if ( filePath.IndexOf( ".xls" ) > 0 )
                        workbook = new HSSFWorkbook( fs );

                    if ( workbook != null ) {
                        sheet = workbook.GetSheetAt( 0 );//读取第一个sheet
                        dataTable = new DataTable();
                        if ( sheet != null ) {
                            int rowCount = sheet.LastRowNum;//总行数
                            if ( rowCount > 0 ) {
                                IRow firstRow = sheet.GetRow( 0 );//第一行
                                int cellCount = firstRow.LastCellNum;//列数

                                //构建datatable的列
                                if ( isColumnName ) {
                                    // Data starts at row 1 when names come from row 0. Header
                                    // cells become names through StringCellValue, and missing
                                    // header cells are skipped.
                                    startRow = 1;//如果第一行是列名，则从第二行开始读取
                                    for ( int i = firstRow.FirstCellNum; i < cellCount; ++i ) {
                                        cell = firstRow.GetCell( i );
                                        if ( cell != null ) {
                                            if ( cell.StringCellValue != null ) {
                                                column = new DataColumn( cell.StringCellValue );
                                                dataTable.Columns.Add( column );
                                            }
                                        }
                                    }
                                } else {
                                    for ( int i = firstRow.FirstCellNum; i < cellCount; ++i ) {
                                        column = new DataColumn( "column" + ( i + 1 ) );
                                        dataTable.Columns.Add( column );
                                    }
                                }

                                //填充行
                                for ( int i = startRow; i <= rowCount; ++i ) {
                                    // Rows absent from the sheet are skipped, so the table can
                                    // have fewer rows than LastRowNum + 1. Each row is read from
                                    // its own FirstCellNum up to the first row's cell count, and a
                                    // missing cell becomes an empty string.
                                    row = sheet.GetRow( i );
                                    if ( row == null )
                                        continue;
                                    dataRow = dataTable.NewRow();
                                    for ( int j = row.FirstCellNum; j < cellCount; ++j ) {
                                        cell = row.GetCell( j );
                                        if ( cell == null ) {
                                            dataRow[j] = "";
                                        } else {
                                            switch ( cell.CellType ) {
                                                case CellType.Blank:
                                                    dataRow[j] = "";
                                                    break;
                                                case CellType.Numeric:
                                                    // Numeric cells whose data format index is one of
                                                    // the four listed are read as DateTime through
                                                    // DateCellValue; other numeric cells stay double.
                                                    // Boolean, formula and error cells are not matched
                                                    // and leave the field DBNull.
                                                    short format = cell.CellStyle.DataFormat;
                                                    //对时间格式特殊处理
                                                    if ( format == 14 || format == 31 || format == 57 || format == 58 )
                                                        dataRow[j] = cell.DateCellValue;
                                                    else
                                                        dataRow[j] = cell.NumericCellValue;
                                                    break;
                                                case CellType.String:
                                                    dataRow[j] = cell.StringCellValue;
                                                    break;
                                            }
                                        }
                                    }
                                    dataTable.Rows.Add( dataRow );
                                }
                            }
                        }
                    }
                }

                return dataTable;
            } catch ( Exception ) {
                if ( fs != null ) {
                    fs.Close();
                }
                return null;
            }
        }

        /// <summary>
        /// DataTable在excel的输出 Outpath
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="Outpath"></param>
        /// <returns></returns>
        public static bool DataTableToExcel( DataTable dt, string Outpath ) {
            // Writes dt to a new .xls file at Outpath with column names on row 0 and every value
            // as text below. Returns false without creating a file when dt is null or has no rows.
            bool flag = false;
            IWorkbook wbook = null;
            FileStream outFile = null;
            IRow row = null;
            ISheet sheet = null;
            ICell cell = null;
            try {

                if ( dt != null && dt.Rows.Count > 0 ) {
                    wbook = new HSSFWorkbook();

                    sheet = wbook.CreateSheet( "Sheet0" );

                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;

                    //首行为列名
                    row = sheet.CreateRow( 0 );

                    for ( int j = 0; j < columnCount; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt.Columns[j].ColumnName );
                    }

                    //数据行
                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                        }
                    }
                    // File.Create overwrites an existing file; flag turns true only after Write
                    // returns, and the using block closes the file.
                    using ( outFile = File.Create( Outpath ) ) {
                        wbook.Write( outFile );

                        flag = true;
                    }
                }
                return flag;
            } catch ( Exception ) {
                if ( outFile != null ) {
                    outFile.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Adds a sheet named Sheet plus sheetIndex to the caller's workbook and writes dt into it
        /// with borders and auto-sized columns. Sheet names must be unique in a workbook, so
        /// reusing an index makes CreateSheet throw and the method return false.
        /// </summary>
        public static bool DataTableToExcel_00( DataTable dt, int sheetIndex, ref IWorkbook workbook ) {
            bool flag = false;
            IRow row = null;
            ISheet sheet = null;
            ICell cell = null;
            try {
                if ( dt != null && dt.Rows.Count > 0 ) {
                    sheet = workbook.CreateSheet( "Sheet" + sheetIndex.ToString() );

                    ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;

                    //首行为列名
                    row = sheet.CreateRow( 0 );

                    for ( int j = 0; j < columnCount; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt.Columns[j].ColumnName );
                        cell.CellStyle = styleBorder;
                    }

                    //数据行
                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                            cell.CellStyle = styleBorder;
                        }
                    }

                    Sheet_AutoSizeColumn( sheet, dt );
                    flag = true;
                }
                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Writes dt at the top of sheet: column names on row 0, values as text from row 1, one
        /// shared thin-border style on each cell, then auto-sized columns. The 500-twip default
        /// height is set even when dt is empty, and the method then returns false.
        /// </summary>
        private static bool CreateSheet( DataTable dt, ISheet sheet ) {
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                sheet.DefaultRowHeight = 500;
                if ( dt != null && dt.Rows.Count > 0 ) {
                    ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;

                    row = sheet.CreateRow( 0 );

                    for ( int j = 0; j < columnCount; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt.Columns[j].ColumnName );
                        cell.CellStyle = styleBorder;
                    }

                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                            cell.CellStyle = styleBorder;
                        }
                    }

                    Sheet_AutoSizeColumn( sheet, dt );
                    flag = true;
                }
                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 从firstRowCount行开始写入列名行+数据行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheet"></param>
        /// <param name="firstRowCount"></param>
        /// <returns></returns>
        private static bool CreateSheet( DataTable dt, ISheet sheet, int firstRowCount ) {
            // Same as the two-argument CreateSheet but starts at row firstRowCount, so rows above
            // it, such as titles, are left as they are; data follow from firstRowCount + 1.
            bool flag = false;
            IRow row = null;
            ICell cell = null;
            try {
                if ( dt != null && dt.Rows.Count > 0 ) {
                    ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
                    int rowCount = dt.Rows.Count;
                    int columnCount = dt.Columns.Count;

                    row = sheet.CreateRow( firstRowCount );

                    for ( int j = 0; j < columnCount; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt.Columns[j].ColumnName );
                        cell.CellStyle = styleBorder;
                    }

                    for ( int i = 0; i < rowCount; i++ ) {
                        row = sheet.CreateRow( i + 1 + firstRowCount );
                        for ( int j = 0; j < columnCount; j++ ) {
                            cell = row.CreateCell( j );
                            cell.SetCellValue( dt.Rows[i][j].ToString() );
                            cell.CellStyle = styleBorder;
                        }
                    }

                    Sheet_AutoSizeColumn( sheet, dt );
                    flag = true;
                }
                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 简单数据表格
        /// </summary>
        public static bool DataTableToExcel_00( DataTable dt, out byte[] bytes ) {

            // One-table form of WriteExcel_00 on a sheet named Sheet1; returns false with null
            // bytes when dt is null or empty.
            bytes = null;
            bool flag = false;
            IWorkbook wbook = null;
            ISheet sheet = null;
            try {
                if ( dt != null && dt.Rows.Count > 0 ) {
                    wbook = new HSSFWorkbook();

                    sheet = wbook.CreateSheet( "Sheet1" );

                    CreateSheet( dt, sheet );

                    OutExcelFileMemoryStream( wbook, out bytes );
                    flag = true;
                }
                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Demo 00
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fileName"></param>
        public static void GetDataSetByJson_WriteExcel_00_Demo( out DataSet ds, out string fileName ) {
            // Sample master/detail input: five request rows and 14 invoice rows that point back to
            // them through 序号, returned with the name Table00.
            ds = new DataSet();
            //请款
            DataTable dt1 = new DataTable();
            //发票
            DataTable dt2 = new DataTable();

            fileName = "Table00";

            dt1.Columns.Add( "序号" );
            dt1.Columns.Add( "请款时间" );
            dt1.Columns.Add( "请款人" );
            dt1.Columns.Add( "请款金额" );
            dt1.Columns.Add( "审批结果" );
            dt1.Columns.Add( "审未过原因" );
            dt1.Columns.Add( "财务审核" );
            dt1.Columns.Add( "未付原因" );



            dt1.Rows.Add( new object[] { "1", "2019/12/12", "张三", "123.22", "通过", "", "同意", "" } );
            dt1.Rows.Add( new object[] { "2", "2019/12/13", "张三", "23434.33", "未过", "原因1", "同意", "" } );
            dt1.Rows.Add( new object[] { "3", "2019/12/14", "张三", "46745.44", "通过", "", "同意", "原因2" } );
            dt1.Rows.Add( new object[] { "4", "2019/12/15", "张三", "7005.55", "通过", "", "同意", "" } );
            dt1.Rows.Add( new object[] { "5", "2019/12/16", "张三", "93367.66", "通过", "", "同意", "" } );

            dt2.Columns.Add( "序号" );
            dt2.Columns.Add( "发票号" );
            dt2.Columns.Add( "开票金额" );
            dt2.Columns.Add( "开票日期" );

            dt2.Rows.Add( new object[] { "1", "3452345265641", "34354.11", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "1", "3452345265642", "34354.12", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "1", "3452345265643", "34354.13", "2019/12/14" } );
            dt2.Rows.Add( new object[] { "1", "3452345265644", "34354.14", "2019/12/15" } );
            dt2.Rows.Add( new object[] { "1", "3452345265645", "34354.15", "2019/12/16" } );
            dt2.Rows.Add( new object[] { "2", "3452345265651", "34354.21", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "2", "3452345265652", "34354.22", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "3", "3452345265631", "34354.31", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "3", "3452345265632", "34354.32", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "3", "3452345265633", "34354.33", "2019/12/14" } );
            dt2.Rows.Add( new object[] { "4", "3452345265644", "34354.41", "2019/12/15" } );
            dt2.Rows.Add( new object[] { "5", "3452345265655", "34354.51", "2019/12/16" } );
            dt2.Rows.Add( new object[] { "5", "3452345265651", "34354.52", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "5", "3452345265652", "34354.53", "2019/12/13" } );

            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );

        }


        #region old正式环境使用

        /// <summary>
        /// 辅导材料 model-dt1; data-dt2
        /// </summary>
        public static void WriteExcel01( DataTable dt1, DataTable dt2, string file0, string file1 ) {
            // Fills template file0 and writes the result to file1: header values through the
            // position map on template sheet 1, body from row 3, auto-sized body columns, then
            // every sheet but the first removed. RemoveSheetNoUsing must come after WriteHead,
            // which reads sheet 1.
            IWorkbook wk = GetHSSFWorkbook( file0 );
            ISheet sheet = wk.GetSheetAt( 0 );
            WriteHead( wk, dt1 );
            int firstBodyRow = 3;//表体第一行 是空出的要填充数据的行
            WriteBody( sheet, dt2, firstBodyRow );

            for ( int i = 0; i < dt2.Columns.Count; i++ ) {
                sheet.AutoSizeColumn( i );
            }

            RemoveSheetNoUsing( wk );
            using ( FileStream wr = new FileStream( file1, FileMode.Create ) ) {
                wk.Write( wr );
            }
        }


        /// <summary>
        /// Sample data for WriteExcel01: five header values with position columns and a four-row
        /// body with 15 columns.
        /// </summary>
        public static void GetTableForExcel01( out DataTable dt1, out DataTable dt2 ) {
            dt1 = new DataTable();
            dt2 = new DataTable();

            dt1.Columns.Add( "序号" );
            dt1.Columns.Add( "行号" );
            dt1.Columns.Add( "列号" );
            dt1.Columns.Add( "内容" );

            dt1.Rows.Add( new object[] { "1", "0", "1", "Z1901181-02" } );
            dt1.Rows.Add( new object[] { "2", "0", "4", "改造GJ386" } );
            dt1.Rows.Add( new object[] { "3", "0", "6", "GJ1395" } );
            dt1.Rows.Add( new object[] { "4", "0", "9", "27.27" } );
            dt1.Rows.Add( new object[] { "5", "0", "12", "23.5" } );

            dt2.Columns.Add( "跟单号" );
            dt2.Columns.Add( "序号" );
            dt2.Columns.Add( "工序名" );
            dt2.Columns.Add( "计划数量" );
            dt2.Columns.Add( "计划准备工时" );
            dt2.Columns.Add( "单件计划工时" );
            dt2.Columns.Add( "计划工时（分）" );
            dt2.Columns.Add( "计划加工日期" );
            dt2.Columns.Add( "加工数量" );
            dt2.Columns.Add( "加工准备工时" );
            dt2.Columns.Add( "单件加工工时" );
            dt2.Columns.Add( "加工工时（分）" );
            dt2.Columns.Add( "加工日期" );
            dt2.Columns.Add( "图号及规格" );
            dt2.Columns.Add( "制品名称" );

            dt2.Rows.Add( new object[] { "1906250003", "0", "", "1", "0", "90", "90", "2019/7/11", "1", "0", "110", "110", "2019/7/1", "GJZ1395 - 20101", "底座" } );
            dt2.Rows.Add( new object[] { "1906250004", "1", "备料", "1", "0", "67", "67", "2019/7/11", "1", "0", "70", "70", "2019/7/1", "GJZ1395 - 20101", "底座" } );
            dt2.Rows.Add( new object[] { "1906250005", "2", "热", "1", "0", "87", "87", "2019/7/18", "1", "0", "55", "55", "2019/7/8", "GJZ1395 - 20101", "底座" } );
            dt2.Rows.Add( new object[] { "1906250006", "3", "L铣面", "1", "10", "240", "250", "2019/7/7", "1", "12", "145", "157", "2019/6/27", "GJZ1395 - 20101", "底座" } );
        }

        #endregion 

        #region 无样表手动处理 20200612  
        /// <summary>
        /// 材料清单 06
        /// </summary>
        /// <param name="ds">dt1=材料清单 dt2=机床列表</param>
        /// <param name="bytesFile"></param>
        /// <param name="fileExtension"></param>
        public static void WriteExcel_06( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 06: Tables[0] holds material rows and Tables[1] machine rows joined by 序号.
            // The header holds material column names followed by machine columns 1 onward, and
            // WriteBody_06 stacks each material's machine rows and merges material columns
            // vertically. Errors are swallowed, leaving bytesFile null.
            ISheet sheet;
            DataTable dt1, dt2;
            int firstBodyRow;
            IWorkbook wk = new HSSFWorkbook();

            fileExtension = "xls";
            bytesFile = null;
            try {
                sheet = wk.CreateSheet( "Sheet1" );

                IRow row = null;
                ICell cell = null;

                dt1 = ds.Tables[0];
                dt2 = ds.Tables[1];

                //表头
                row = sheet.CreateRow( 0 );
                if ( dt1 != null && dt1.Rows.Count > 0 ) {
                    for ( int j = 0; j < dt1.Columns.Count; j++ ) {
                        cell = row.CreateCell( j );
                        cell.SetCellValue( dt1.Columns[j].ColumnName );
                    }
                }
                // Machine column 0 is the join column and is left out; machine columns 1 onward
                // follow the material columns at j + materialColumns - 1.
                if ( dt2 != null && dt2.Rows.Count > 0 ) {
                    for ( int j = 1; j < dt2.Columns.Count; j++ ) {
                        cell = row.CreateCell( j + dt1.Columns.Count - 1 );
                        cell.SetCellValue( dt2.Columns[j].ColumnName );
                    }
                }
                firstBodyRow = 1;//表体第一行
                WriteBody_06( sheet, dt1, dt2, firstBodyRow );//表体
                // Every column of the header row is auto-sized.
                Sheet_AutoSizeColumn( sheet, row.LastCellNum );

                OutExcelFileMemoryStream( wk, out bytesFile );
            } catch {

            }

        }
        /// <summary>
        /// 材料清单 06
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="dt2"></param>
        /// <param name="dt3"></param>
        /// <param name="firstBodyRow"></param>
        private static void WriteBody_06( ISheet sheet, DataTable dt2, DataTable dt3, int firstBodyRow ) {
            //设置通用样式
            ICellStyle styleBorder = GetBorderStyle_Thin( sheet );

            // Master/detail writer: each dt3 row whose 序号 matches a dt2 row takes one sheet row,
            // starting at firstBodyRow. A dt2 row with no matches takes no sheet row and writes
            // nothing, since the value loop below writes once per match.
            int sum = 0;

            string snno;
            DataRow[] drs;

            string itemText;
            int rowIndex;
            int conIndex;

            //合并单元格集合
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );
            int j;
            int k;
            IRow projectHeadRow;
            ICell cellLast;

            j = firstBodyRow;
            for ( int k0 = 0; k0 < dt2.Rows.Count; k0++ ) {
                k = j;
                //序号
                snno = dt2.Rows[k0]["序号"].ToString();
                // The 序号 value goes into the filter as written. There is no catch in this method,
                // so a value that does not form a valid filter ends the whole report in
                // WriteExcel_06's catch.
                drs = dt3.Select( "序号=" + snno );
                for ( int t = 0; t < drs.Length; t++ ) {
                    //重置cell位置
                    sum = 0;

                    rowIndex = j;

                    //dt3新增行
                    projectHeadRow = sheet.CreateRow( rowIndex );
                    //初始化行
                    for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                        cellLast = projectHeadRow.CreateCell( i0 );
                        cellLast.CellStyle = styleBorder;
                    }
                    for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                        itemText = drs[t][i0].ToString();
                        conIndex = i0 + dt2.Columns.Count - 1;
                        CreateCellRight06( projectHeadRow, hs_Range, itemText, rowIndex, conIndex, j, ref sum, styleBorder );
                    }
                    //创建下行
                    j++;
                }

                int dtcolnum = drs.Length;
                sum = 0;

                for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                    projectHeadRow = sheet.GetRow( k );
                    // With two or more machine rows, each material column is merged from row k to
                    // k + dtcolnum - 1 and its text placed in row k; with 2 matches starting at
                    // row 3, rows 3 to 4 are merged.
                    if ( dtcolnum > 1 ) {
                        conIndex = i0;

                        CellRangeAddress cellAddresses1 = (CellRangeAddress)hs_Range[conIndex];
                        if ( cellAddresses1 != null ) {
                            int firstRow1 = cellAddresses1.FirstRow + k + 1;
                            int lastRow1 = cellAddresses1.LastRow + k + 1 + dtcolnum;
                            int firstCol1 = cellAddresses1.FirstColumn;
                            int lastCol1 = cellAddresses1.LastColumn;

                            projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                        } else {
                            int firstRow1 = k;
                            int lastRow1 = k + dtcolnum - 1;
                            int firstCol1 = conIndex;
                            int lastCol1 = conIndex;
                            try {
                                projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                            } catch {

                            }
                        }
                    }

                    itemText = dt2.Rows[k0][i0].ToString();
                    for ( int t = 0; t < dtcolnum; t++ ) {
                        projectHeadRow = sheet.GetRow( t + k );
                        cellLast = projectHeadRow.CreateCell( i0 );
                        cellLast.CellStyle = styleBorder;
                        if ( t == 0 ) {
                            cellLast.SetCellValue( itemText );
                        }
                    }
                }
            }

            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;

            // The loop puts the one styleBorder on every existing cell of the sheet, header row
            // included, so cells created without a style get the frame too.
            for ( int i0 = 0; i0 <= sheet.LastRowNum; i0++ ) {
                IRow row1 = sheet.GetRow( i0 );

                if ( row1 == null ) {
                    continue;
                }

                for ( int i1 = 0; i1 <= row1.LastCellNum; i1++ ) {
                    ICell cell1 = row1.GetCell( i1 );
                    if ( cell1 == null ) {
                        continue;
                    }
                    cell1.CellStyle = styleBorder;
                }

            }

        }

        /// <summary>
        /// 06
        /// </summary>
        /// <param name="row"></param>
        /// <param name="hs_Range"></param>
        /// <param name="itemText"></param>
        /// <param name="conIndex">序号列位置</param>
        /// <param name="cellIndex"></param>
        private static void CreateCellRight06( IRow row, Hashtable hs_Range, string itemText, int rowIndex, int conIndex, int rangeLastRow, ref int cellIndex, ICellStyle styleBorder ) {

            // Detail value writer used by WriteBody_06. With a merged header range at conIndex the
            // text goes into the range's first column, cells are created across it and a merged
            // region is added; otherwise the text goes to column conIndex.
            CellRangeAddress cellAddresses;
            ICell cellLast;
            cellAddresses = null;
            if ( hs_Range[conIndex] != null ) {
                cellIndex = 1;
                cellAddresses = (CellRangeAddress)hs_Range[conIndex];
                for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {

                    if ( i == cellAddresses.FirstColumn ) {
                        cellLast = row.CreateCell( cellAddresses.FirstColumn );
                        cellLast.SetCellValue( itemText );
                        cellLast.CellStyle = styleBorder;
                    } else {
                        cellLast = row.CreateCell( i );
                    }
                }
                //合并并移动
                row.Sheet.AddMergedRegion( new CellRangeAddress
                  (
                    cellAddresses.FirstRow + rowIndex + 1, cellAddresses.LastRow + rowIndex + 1 + rangeLastRow,
                    cellAddresses.FirstColumn, cellAddresses.LastColumn ) );//合并单元格
            } else {
                if ( cellAddresses == null ) {
                    cellLast = row.CreateCell( conIndex );
                    cellLast.SetCellValue( itemText );
                } else {
                    cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                    cellLast.SetCellValue( itemText );
                    cellIndex = cellIndex + 1;
                }
            }
        }
        #endregion

        #region 2005 过站/物料/质量信息报表

        /// <summary>
        /// table1=报表类型 table2=表头 table3=过站信息 table4=物料信息 table5=质量信息
        /// 超过20000行导出xlsx
        /// </summary>
        public static bool WriteExcel_2005( DataSet ds, out byte[] bytes, out string fileExtension ) {
            // Report 2005 writes four stacked sections on one sheet: a header block from
            // Tables[1], pass-station rows from Tables[2], material rows from Tables[3] and
            // quality rows from Tables[4]. If all five tables together hold more than 20000 rows
            // the workbook is XSSF and the extension xlsx; otherwise HSSF and xls.
            fileExtension = "xls";
            ISheet sheet = null;
            bytes = null;
            DataTable dt0, dt1, dt2, dt3, dt4;
            string tableName, tableType;
            try {
                dt0 = ds.Tables[0];
                dt1 = ds.Tables[1];
                dt2 = ds.Tables[2];
                dt3 = ds.Tables[3];
                dt4 = ds.Tables[4];
                tableName = "";
                tableType = dt0.Rows[0]["tabletype"].ToString();
                int totalRowCount = dt0.Rows.Count + dt1.Rows.Count + dt2.Rows.Count + dt3.Rows.Count + dt4.Rows.Count;
                if ( totalRowCount > 20000 ) {
                    XSSFWorkbook xssfWorkbook = new XSSFWorkbook();
                    fileExtension = "xlsx";
                    sheet = xssfWorkbook.CreateSheet( "Sheet1" );
                    // The two thread-static styles are created in this workbook before any section
                    // writer reads CellStyle_Border. A style belongs to the workbook that made it,
                    // so both are rebuilt on every export.
                    WriteHead2005_Style_border( xssfWorkbook );
                    WriteHead2005_Style_center( xssfWorkbook );
                    WriteHead2005FirstRow( sheet, 0, dt1 );
                    WriteHead2005_PS( sheet, 4, dt2 );
                    // Each section takes a title row, a column-name row and one row per data row,
                    // so the next section starts at start + rows + 2. With 3 pass-station rows,
                    // the header block fills rows 0 to 3, pass-station rows 4 to 8, material
                    // starts at 9; with 2 material rows it ends at 12 and quality starts at 13.
                    WriteHead2005_Material( sheet, 4 + dt2.Rows.Count + 2, dt3 );
                    WriteHead2005_Quality( sheet, 4 + dt2.Rows.Count + 2 + dt3.Rows.Count + 2, dt4 );
                    OutExcelFileMemoryStream( xssfWorkbook, out bytes );
                } else {
                    HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
                    sheet = hssfWorkbook.CreateSheet( "Sheet1" );
                    WriteHead2005_Style_border( hssfWorkbook );
                    WriteHead2005_Style_center( hssfWorkbook );
                    fileExtension = "xls";
                    WriteHead2005FirstRow( sheet, 0, dt1 );
                    WriteHead2005_PS( sheet, 4, dt2 );
                    WriteHead2005_Material( sheet, 4 + dt2.Rows.Count + 2, dt3 );
                    WriteHead2005_Quality( sheet, 4 + dt2.Rows.Count + 2 + dt3.Rows.Count + 2, dt4 );
                    OutExcelFileMemoryStream( hssfWorkbook, out bytes );
                }
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 标题 订单号 发动机号 发动机型号 上线时间
        /// </summary>
        private static void WriteHead2005FirstRow( ISheet sheet, int startIndex, DataTable dt ) {
            // Writes rows 0 to 3: a title merged over columns 0 to 10, two rows of label and value
            // pairs merged as columns 0 to 1, 2 to 4, 5 to 6 and 7 to 10, and a blank merged
            // spacer row. Values come from Tables[1] row 0 by column name; a missing name throws,
            // and the catch keeps the rows already written.
            try {
                //标题行
                IRow titleRow = sheet.CreateRow( 0 );
                string tableTitle = dt.Rows[0]["tableTitle"].ToString();
                ICell titleCell = titleRow.CreateCell( 0 );
                CellRangeAddress titleRange = new CellRangeAddress( 0, 0, 0, 10 );
                sheet.AddMergedRegion( titleRange );
                titleCell.SetCellValue( tableTitle );
                // Only the first cell of a merged region carries a style, so RegionUtil sets the
                // border on the region's edges to frame the whole span.
                SetEnclosedBorderOfRegion( sheet, titleRange );
                titleCell.CellStyle = CellStyle_Border;
                // Alignment is set through the cell's style, which is the shared CellStyle_Border
                // object, so the centering applies to every other cell given that style as well.
                titleCell.CellStyle.Alignment = HorizontalAlignment.Center;
                titleCell.CellStyle.VerticalAlignment = VerticalAlignment.Center;

                string orderNo = dt.Rows[0]["订单号"].ToString();
                string engineNo = dt.Rows[0]["发动机号"].ToString();
                string engineType = dt.Rows[0]["发动机型号"].ToString();
                string onlineTime = dt.Rows[0]["上线时间"].ToString();

                //第二行 订单号 发动机号
                IRow row1 = sheet.CreateRow( 1 );
                ICell cell = row1.CreateCell( 0 );
                CellRangeAddress range = new CellRangeAddress( 1, 1, 0, 1 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( "订单号:" );

                cell = row1.CreateCell( 2 );
                range = new CellRangeAddress( 1, 1, 2, 4 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( orderNo );

                cell = row1.CreateCell( 5 );
                range = new CellRangeAddress( 1, 1, 5, 6 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( "发动机号:" );

                cell = row1.CreateCell( 7 );
                range = new CellRangeAddress( 1, 1, 7, 10 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( engineNo );

                //第三行 发动机型号 上线时间
                IRow row2 = sheet.CreateRow( 2 );
                cell = row2.CreateCell( 0 );
                range = new CellRangeAddress( 2, 2, 0, 1 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( "发动机型号:" );

                cell = row2.CreateCell( 2 );
                range = new CellRangeAddress( 2, 2, 2, 4 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( engineType );

                cell = row2.CreateCell( 5 );
                range = new CellRangeAddress( 2, 2, 5, 6 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( "上线时间:" );

                cell = row2.CreateCell( 7 );
                range = new CellRangeAddress( 2, 2, 7, 10 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( onlineTime );

                //第四行 空行
                IRow row3 = sheet.CreateRow( 3 );
                cell = row3.CreateCell( 0 );
                range = new CellRangeAddress( 3, 3, 0, 10 );
                sheet.AddMergedRegion( range );
                SetEnclosedBorderOfRegion( sheet, range );
                cell.CellStyle = CellStyle_Border;
            } catch {
            }
        }

        /// <summary>
        /// 过站信息
        /// </summary>
        private static void WriteHead2005_PS( ISheet sheet, int startIndex, DataTable dt ) {
            // Pass-station section: a title merged over columns 0 to 10, then 工位号 in column 0 and
            // five fields each merged over two columns starting at 2c + 1, that is 1, 3, 5, 7 and
            // 9, so the last field ends at column 10 in line with the title.
            try {
                //合并两列的字段 起始列分别为1 3 5 7 9
                string[] columnNames = { "到达时间", "离开时间", "在线时间", "操作者工号", "是否合格" };

                IRow titleRow = sheet.CreateRow( startIndex );
                ICell titleCell = titleRow.CreateCell( 0 );
                CellRangeAddress titleRange = new CellRangeAddress( startIndex, startIndex, 0, 10 );
                sheet.AddMergedRegion( titleRange );
                SetEnclosedBorderOfRegion( sheet, titleRange );
                titleCell.CellStyle = CellStyle_Border;
                titleCell.SetCellValue( "过站信息" );

                //列名行
                IRow headRow = sheet.CreateRow( startIndex + 1 );
                ICell cell = headRow.CreateCell( 0 );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( "工位号" );
                for ( int c = 0; c < columnNames.Length; c++ ) {
                    int firstCol = 2 * c + 1;
                    cell = headRow.CreateCell( firstCol );
                    CellRangeAddress range = new CellRangeAddress( startIndex + 1, startIndex + 1, firstCol, firstCol + 1 );
                    sheet.AddMergedRegion( range );
                    SetEnclosedBorderOfRegion( sheet, range );
                    cell.CellStyle = CellStyle_Border;
                    cell.SetCellValue( columnNames[c] );
                }

                //数据行
                for ( int i = 0; i < dt.Rows.Count; i++ ) {
                    // Data row i sits two rows below the section start, after the title and column
                    // names. Each value is read by column name, and a missing column throws,
                    // leaving the rest of the section unwritten while later sections still run.
                    int rowIndex = i + startIndex + 2;
                    IRow row = sheet.CreateRow( rowIndex );
                    cell = row.CreateCell( 0 );
                    cell.SetCellValue( dt.Rows[i]["工位号"].ToString() );
                    cell.CellStyle = CellStyle_Border;
                    for ( int c = 0; c < columnNames.Length; c++ ) {
                        int firstCol = 2 * c + 1;
                        cell = row.CreateCell( firstCol );
                        CellRangeAddress range = new CellRangeAddress( rowIndex, rowIndex, firstCol, firstCol + 1 );
                        sheet.AddMergedRegion( range );
                        SetEnclosedBorderOfRegion( sheet, range );
                        cell.CellStyle = CellStyle_Border;
                        cell.SetCellValue( dt.Rows[i][columnNames[c]].ToString() );
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// 物料信息
        /// </summary>
        private static void WriteHead2005_Material( ISheet sheet, int startIndex, DataTable dt ) {
            // Material section with the same layout as the pass-station one: 工位号 in column 0 and
            // five two-column fields from column 1 to column 10, values read by the same names as
            // the headings.
            try {
                //合并两列的字段 起始列分别为1 3 5 7 9
                string[] columnNames = { "零件数量", "零件名称", "物料号", "物料条码", "操作时间" };

                IRow titleRow = sheet.CreateRow( startIndex );
                ICell titleCell = titleRow.CreateCell( 0 );
                CellRangeAddress titleRange = new CellRangeAddress( startIndex, startIndex, 0, 10 );
                sheet.AddMergedRegion( titleRange );
                SetEnclosedBorderOfRegion( sheet, titleRange );
                titleCell.CellStyle = CellStyle_Border;
                titleCell.SetCellValue( "物料信息" );

                //列名行
                IRow headRow = sheet.CreateRow( startIndex + 1 );
                ICell cell = headRow.CreateCell( 0 );
                cell.CellStyle = CellStyle_Border;
                cell.SetCellValue( "工位号" );
                for ( int c = 0; c < columnNames.Length; c++ ) {
                    int firstCol = 2 * c + 1;
                    cell = headRow.CreateCell( firstCol );
                    CellRangeAddress range = new CellRangeAddress( startIndex + 1, startIndex + 1, firstCol, firstCol + 1 );
                    sheet.AddMergedRegion( range );
                    SetEnclosedBorderOfRegion( sheet, range );
                    cell.CellStyle = CellStyle_Border;
                    cell.SetCellValue( columnNames[c] );
                }

                //数据行
                for ( int i = 0; i < dt.Rows.Count; i++ ) {
                    int rowIndex = i + startIndex + 2;
                    IRow row = sheet.CreateRow( rowIndex );
                    cell = row.CreateCell( 0 );
                    cell.SetCellValue( dt.Rows[i]["工位号"].ToString() );
                    cell.CellStyle = CellStyle_Border;
                    for ( int c = 0; c < columnNames.Length; c++ ) {
                        int firstCol = 2 * c + 1;
                        cell = row.CreateCell( firstCol );
                        CellRangeAddress range = new CellRangeAddress( rowIndex, rowIndex, firstCol, firstCol + 1 );
                        sheet.AddMergedRegion( range );
                        SetEnclosedBorderOfRegion( sheet, range );
                        cell.CellStyle = CellStyle_Border;
                        cell.SetCellValue( dt.Rows[i][columnNames[c]].ToString() );
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// 质量信息
        /// </summary>
        private static void WriteHead2005_Quality( ISheet sheet, int startIndex, DataTable dt ) {
            // Quality section: eleven unmerged columns 0 to 10 under a merged title, each data
            // value read by the same name as its heading; a missing column stops the section.
            try {
                string[] columnNames = { "工位号", "测量位置", "测量项目", "测量值", "理论值", "上限值", "下限值", "测量单位", "生产日期", "操作者工号", "是否合格" };

                IRow titleRow = sheet.CreateRow( startIndex );
                ICell titleCell = titleRow.CreateCell( 0 );
                CellRangeAddress titleRange = new CellRangeAddress( startIndex, startIndex, 0, 10 );
                sheet.AddMergedRegion( titleRange );
                SetEnclosedBorderOfRegion( sheet, titleRange );
                titleCell.CellStyle = CellStyle_Border;
                titleCell.SetCellValue( "质量信息" );

                //列名行
                IRow headRow = sheet.CreateRow( startIndex + 1 );
                ICell cell;
                for ( int c = 0; c < columnNames.Length; c++ ) {
                    cell = headRow.CreateCell( c );
                    cell.CellStyle = CellStyle_Border;
                    cell.SetCellValue( columnNames[c] );
                }

                //数据行
                for ( int i = 0; i < dt.Rows.Count; i++ ) {
                    int rowIndex = i + startIndex + 2;
                    IRow row = sheet.CreateRow( rowIndex );
                    for ( int c = 0; c < columnNames.Length; c++ ) {
                        cell = row.CreateCell( c );
                        cell.CellStyle = CellStyle_Border;
                        cell.SetCellValue( dt.Rows[i][columnNames[c]].ToString() );
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Thin black border round a region, on an xls or an xlsx sheet.
        /// </summary>
        private static void SetEnclosedBorderOfRegion( ISheet sheet, CellRangeAddress region ) {
            RegionUtil.SetBorderTop( BorderStyle.Thin, region, sheet );
            RegionUtil.SetBorderBottom( BorderStyle.Thin, region, sheet );
            RegionUtil.SetBorderLeft( BorderStyle.Thin, region, sheet );
            RegionUtil.SetBorderRight( BorderStyle.Thin, region, sheet );
            RegionUtil.SetTopBorderColor( HSSFColor.Black.Index, region, sheet );
            RegionUtil.SetBottomBorderColor( HSSFColor.Black.Index, region, sheet );
            RegionUtil.SetLeftBorderColor( HSSFColor.Black.Index, region, sheet );
            RegionUtil.SetRightBorderColor( HSSFColor.Black.Index, region, sheet );
        }

        /// <summary>
        /// Creates the shared border style in wk and stores it in the thread-static field. GetFont
        /// returns the font the new style points at rather than a new font, so the name and size
        /// set here change that font wherever the workbook uses it.
        /// </summary>
        private static void WriteHead2005_Style_border( IWorkbook wk ) {
            CellStyle_Border = wk.CreateCellStyle();
            IFont font = CellStyle_Border.GetFont( wk );
            font.FontName = "等线";
            font.FontHeightInPoints = 11;
            CellStyle_Border.BorderTop = BorderStyle.Thin;
            CellStyle_Border.BorderBottom = BorderStyle.Thin;
            CellStyle_Border.BorderLeft = BorderStyle.Thin;
            CellStyle_Border.BorderRight = BorderStyle.Thin;
        }

        /// <summary>
        /// Creates the shared centered style, which no writer uses.
        /// </summary>
        private static void WriteHead2005_Style_center( IWorkbook wk ) {
            CellStyle_center = wk.CreateCellStyle();
            CellStyle_center.Alignment = HorizontalAlignment.Center;
            CellStyle_center.VerticalAlignment = VerticalAlignment.Bottom;
        }

        #endregion

        #region 预留报表
        public static void WriteExcel_21( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_22( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_23( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_24( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_25( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_26( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_27( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_28( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_29( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_30( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        public static void WriteExcel_99( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            bytesFile = null;
            fileExtension = "xls";
        }
        #endregion

        #region 材料清单 05
        /// <summary>
        /// 材料清单 table1=标题 table2=材料清单 table3=机床列表
        /// </summary>
        public static void WriteExcel_05( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 05 splits the data set into title rows, material rows and machine rows and
            // builds a new xls workbook from them. There is no try, so errors reach the caller,
            // and fileExtension is xls.
            bytesFile = null;
            fileExtension = "xls";
            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];
            DataTable dt3 = ds.Tables[2];
            WriteExcel_05( dt1, dt2, dt3, out bytesFile );
        }

        /// <summary>
        /// Creates an HSSF workbook; CreateExcel_05 needs one because the title is written as an
        /// HSSFRichTextString.
        /// </summary>
        public static void WriteExcel_05( DataTable dt1, DataTable dt2, DataTable dt3, out byte[] bytesFile ) {
            bytesFile = null;
            IWorkbook wk = new HSSFWorkbook();
            WriteExcel_05( ref wk, dt1, dt2, dt3 );
            OutExcelFileMemoryStream( wk, out bytesFile );
        }

        /// <summary>
        /// dt1 序号1=标题 序号2=副标题
        /// </summary>
        public static void WriteExcel_05( ref IWorkbook wk, DataTable dt1, DataTable dt2, DataTable dt3 ) {
            // Picks the title and subtitle from dt1 by 序号 1 and 2; other 序号 values are ignored,
            // and a later row with the same 序号 overwrites an earlier one.
            string title = "";
            string subTitle = "";
            for ( int i = 0; i < dt1.Rows.Count; i++ ) {
                string sn = dt1.Rows[i]["序号"].ToString();
                switch ( sn ) {
                    case "1":
                        title = dt1.Rows[i]["内容"].ToString();
                        break;
                    case "2":
                        subTitle = dt1.Rows[i]["内容"].ToString();
                        break;
                }
            }
            CreateExcel_05( ref wk, dt2, dt3, title, subTitle );
        }

        /// <summary>
        /// 材料清单 每台机床占两列(数量 金额)
        /// </summary>
        /// <param name="wk"></param>
        /// <param name="dt1">材料清单</param>
        /// <param name="dt2">机床列表</param>
        /// <param name="str1">标题</param>
        /// <param name="str2">副标题</param>
        public static void CreateExcel_05( ref IWorkbook wk, DataTable dt1, DataTable dt2, string str1, string str2 ) {
            // Lays out a material list with one column pair per distinct machine: material columns
            // from 0, machine pairs from column 7, quantity at 7 + 2i and amount at 8 + 2i, and a
            // sum row after the data. Machine quantity and amount come from dt2 columns 2 and 3 by
            // position. The material table must have at most seven columns to stay left of column
            // 7.
            ISheet sheet = wk.CreateSheet( "材料清单" );
            string sumTitle = "合计金额";
            string snNO;
            int firstMachineCol = 7;//机床列起始位置
            string machineName, w, m;
            IRow row;
            ICell cell;
            CellRangeAddress region;
            //机床号列表
            DataTable dtMachine = dt2.DefaultView.ToTable( true, new string[] { "机床号" } );

            // dtMachine holds each machine once, in order of first appearance in dt2. The styles
            // below are separate objects, so the 8-point font set on styleSmall does not reach the
            // others.
            ICellStyle styleMachine = GetBorderStyle_Thin( sheet );
            ICellStyle styleTitle = GetBorderStyle_Thin( sheet );
            ICellStyle styleSmall = GetBorderStyle_Thin( sheet );
            IFont fontSmall = wk.CreateFont();
            fontSmall.FontHeightInPoints = 8;
            styleSmall.SetFont( fontSmall );
            ICellStyle styleFirstMachine = GetBorderStyle_Thin( sheet );
            ICellStyle styleSum = GetBorderStyle_Thin( sheet );

            //标题行
            row = sheet.CreateRow( 0 );
            row.HeightInPoints = 30;
            cell = row.CreateCell( 0 );
            // Title and subtitle share one cell, split by a newline. ApplyFont's end index is
            // exclusive, so characters 0 to str1.Length - 1 get 15 points, the newline at
            // str1.Length is left out, and the rest gets 8 points.
            string titleText = str1 + "\n" + str2;
            HSSFRichTextString richTitle = new HSSFRichTextString( titleText );
            IFont fontTitle = wk.CreateFont();
            fontTitle.FontHeightInPoints = 15;
            richTitle.ApplyFont( 0, str1.Length, fontTitle );
            IFont fontSubTitle = wk.CreateFont();
            fontSubTitle.FontHeightInPoints = 8;
            richTitle.ApplyFont( str1.Length + 1, titleText.Length, fontSubTitle );
            cell.SetCellValue( richTitle );
            cell.CellStyle = styleTitle;
            for ( int i = 0; i < dtMachine.Rows.Count; i++ ) {
                machineName = dtMachine.Rows[i][0].ToString();
                // Machine names go in the first column of each pair on row 0; each pair is merged
                // at the end of the method.
                cell = row.CreateCell( 2 * i + firstMachineCol );
                cell.SetCellValue( machineName );
                cell.CellStyle = i == 0 ? styleFirstMachine : styleMachine;
            }

            //列名行
            row = sheet.CreateRow( 1 );
            for ( int i = 0; i < dt1.Columns.Count; i++ ) {
                cell = row.CreateCell( i );
                cell.SetCellValue( dt1.Columns[i].ColumnName );
                cell.CellStyle = styleSmall;
                // Widths are in 1/256 of a character: 2560 gives ten characters for column 1, 2048
                // gives eight for column 5, 1280 gives five for the others, and 1536 gives six for
                // each machine column.
                if ( i == 1 ) {
                    sheet.SetColumnWidth( i, 2560 );
                } else if ( i == 5 ) {
                    sheet.SetColumnWidth( i, 2048 );
                } else {
                    sheet.SetColumnWidth( i, 1280 );
                }
            }
            for ( int i = 0; i < dtMachine.Rows.Count; i++ ) {
                cell = row.CreateCell( 2 * i + firstMachineCol );
                cell.SetCellValue( dt2.Columns[2].ColumnName );
                cell.CellStyle = i == 0 ? styleFirstMachine : styleSmall;
                cell = row.CreateCell( 2 * i + 1 + firstMachineCol );
                cell.SetCellValue( dt2.Columns[3].ColumnName );
                cell.CellStyle = styleSmall;
                sheet.SetColumnWidth( 2 * i + firstMachineCol, 1536 );
                sheet.SetColumnWidth( 2 * i + 1 + firstMachineCol, 1536 );
            }

            //数据行
            for ( int r = 0; r < dt1.Rows.Count; r++ ) {
                // Each material row goes to sheet row r + 2. For every machine, GetItemData finds
                // the dt2 row with this 序号 and machine name, and gives an empty quantity and an
                // amount of 0 when there is none.
                snNO = dt1.Rows[r]["序号"].ToString();
                row = sheet.CreateRow( r + 2 );
                for ( int c = 0; c < dt1.Columns.Count; c++ ) {
                    cell = row.CreateCell( c );
                    cell.SetCellValue( dt1.Rows[r][c].ToString() );
                    cell.CellStyle = styleSmall;
                }
                for ( int i = 0; i < dtMachine.Rows.Count; i++ ) {
                    machineName = dtMachine.Rows[i][0].ToString();
                    GetItemData( dt2, snNO, machineName, out w, out m );
                    cell = row.CreateCell( 2 * i + firstMachineCol );
                    cell.SetCellValue( w );
                    cell.CellStyle = i == 0 ? styleFirstMachine : styleSmall;
                    cell = row.CreateCell( 2 * i + 1 + firstMachineCol );
                    cell.SetCellValue( m );
                    cell.CellStyle = styleSmall;
                }
            }

            //合计行
            int sumRowIndex = dt1.Rows.Count + 2;
            // The sum row follows the data: with 6 material rows it is row 8, and its first cell
            // reads 7, one past the row count.
            row = sheet.CreateRow( sumRowIndex );
            cell = row.CreateCell( 0 );
            cell.SetCellValue( ( dt1.Rows.Count + 1 ).ToString() );
            cell.CellStyle = styleSum;
            cell = row.CreateCell( 1 );
            cell.SetCellValue( sumTitle );
            cell.CellStyle = styleSum;
            // Column 5 holds the total of the 金额 column. Cells 2 to 4 and 6 are created only to
            // carry the border style; columns 1 to 4 become one merged label.
            string sumText = GetItemListSum( dt1 );
            cell = row.CreateCell( 5 );
            cell.SetCellValue( sumText );
            cell.CellStyle = styleSum;
            foreach ( int c in new int[] { 2, 3, 4, 6 } ) {
                cell = row.CreateCell( c );
                cell.CellStyle = styleSum;
            }
            for ( int i = 0; i < dtMachine.Rows.Count; i++ ) {
                double machineSum = 0;
                cell = row.CreateCell( 2 * i + firstMachineCol );
                cell.CellStyle = i == 0 ? styleFirstMachine : styleSmall;
                cell = row.CreateCell( 2 * i + 1 + firstMachineCol );
                cell.CellStyle = styleSmall;
                machineName = dtMachine.Rows[i][0].ToString();
                // Each machine's amount is summed over all material rows, a non-numeric amount
                // counting as 0; quantities are not summed. In the sample data GJZ1401 has 990 for
                // 序号 1 and 3089.75 for 序号 3, giving 4079.75 in column 8.
                for ( int r = 0; r < dt1.Rows.Count; r++ ) {
                    snNO = dt1.Rows[r]["序号"].ToString();
                    GetItemData( dt2, snNO, machineName, out w, out m );
                    double cur;
                    try {
                        cur = Convert.ToDouble( m );
                    } catch {
                        cur = 0;
                    }
                    machineSum += cur;
                }
                cell.SetCellValue( machineSum.ToString() );
            }

            //合并单元格
            region = new CellRangeAddress( 0, 0, 0, 6 );
            // Row 0 columns 0 to 6 hold the two-line title, the sum label spans columns 1 to 4,
            // and each machine name spans its two columns on row 0.
            sheet.AddMergedRegion( region );
            region = new CellRangeAddress( sumRowIndex, sumRowIndex, 1, 4 );
            sheet.AddMergedRegion( region );
            for ( int i = 0; i < dtMachine.Rows.Count; i++ ) {
                region = new CellRangeAddress( 0, 0, 2 * i + firstMachineCol, 2 * i + 1 + firstMachineCol );
                sheet.AddMergedRegion( region );
            }
        }

        /// <summary>
        /// Sample input for report 05 from GetTableForExcel_05, with the download name set to the
        /// material list title.
        /// </summary>
        public static void GetDataSetByJson_WriteExcel_05_Demo( out DataSet ds, out string fileName ) {
            ds = new DataSet();
            DataTable dt1, dt2, dt3;
            GetTableForExcel_05( out dt1, out dt2, out dt3 );
            fileName = "材料清单";
            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );
            ds.Tables.Add( dt3 );
        }

        /// <summary>
        /// Sample tables: title rows by 序号, six material rows, and machine rows whose 序号 points at
        /// a material, with several machines per material and some machines repeated.
        /// </summary>
        public static void GetTableForExcel_05( out DataTable dt1, out DataTable dt2, out DataTable dt3 ) {
            dt1 = new DataTable();
            dt2 = new DataTable();
            dt3 = new DataTable();

            dt1.Columns.Add( "序号" );
            dt1.Columns.Add( "内容" );

            dt2.Columns.Add( "序号" );
            dt2.Columns.Add( "材料" );
            dt2.Columns.Add( "单位" );
            dt2.Columns.Add( "数量" );
            dt2.Columns.Add( "单价" );
            dt2.Columns.Add( "金额" );
            dt2.Columns.Add( "备注" );

            dt3.Columns.Add( "序号" );
            dt3.Columns.Add( "机床号" );
            dt3.Columns.Add( "数量" );
            dt3.Columns.Add( "金额" );

            dt1.Rows.Add( new object[] { "1", "示例模具材料有限公司" } );
            dt1.Rows.Add( new object[] { "2", "2019.03.05至2019.06.09材料清单" } );

            dt2.Rows.Add( new object[] { "1", "40Cr", "KG", "3137", "9", "28233", "锻件" } );
            dt2.Rows.Add( new object[] { "2", "GCr15", "KG", "627.3", "13", "8154.9", "锻件" } );
            dt2.Rows.Add( new object[] { "3", "40Cr", "KG", "776.5", "8.5", "6600.25", "锻件" } );
            dt2.Rows.Add( new object[] { "4", "20CrMnTi", "KG", "175.4", "9", "1578.6", "锻件" } );
            dt2.Rows.Add( new object[] { "5", "38CrMnAl", "KG", "619", "15", "9285", "锻件" } );
            dt2.Rows.Add( new object[] { "6", "40Cr原材料", "KG", "160", "7", "1120", "锻件" } );

            dt3.Rows.Add( new object[] { "1", "GJZ1401", "110", "990" } );
            dt3.Rows.Add( new object[] { "1", "GJZ1392", "660", "5940" } );
            dt3.Rows.Add( new object[] { "1", "GJZ1402", "220", "1980" } );
            dt3.Rows.Add( new object[] { "1", "GJZ1388", "999", "8991" } );
            dt3.Rows.Add( new object[] { "2", "GJZ1403", "542", "7046" } );
            dt3.Rows.Add( new object[] { "2", "GJZ1314", "63", "891" } );
            dt3.Rows.Add( new object[] { "2", "GJZ1393", "22.3", "289.9" } );
            dt3.Rows.Add( new object[] { "3", "GJZ1404", "13", "110.5" } );
            dt3.Rows.Add( new object[] { "3", "GJZ1401", "363.5", "3089.75" } );
            dt3.Rows.Add( new object[] { "3", "GJZ1287", "400", "3400" } );
            dt3.Rows.Add( new object[] { "4", "GJZ1402", "175.4", "1579" } );
            dt3.Rows.Add( new object[] { "5", "GJZ7060", "120", "1800" } );
            dt3.Rows.Add( new object[] { "5", "GJZ1407", "29", "435" } );
            dt3.Rows.Add( new object[] { "5", "GJZ1403", "470", "7050" } );
            dt3.Rows.Add( new object[] { "6", "GJZ1392", "160", "1120" } );
        }
        #endregion

        #region 外购备料请款 03
        /// <summary>
        /// Shorthand for the connType overload that drops the extension result.
        /// </summary>
        public static void WriteExcel_03( string connType, DataSet ds, out byte[] bytesFile ) {
            string fileExtension;
            WriteExcel_03( connType, ds, out bytesFile, out fileExtension );
        }

        /// <summary>
        /// Shorthand for the three-argument overload that drops the extension result.
        /// </summary>
        public static void WriteExcel_03( DataSet ds, out byte[] bytesFile ) {
            string fileExtension;
            WriteExcel_03( ds, out bytesFile, out fileExtension );
        }

        /// <summary>
        /// Table1=表头 Table2=请款表体 Table3=发票
        /// </summary>
        public static void WriteExcel_03( string connType, DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 03 from template 03, looked up through connType: Tables[0] header values,
            // Tables[1] request rows, Tables[2] invoice rows joined on 序号. There is no try, so
            // errors reach the caller.
            bytesFile = null;
            string tablename = "";
            fileExtension = "xls";
            string code = "03";

            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];
            DataTable dt3 = ds.Tables[2];

            byte[] bytesModel;
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( connType, code, out tablename, out fileExtension, out bytesModel );
            WriteExcel_03( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }

        /// <summary>
        /// Table1=表头 Table2=请款表体 Table3=发票
        /// </summary>
        public static void WriteExcel_03( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Same as the connType overload but with the template lookup that takes no connection
            // selector.
            bytesFile = null;
            string tablename = "";
            fileExtension = "xls";
            string code = "03";

            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];
            DataTable dt3 = ds.Tables[2];

            byte[] bytesModel;
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out tablename, out fileExtension, out bytesModel );
            WriteExcel_03( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }

        public static void WriteExcel_03( byte[] bytes, string fileExtension, DataTable dt1, DataTable dt2, DataTable dt3, out byte[] bytesOut ) {
            // The body start row is read from template sheet 2 before any sheet is removed;
            // WriteExcel_03 then removes every sheet but the first as its last step.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel_03( wk, dt1, dt2, dt3, firstBodyRow );
            OutExcelFileMemoryStream( wk, out bytesOut );
        }

        /// <summary>
        /// Sample input for report 03: header values read from template sheet 1 plus the sample
        /// request and invoice tables.
        /// </summary>
        public static void GetDataSetByJson_WriteExcel_03_Demo( out DataSet ds, out string fileName ) {
            string code = "03";
            string tablename, fileExtension;
            byte[] bytesModel;
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out tablename, out fileExtension, out bytesModel );

            DataTable dt1 = GetSheetDatatable( bytesModel, fileExtension, 1 );
            DataTable dt2, dt3;
            GetTableForExcelPurchaseMaterialPreparationRequest( out dt2, out dt3 );

            ds = new DataSet();
            fileName = "外购备料请款";
            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );
            ds.Tables.Add( dt3 );
        }

        /// <summary>
        /// Variant for a workbook the caller has already loaded; it must still hold its template
        /// sheets 1 and 2, which are read before the extra sheets are removed.
        /// </summary>
        public static void WriteExcel_03( ref IWorkbook wk, string fileExtension, DataTable dt1, DataTable dt2, DataTable dt3, out byte[] bytesOut ) {
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel_03( wk, dt1, dt2, dt3, firstBodyRow );
            OutExcelFileMemoryStream( wk, out bytesOut );
        }

        /// <summary>
        /// Order matters: WriteHead reads the position map on sheet 1 and the body goes to sheet 0
        /// before RemoveSheetNoUsing drops sheets 1 onward.
        /// </summary>
        private static void WriteExcel_03( IWorkbook wk, DataTable dt1, DataTable dt2, DataTable dt3, int firstBodyRow ) {
            ISheet sheet = wk.GetSheetAt( 0 );
            WriteHead( wk, dt1 );
            WriteBody_03( sheet, dt2, dt3, firstBodyRow );
            RemoveSheetNoUsing( wk );
        }

        /// <summary>
        /// Sample request and invoice tables; the invoice rows point back to request rows through
        /// 序号, with up to five invoices per request.
        /// </summary>
        private static void GetTableForExcelPurchaseMaterialPreparationRequest( out DataTable dt1, out DataTable dt2 ) {
            dt1 = new DataTable();
            dt2 = new DataTable();

            dt1.Columns.Add( "序号" );
            dt1.Columns.Add( "请款时间" );
            dt1.Columns.Add( "请款人" );
            dt1.Columns.Add( "请款金额" );
            dt1.Columns.Add( "审批结果" );
            dt1.Columns.Add( "审未过原因" );
            dt1.Columns.Add( "财务审核" );
            dt1.Columns.Add( "未付原因" );

            dt1.Rows.Add( new object[] { "1", "2019/12/12", "张三", "123.22", "通过", "", "同意", "" } );
            dt1.Rows.Add( new object[] { "2", "2019/12/13", "张三", "23434.33", "未过", "原因1", "同意", "" } );
            dt1.Rows.Add( new object[] { "3", "2019/12/14", "张三", "46745.44", "通过", "", "同意", "原因2" } );
            dt1.Rows.Add( new object[] { "4", "2019/12/15", "张三", "7005.55", "通过", "", "同意", "" } );
            dt1.Rows.Add( new object[] { "5", "2019/12/16", "张三", "93367.66", "通过", "", "同意", "" } );

            dt2.Columns.Add( "序号" );
            dt2.Columns.Add( "发票号" );
            dt2.Columns.Add( "开票金额" );
            dt2.Columns.Add( "开票日期" );

            dt2.Rows.Add( new object[] { "1", "3452345265641", "34354.11", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "1", "3452345265642", "34354.12", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "1", "3452345265643", "34354.13", "2019/12/14" } );
            dt2.Rows.Add( new object[] { "1", "3452345265644", "34354.14", "2019/12/15" } );
            dt2.Rows.Add( new object[] { "1", "3452345265645", "34354.15", "2019/12/16" } );
            dt2.Rows.Add( new object[] { "2", "3452345265651", "34354.21", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "2", "3452345265652", "34354.22", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "3", "3452345265631", "34354.31", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "3", "3452345265632", "34354.32", "2019/12/13" } );
            dt2.Rows.Add( new object[] { "3", "3452345265633", "34354.33", "2019/12/14" } );
            dt2.Rows.Add( new object[] { "4", "3452345265644", "34354.41", "2019/12/15" } );
            dt2.Rows.Add( new object[] { "5", "3452345265655", "34354.51", "2019/12/16" } );
            dt2.Rows.Add( new object[] { "5", "3452345265651", "34354.52", "2019/12/12" } );
            dt2.Rows.Add( new object[] { "5", "3452345265652", "34354.53", "2019/12/13" } );
        }

        /// <summary>
        /// dt2每行按序号取dt3的多行 dt2列纵向合并
        /// </summary>
        private static void WriteBody_03( ISheet sheet, DataTable dt2, DataTable dt3, int firstBodyRow ) {
            // Master/detail body: each dt2 row takes one sheet row per dt3 row with the same 序号,
            // detail columns 1 onward go right of the master columns through CreateCellRight, and
            // master columns with two or more details merge down with the text in the top cell. A
            // dt2 row with no details takes no rows.
            ICellStyle styleBorder = sheet.Workbook.CreateCellStyle();
            styleBorder.WrapText = true;
            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;

            int cellIndex = 0;
            string snno;
            DataRow[] drs;
            string itemText;
            int rowIndex;
            int conIndex;
            int j;
            int k;
            IRow projectHeadRow;
            ICell cellLast;

            //合并单元格集合
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );
            j = firstBodyRow;
            for ( int k0 = 0; k0 < dt2.Rows.Count; k0++ ) {
                k = j;
                snno = dt2.Rows[k0]["序号"].ToString();
                // The filter compares 序号 with the value as written, so the value must form a valid
                // filter; there is no catch here, so a failure ends the report.
                drs = dt3.Select( "序号=" + snno );
                for ( int t = 0; t < drs.Length; t++ ) {
                    cellIndex = 0;
                    rowIndex = j;
                    projectHeadRow = sheet.CreateRow( rowIndex );
                    for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                        itemText = drs[t][i0].ToString();
                        conIndex = i0 + dt2.Columns.Count - 1;
                        CreateCellRight( projectHeadRow, hs_Range, itemText, rowIndex, conIndex, j, ref cellIndex, styleBorder );
                    }
                    j++;
                }

                int dtcolnum = drs.Length;
                cellIndex = 0;
                for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                    projectHeadRow = sheet.GetRow( k );
                    // When hs_Range has no range for column i0, the merge covers rows k to k +
                    // dtcolnum - 1 of that one column: two details starting at row 7 give rows 7
                    // to 8.
                    if ( dtcolnum > 1 ) {
                        conIndex = i0;
                        CellRangeAddress cellAddresses1 = (CellRangeAddress)hs_Range[conIndex];
                        if ( cellAddresses1 != null ) {
                            int firstRow1 = cellAddresses1.FirstRow + k + 1;
                            int lastRow1 = cellAddresses1.LastRow + k + 1 + dtcolnum;
                            int firstCol1 = cellAddresses1.FirstColumn;
                            int lastCol1 = cellAddresses1.LastColumn;
                            projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                        } else {
                            int firstRow1 = k;
                            int lastRow1 = k + dtcolnum - 1;
                            int firstCol1 = conIndex;
                            int lastCol1 = conIndex;
                            try {
                                projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                            } catch {
                            }
                        }
                    }
                    itemText = dt2.Rows[k0][i0].ToString();
                    for ( int t = 0; t < dtcolnum; t++ ) {
                        projectHeadRow = sheet.GetRow( t + k );
                        cellLast = projectHeadRow.CreateCell( i0 );
                        cellLast.CellStyle = styleBorder;
                        if ( t == 0 ) {
                            cellLast.SetCellValue( itemText );
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 外协加工任务单 Code 02
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        public static void WriteExcel_02( DataSet ds, out byte[] bytesFile ) {
            // Shorthand that drops the extension result.
            string fileExtension;
            WriteExcel_02( ds, out bytesFile, out fileExtension );

        }


        /// <summary>
        /// 外协加工任务单 Code 02
        /// 报表model： ds.Tables[0]  报表data：ds.Tables[1]
        /// </summary>
        /// <param name="connType"></param>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        /// <param name="fileExtension"></param>
        public static void WriteExcel_02( string connType, DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 02 from template 02, looked up through connType: Tables[0] holds header
            // values and Tables[1] body rows. There is no try, so errors reach the caller.
            bytesFile = null;
            fileExtension = "xls";

            string code = "02";
            string tablename;

            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];

            SqlServerCmd.SqlCmdExcel.FileSelectBytes( connType, code, out tablename, out fileExtension, out byte[] bytesModel );
            WriteExcel_02( bytesModel, fileExtension, dt1, dt2, out bytesFile );
        }
        /// <summary>
        /// 外协加工任务单 Code 02
        /// 报表model： ds.Tables[0]  报表data：ds.Tables[1]
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        /// <param name="fileExtension"></param>
        public static void WriteExcel_02( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Same as the connType overload but with the template lookup that takes no connection
            // selector.
            bytesFile = null;
            fileExtension = "xls";

            string code = "02";
            string tablename;

            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];

            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out tablename, out fileExtension, out byte[] bytesModel );
            WriteExcel_02( bytesModel, fileExtension, dt1, dt2, out bytesFile );
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="fileExtension">xls|xlsx</param>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="bytesOut"></param>
        public static void WriteExcel_02( byte[] bytes, string fileExtension, DataTable dt1, DataTable dt2, out byte[] bytesOut ) {
            // Loads the template, reads the body start row from sheet 2, then WriteExcel02 fills
            // header and body and trims the workbook to its first sheet before serializing.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel02( ref wk, dt1, dt2, firstBodyRow );
            OutExcelFileMemoryStream( wk, out bytesOut );
        }

        private static void WriteBody02( ISheet sheet, DataTable dt2, int firstBodyRow ) {

            // Single-level body writer: each dt2 row becomes sheet row firstBodyRow + k, and
            // header merges in hs_Range decide where values land. With header A, merged B:C, D:
            // value 0 goes to A, value 1 to B with B:C merged on this row, and later values go to
            // LastColumn + cellIndex, so D is column 3 and the next is 4.
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );
            CellRangeAddress cellAddresses = null;
            ICellStyle styleBorder = sheet.Workbook.CreateCellStyle();
            styleBorder.WrapText = true;
            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;

            int cellIndex = 0;//合并列之后的实际列偏移
            ICell cellLast;
            for ( int k = 0; k < dt2.Rows.Count; k++ ) {
                cellIndex = 0;
                cellAddresses = null;
                IRow row = sheet.CreateRow( firstBodyRow + k );

                for ( int j = 0; j < dt2.Columns.Count; j++ ) {

                    if ( hs_Range[j] != null ) {
                        cellIndex = 1;
                        cellAddresses = (CellRangeAddress)hs_Range[j];
                        for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {
                            if ( i == cellAddresses.FirstColumn ) {
                                cellLast = row.CreateCell( cellAddresses.FirstColumn );
                                cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                                cellLast.CellStyle = styleBorder;
                            } else {
                                cellLast = row.CreateCell( i );
                                cellLast.CellStyle = styleBorder;
                            }
                        }
                        // FirstRow + k + 1 equals firstBodyRow + k when the header range sits on
                        // row firstBodyRow - 1, so the horizontal merge falls on the row just
                        // created.
                        sheet.AddMergedRegion(
                            new CellRangeAddress(
                                cellAddresses.FirstRow + k + 1, cellAddresses.FirstRow + k + 1, cellAddresses.FirstColumn, cellAddresses.LastColumn ) );

                    } else {
                        if ( cellAddresses == null ) {
                            cellLast = row.CreateCell( j );
                            cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                            cellLast.CellStyle = styleBorder;
                        } else {
                            if ( cellAddresses.FirstColumn != cellAddresses.LastColumn ) {
                                cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                                cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                                cellLast.CellStyle = styleBorder;
                                cellIndex++;
                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// 外协加工任务单 Demo 从模板sheet2 sheet4读取数据
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fileName"></param>
        public static void GetDataSetByJson_WriteExcel_02_Demo( out DataSet ds, out string fileName ) {
            // Sample input for report 02 read from template sheets 1 and 3, with the download name
            // set to the report title.
            string code = "02";
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out string tablename, out string fileExtension, out byte[] bytesModel );

            DataTable dt1 = GetSheetDatatable( bytesModel, fileExtension, 1 );

            DataTable dt2 = GetSheetDatatable( bytesModel, fileExtension, 3 );

            ds = new DataSet();
            fileName = "外协加工任务单";
            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );
        }

        /// <summary>
        /// Shorthand for the connType overload that drops the extension result.
        /// </summary>
        public static void WriteExcel_04( string connType, DataSet ds, out byte[] bytesFile ) {
            string fileExtension;
            WriteExcel_04( connType, ds, out bytesFile, out fileExtension );
        }

        /// <summary>
        /// Table1=表头  Table2=表体  Table3=明细
        /// </summary>
        /// <param name="connType"></param>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        /// <param name="fileExtension"></param>
        public static void WriteExcel_04( string connType, DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Report 04 from template 04, looked up through connType: Tables[0] header values,
            // Tables[1] master rows, Tables[2] detail rows. There is no try, so errors reach the
            // caller.
            bytesFile = null;
            string tablename = "";
            fileExtension = "xls";

            string code = "04";

            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];
            DataTable dt3 = ds.Tables[2];

            SqlServerCmd.SqlCmdExcel.FileSelectBytes( connType, code, out tablename, out fileExtension, out byte[] bytesModel );
            WriteExcel_04( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }

        /// <summary>
        /// 方便外部引用
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        public static void WriteExcel_04( DataSet ds, out byte[] bytesFile ) {
            // Shorthand for the three-argument overload that drops the extension result.
            string fileExtension;
            WriteExcel_04( ds, out bytesFile, out fileExtension );
        }
        /// <summary>
        /// Table1=表头  Table2=表体  Table3=明细
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="bytesFile"></param>
        /// <param name="fileExtension"></param>
        public static void WriteExcel_04( DataSet ds, out byte[] bytesFile, out string fileExtension ) {
            // Same as the connType overload but with the template lookup that takes no connection
            // selector.
            bytesFile = null;
            string tablename = "";
            fileExtension = "xls";

            string code = "04";

            DataTable dt1 = ds.Tables[0];
            DataTable dt2 = ds.Tables[1];
            DataTable dt3 = ds.Tables[2];

            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out tablename, out fileExtension, out byte[] bytesModel );
            WriteExcel_04( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }



        #region excel04相关
        /// <summary>
        /// 自家项目报表 Demo 从模板sheet2 sheet4 sheet5读取数据
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fileName"></param>
        public static void GetDataSetByJson_WriteExcel_04_Demo( out DataSet ds, out string fileName ) {
            // Sample input for report 04 read from template sheets 1, 3 and 4.
            string code = "04";
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out string tablename, out string fileExtension, out byte[] bytesModel );

            DataTable dt1 = GetSheetDatatable( bytesModel, fileExtension, 1 );
            DataTable dt2 = GetSheetDatatable( bytesModel, fileExtension, 3 );
            DataTable dt3 = GetSheetDatatable( bytesModel, fileExtension, 4 );


            ds = new DataSet();

            fileName = "自家项目报表";
            ds.Tables.Add( dt1 );
            ds.Tables.Add( dt2 );
            ds.Tables.Add( dt3 );

        }

        /// <summary>
        /// WriteExcel04
        /// </summary>
        public static void WriteExcel04Test( out byte[] bytesFile, out string fileNameDownLoad, out string fileExtension ) {
            // Builds report 04 from template 04's own sample sheets and returns the bytes, the
            // download name and the extension.
            WriteExcel04_Bytes( out bytesFile, out fileNameDownLoad, out fileExtension );
        }
        /// <summary>
        /// 测试用 写到本地文件
        /// </summary>
        public static void WriteExcel04Test() {
            // Writes that sample report to a local file whose path is the download name as
            // returned, without adding an extension.
            WriteExcel04_Bytes( out byte[] bytes, out string fileNameDownLoad, out string fileExtension );
            CreateExcelFile( bytes, fileExtension, fileNameDownLoad );
        }

        private static void WriteExcel04_Bytes( out byte[] bytesFile, out string fileNameDownLoad, out string fileExtension ) {
            // fileNameDownLoad is the table name the template lookup returns; the three data
            // tables are read from template sheets 1, 3 and 4.
            string code = "04";
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out fileNameDownLoad, out fileExtension, out byte[] bytesModel );
            DataTable dt1 = GetSheetDatatable( bytesModel, fileExtension, 1 );
            DataTable dt2 = GetSheetDatatable( bytesModel, fileExtension, 3 );
            DataTable dt3 = GetSheetDatatable( bytesModel, fileExtension, 4 );
            WriteExcel_04( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }

        /// <summary>
        /// 模板04
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="dt3"></param>
        /// <param name="bytesFile"></param>
        public static void WriteExcel_04( DataTable dt1, DataTable dt2, DataTable dt3, out byte[] bytesFile, out string fileNameDownLoad, out string fileExtension ) {
            // Report 04 from given tables and the fixed template 04; the template lookup supplies
            // the download name and the extension.
            bytesFile = null;
            fileNameDownLoad = null;
            fileExtension = null;
            string code = "04";
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( code, out fileNameDownLoad, out fileExtension, out byte[] bytesModel );
            WriteExcel_04( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }

        /// <summary>
        /// 指定模板
        /// </summary>
        /// <param name="templateCode"></param>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="dt3"></param>
        /// <param name="bytesFile"></param>
        public static void WriteExcel_04( string templateCode, DataTable dt1, DataTable dt2, DataTable dt3, out byte[] bytesFile, out string fileNameDownLoad, out string fileExtension ) {
            // Report 04 layout on a template chosen by templateCode; the template must have the
            // same sheet structure, with the position map on sheet 1 and the start row on sheet 2.
            bytesFile = null;
            fileNameDownLoad = null;
            fileExtension = null;
            SqlServerCmd.SqlCmdExcel.FileSelectBytes( templateCode, out fileNameDownLoad, out fileExtension, out byte[] bytesModel );
            WriteExcel_04( bytesModel, fileExtension, dt1, dt2, dt3, out bytesFile );
        }


        /// <summary>
        /// 合并
        /// </summary>
        /// <param name="fileExtension">xls|xlsx</param>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="dt3"></param>
        /// <param name="bytesOut"></param>
        public static void WriteExcel_04( byte[] bytes, string fileExtension, DataTable dt1, DataTable dt2, DataTable dt3, out byte[] bytesOut ) {
            // Fills template sheet 0: header through the position map on sheet 1, body start from
            // sheet 2, master/detail body by WriteBody04, then every sheet but the first removed
            // before serializing.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );

            int firstBodyRow = GetBottomIndex( wk );

            ISheet ss = wk.GetSheetAt( 0 );
            WriteHead( wk, dt1 );
            WriteBody04( ss, dt2, dt3, firstBodyRow );
            ss = wk.GetSheetAt( 0 );
            RemoveSheetNoUsing( wk );
            ss = wk.GetSheetAt( 0 );
            OutExcelFileMemoryStream( ref wk, out bytesOut );
            ss = wk.GetSheetAt( 0 );
        }

        /// <summary>
        /// dt2每行按序号取dt3的多行 dt2列纵向合并
        /// </summary>
        private static void WriteBody04( ISheet sheet, DataTable dt2, DataTable dt3, int firstBodyRow ) {
            // Same master/detail layout as WriteBody_03, but details are matched by
            // GetRowsByRowNo, which compares integers: 序号 01 in dt2 matches 1 in dt3's first
            // column. A 序号 that is not an integer throws to the caller.
            ICellStyle styleBorder = sheet.Workbook.CreateCellStyle();
            styleBorder.WrapText = true;
            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;

            int cellIndex = 0;
            int dt2num;
            DataRow[] drs;
            string itemText;
            int rowIndex;
            int conIndex;
            int j;
            int k;
            IRow projectHeadRow;
            ICell cellLast;

            //合并单元格集合
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );
            j = firstBodyRow;
            for ( int k0 = 0; k0 < dt2.Rows.Count; k0++ ) {
                k = j;
                dt2num = Convert.ToInt32( dt2.Rows[k0]["序号"] );
                drs = GetRowsByRowNo( dt2num, dt3 );
                for ( int t = 0; t < drs.Length; t++ ) {
                    cellIndex = 0;
                    rowIndex = j;
                    projectHeadRow = sheet.CreateRow( rowIndex );
                    for ( int i0 = 1; i0 < dt3.Columns.Count; i0++ ) {
                        itemText = drs[t][i0].ToString();
                        conIndex = i0 + dt2.Columns.Count - 1;
                        CreateCellRight( projectHeadRow, hs_Range, itemText, rowIndex, conIndex, j, ref cellIndex, styleBorder );
                    }
                    j++;
                }

                int dtcolnum = drs.Length;
                cellIndex = 0;
                for ( int i0 = 0; i0 < dt2.Columns.Count; i0++ ) {
                    projectHeadRow = sheet.GetRow( k );
                    // With two or more details, each master column merges down over the block;
                    // without a header range the span is rows k to k + dtcolnum - 1 of that
                    // column.
                    if ( dtcolnum > 1 ) {
                        conIndex = i0;
                        CellRangeAddress cellAddresses1 = (CellRangeAddress)hs_Range[conIndex];
                        if ( cellAddresses1 != null ) {
                            int firstRow1 = cellAddresses1.FirstRow + k + 1;
                            int lastRow1 = cellAddresses1.LastRow + k + 1 + dtcolnum;
                            int firstCol1 = cellAddresses1.FirstColumn;
                            int lastCol1 = cellAddresses1.LastColumn;
                            projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                        } else {
                            int firstRow1 = k;
                            int lastRow1 = k + dtcolnum - 1;
                            int firstCol1 = conIndex;
                            int lastCol1 = conIndex;
                            try {
                                projectHeadRow.Sheet.AddMergedRegion( new CellRangeAddress( firstRow1, lastRow1, firstCol1, lastCol1 ) );//合并单元格
                            } catch {
                            }
                        }
                    }
                    itemText = dt2.Rows[k0][i0].ToString();
                    for ( int t = 0; t < dtcolnum; t++ ) {
                        projectHeadRow = sheet.GetRow( t + k );
                        cellLast = projectHeadRow.CreateCell( i0 );
                        cellLast.CellStyle = styleBorder;
                        if ( t == 0 ) {
                            cellLast.SetCellValue( itemText );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取首列等于rowNo的行
        /// </summary>
        /// <param name="rowNo"></param>
        /// <param name="dt"></param>
        /// <returns></returns>

        private static DataRow[] GetRowsByRowNo( int rowNo, DataTable dt ) {
            // Returns copies of the rows whose first column converts to rowNo, in table order. The
            // copies live in a clone of dt's schema, so they are detached from dt. Every
            // first-column value must convert to int, or the call throws.
            DataTable tempDt = dt.Clone();

            foreach ( DataRow dr in dt.Rows ) {
                if ( Convert.ToInt32( dr[0] ) == rowNo ) {
                    tempDt.Rows.Add( dr.ItemArray );
                }
            }
            return tempDt.Select();
        }

        /// <summary>
        /// 03 04
        /// </summary>
        /// <param name="row"></param>
        /// <param name="hs_Range"></param>
        /// <param name="itemText"></param>
        /// <param name="conIndex">序号列位置</param>
        /// <param name="cellIndex"></param>
        private static void CreateCellRight( IRow row, Hashtable hs_Range, string itemText, int rowIndex, int conIndex, int rangeLastRow, ref int cellIndex, ICellStyle styleBorder ) {
            // Detail value writer for WriteBody_03 and WriteBody04. Without a header range at
            // conIndex the styled text goes to column conIndex; with one, it goes into the range's
            // first column, styled cells are created across the range and a merged region is
            // added.
            CellRangeAddress cellAddresses;
            ICell cellLast;
            cellAddresses = null;
            if ( hs_Range[conIndex] != null ) {
                cellIndex = 1;
                cellAddresses = (CellRangeAddress)hs_Range[conIndex];
                for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {
                    if ( i == cellAddresses.FirstColumn ) {
                        cellLast = row.CreateCell( cellAddresses.FirstColumn );
                        cellLast.SetCellValue( itemText );
                        cellLast.CellStyle = styleBorder;
                    } else {
                        cellLast = row.CreateCell( i );
                        cellLast.CellStyle = styleBorder;
                    }
                }
                //合并并移动
                row.Sheet.AddMergedRegion( new CellRangeAddress
                  (
                    cellAddresses.FirstRow + rowIndex + 1, cellAddresses.LastRow + rowIndex + 1 + rangeLastRow,
                    cellAddresses.FirstColumn, cellAddresses.LastColumn ) );//合并单元格
            } else {
                if ( cellAddresses == null ) {
                    cellLast = row.CreateCell( conIndex );
                    cellLast.CellStyle = styleBorder;
                    cellLast.SetCellValue( itemText );
                } else {
                    cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                    cellLast.SetCellValue( itemText );
                    cellLast.CellStyle = styleBorder;
                    cellIndex = cellIndex + 1;
                }
            }
        }
        #endregion

        #region Excel转PDF
        /// <summary>
        /// 将Excel文档保存为PDF
        /// </summary>
        /// <param name="bytesExcel"></param>
        /// <param name="bytesPdf"></param>
        public static void CreateExcelBytesToPdfBytes( byte[] bytesExcel, out byte[] bytesPdf ) {
            // Converts xls or xlsx bytes to PDF bytes with Spire.Xls, loading the workbook from
            // one memory stream and saving the PDF into another.
            bytesPdf = null;
            Spire.Xls.Workbook excel = new Spire.Xls.Workbook();
            MemoryStream ms = new MemoryStream( bytesExcel );
            excel.LoadFromStream( ms );

            MemoryStream stream = new MemoryStream();
            excel.SaveToStream( stream, Spire.Xls.FileFormat.PDF );
            bytesPdf = stream.ToArray();
        }

        /// <summary>
        /// 将Excel文档保存为PDF
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="pathfile">pathfile+pdf</param>
        public static void CreateExcelFilePDF( byte[] bytes, string pathfile ) {
            // Appends .pdf to the given path and saves the loaded workbook there as PDF, replacing
            // the path's previous content.
            pathfile += ".pdf";
            Spire.Xls.Workbook excel = new Spire.Xls.Workbook();
            MemoryStream ms = new MemoryStream( bytes );
            ms.Write( bytes, 0, bytes.Length );
            ms.Seek( 0, SeekOrigin.Begin );
            excel.LoadFromStream( ms );

            excel.SaveToFile( pathfile, Spire.Xls.FileFormat.PDF );
        }

        /// <summary>
        /// Loads the bytes into a Spire.Xls workbook; the stream is at position 0 before
        /// LoadFromStream reads it.
        /// </summary>
        public static Spire.Xls.Workbook GetWorkbook( byte[] bytes ) {
            Spire.Xls.Workbook book = null;
            book = new Spire.Xls.Workbook();
            MemoryStream ms = new MemoryStream( bytes );
            ms.Write( bytes, 0, bytes.Length );
            ms.Seek( 0, SeekOrigin.Begin );
            book.LoadFromStream( ms );
            return book;
        }

        #endregion


        /// <summary>
        /// 读取工作簿中sheetIndex的数据 fileExtension-xls/xlsx,bytes-文件的bytes
        /// </summary>
        public static DataTable GetSheetDatatable( byte[] bytes, string fileExtension, int sheetIndex ) {
            // Reads sheet sheetIndex of a workbook given as bytes into a table of text values; the
            // extension must be exactly xls or xlsx.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            return GetSheetDatatable( wk, sheetIndex );
        }

        /// <summary>
        /// Reads sheet sheetIndex of a workbook file, chosen by the extension in its path, into a
        /// table of text values.
        /// </summary>
        public static DataTable GetSheetDatatable( string filename, int sheetIndex ) {
            IWorkbook wk = GetHSSFWorkbook( filename );
            return GetSheetDatatable( wk, sheetIndex );
        }

        private static DataTable GetSheetDatatable( IWorkbook wk, int sheetIndex ) {
            ISheet sheet = wk.GetSheetAt( sheetIndex );
            return GetSheetDatatable( sheet, sheetIndex );
        }

        private static DataTable GetSheetDatatable( ISheet sheet, int sheetIndex ) {

            // The first physically present row gives the column names through ICell.ToString, and
            // later rows give text values. Empty sheet rows are not enumerated, so they do not
            // appear. A gap in the header makes GetCell(j) null and throws, and a data row wider
            // than the header throws at dataRow[i].
            DataTable dataTable = new DataTable();
            System.Collections.IEnumerator rows = sheet.GetRowEnumerator();

            int rowIndex = 0;
            while ( rows.MoveNext() ) {
                IRow row = (IRow)rows.Current;

                if ( rowIndex == 0 ) {

                    for ( int j = 0; j < row.LastCellNum; j++ ) {
                        //表头
                        dataTable.Columns.Add( row.GetCell( j ).ToString() );
                    }
                } else {
                    DataRow dataRow = dataTable.NewRow();
                    for ( int i = 0; i < row.LastCellNum; i++ ) {
                        ICell cell = row.GetCell( i );
                        if ( cell == null ) {
                            dataRow[i] = null;
                        } else {
                            dataRow[i] = cell.ToString();
                        }
                    }
                    dataTable.Rows.Add( dataRow );
                }
                rowIndex++;
            }
            return dataTable;
        }

        /// <summary>
        /// Writes wk to pathfile, replacing any existing file, and closes the stream when done.
        /// </summary>
        private static void CreateExcelFile( IWorkbook wk, string pathfile ) {
            using ( FileStream wr = new FileStream( pathfile, FileMode.Create ) ) {
                wk.Write( wr );
            }
        }
        /// <summary>
        /// 用于测试目的，将导出的文件写到本地
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="fileExtension"></param>
        /// <param name="pathfile"></param>
        public static void CreateExcelFile( byte[] bytes, string fileExtension, string pathfile ) {
            // Parses the bytes with GetHSSFWorkbook and writes the workbook back out to pathfile,
            // replacing any existing file.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            using ( FileStream wr = new FileStream( pathfile, FileMode.Create ) ) {
                wk.Write( wr );
            }
        }

        /// <summary>
        /// Demo 空数据集
        /// </summary>
        /// <param name="type"></param>
        /// <param name="ds"></param>
        /// <param name="fileName"></param>
        public static void GetDataSetByJson_WriteExcel_Demo( string type, out DataSet ds, out string fileName ) {

            // Returns an empty data set with a fixed file name, whatever type is passed.
            fileName = "fileName";
            ds = new DataSet();
        }

        /// <summary>
        /// Save adaptively
        /// </summary>
        /// <param name="wk"></param>
        /// <param name="bytes"></param>
        private static void OutExcelFileMemoryStream( IWorkbook wk, out byte[] bytes ) {
            // Serializes the whole workbook; ToArray copies the stream's content regardless of its
            // position.
            MemoryStream stream = new MemoryStream();
            wk.Write( stream );
            bytes = stream.ToArray();
        }

        /// <summary>
        /// Save adaptively
        /// </summary>
        /// <param name="wk"></param>
        /// <param name="bytes"></param>
        private static void OutExcelFileMemoryStream( ref IWorkbook wk, out byte[] bytes ) {
            // Same as the non-ref overload; the workbook reference is only read.
            MemoryStream stream = new MemoryStream();
            wk.Write( stream );
            bytes = stream.ToArray();
        }

        #endregion

        #region 公共
        /// <summary>
        /// 按扩展名读取xls/xlsx文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static IWorkbook GetHSSFWorkbook( string filePath ) {
            // Opens filePath and picks XSSF when the path contains .xlsx after its first
            // character, else HSSF when it contains .xls; the .xlsx test must come first since
            // .xls is part of it. Any other path returns null.
            FileStream fs = null;
            IWorkbook wk = null;//操作的对象
            using ( fs = File.OpenRead( filePath ) ) {
                // 2007版本
                if ( filePath.IndexOf( ".xlsx" ) > 0 )
                    wk = new XSSFWorkbook( fs );
                // 2003版本            
                else if ( filePath.IndexOf( ".xls" ) > 0 )
                    wk = new HSSFWorkbook( fs );
            }
            return wk;
        }



        /// <summary>
        /// 按扩展名从bytes读取xls/xlsx
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        private static IWorkbook GetHSSFWorkbook( byte[] bytes, string fileExtension ) {

            // Chooses the reader by exact, case-sensitive extension text xls or xlsx. Any other
            // text, or bytes that fail to parse, give null, and callers then fail on their first
            // sheet access.
            IWorkbook workbook = null;
            MemoryStream ms = new MemoryStream();
            try {
                ms.Write( bytes, 0, bytes.Length );
                ms.Seek( 0, SeekOrigin.Begin );

                if ( fileExtension == "xlsx" ) {
                    try {
                        workbook = new XSSFWorkbook( ms );
                    } catch ( Exception ) {


                    }
                } else if ( fileExtension == "xls" ) {
                    workbook = new HSSFWorkbook( ms );
                }
            } catch {

            }
            return workbook;
        }

        /// <summary>
        /// 只保留第一个Sheet
        /// </summary>
        /// <param name="wk"></param>
        private static void RemoveSheetNoUsing( IWorkbook wk ) {
            // Removes sheets from the last one down to index 1 so the indices still to remove stay
            // valid: with four sheets it removes 3, then 2, then 1. Callers must finish reading
            // sheets 1 and 2 before this runs.
            int sheetnum = wk.NumberOfSheets;

            for ( int i = 1; i < sheetnum; i++ ) {
                wk.RemoveSheetAt( sheetnum - i );
            }
        }

        private static void WriteHead( IWorkbook wk, DataTable dt1 ) {
            // Template sheet 1 is the position map: each of its rows gives 序号, 行号 and 列号, read as
            // a table whose names come from that sheet's first row.
            ISheet sheet = wk.GetSheetAt( 0 );
            DataTable dt0 = GetSheetDatatable( wk, 1 );
            WriteHead( sheet, dt0, dt1 );
        }

        private static void WriteHead( ISheet sheet, DataTable dt0, DataTable dt1 ) {
            int row;
            int col;
            int pos;
            string val;
            // For each value row, 序号 is looked up in the map and 内容 written as text at the map's
            // 0-based 行号 and 列号; a 序号 missing from the map is skipped. The target cell must exist
            // in sheet 0, so an entry with 行号 0 and 列号 4 writes into an existing E1.
            for ( int i = 0; i < dt1.Rows.Count; i++ ) {
                pos = Convert.ToInt32( dt1.Rows[i]["序号"] );
                val = dt1.Rows[i]["内容"].ToString();
                if ( GetDataTableValueBySn( pos, dt0, out row, out col ) ) {
                    ICell cell = sheet.GetRow( row ).GetCell( col );
                    cell.SetCellValue( val );
                }
            }

        }

        /// <summary>
        /// Get Row Col with base model and pos
        /// </summary>
        private static bool GetDataTableValueBySn( int sn, DataTable dt0, out int row, out int col ) {
            // Scans dt0 for the first row whose 序号 equals sn and returns its 行号 and 列号 as 0-based
            // indices. A null map or no match returns false with both outputs 0; a map value that
            // fails to convert ends the scan and also returns false.
            row = 0;
            col = 0;
            if ( dt0 == null )
                return false;
            else {
                try {
                    int snDt0;
                    for ( int i = 0; i < dt0.Rows.Count; i++ ) {
                        snDt0 = Convert.ToInt32( dt0.Rows[i]["序号"] );
                        if ( sn == snDt0 ) {
                            row = Convert.ToInt32( dt0.Rows[i]["行号"] );
                            col = Convert.ToInt32( dt0.Rows[i]["列号"] );
                            return true;
                        }
                    }
                } catch {

                }
                return false;
            }
        }

        /// <summary>
        /// 细边框 居中 自动换行 样式
        /// </summary>
        /// <param name="sheet"></param>
        public static ICellStyle GetBorderStyle_Thin( ISheet sheet ) {
            // Creates a new style in the sheet's workbook on each call: wrapped text, centered
            // both ways, thin border on all sides. Callers make one per sheet and share it across
            // cells, since the workbook keeps every style created.
            ICellStyle styleBorder = sheet.Workbook.CreateCellStyle();
            styleBorder.WrapText = true;
            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;
            return styleBorder;
        }


        /// <summary>
        /// Sheet 列宽自适应
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="dt"></param>
        private static void Sheet_AutoSizeColumn( ISheet sheet, DataTable dt ) {
            // Auto-sizes the first dt.Columns.Count columns to their current content, so it must
            // run after the cells are written.
            for ( int i = 0; i < dt.Columns.Count; i++ ) {
                sheet.AutoSizeColumn( i );
            }
        }

        /// <summary>
        /// Sheet 列宽自适应
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="columnCount"></param>
        private static void Sheet_AutoSizeColumn( ISheet sheet, int columnCount ) {
            // Auto-sizes columns 0 to columnCount - 1 to their current content.
            for ( int i = 0; i < columnCount; i++ ) {
                sheet.AutoSizeColumn( i );
            }
        }

        ///<summary>
        ///设置宽度
        ///</summary>
        ///<param name="sheet"></param>
        ///<param name="dt"></param>
        private static void SetColumnsWidth( ISheet sheet, DataTable dt ) {
            // Sets each column's width from dt row 0 by position, for as many columns as sheet row
            // 0 has cells. Widths are in 1/256 of a character, and a value that fails to convert
            // leaves that column's width unchanged.
            IRow row = sheet.GetRow( 0 );
            for ( int colIndex = 0; colIndex < row.LastCellNum; colIndex++ ) {
                try {
                    int columnWidth = Convert.ToInt32( dt.Rows[0][colIndex] );
                    sheet.SetColumnWidth( colIndex, columnWidth );
                } catch {
                }
            }
        }

        ///<summary>
        ///设置细边框
        ///</summary>
        ///<param name="sheet"></param>
        private static void SetCellThin( ISheet sheet ) {
            // Gives every existing cell of the sheet one new thin-border style, replacing any
            // style it had.
            ICellStyle styleBorder = GetBorderStyle_Thin( sheet );
            for ( int k = 0; k <= sheet.LastRowNum; k++ ) {
                IRow row = sheet.GetRow( k );
                if ( row == null ) {
                    continue;
                }

                for ( int cellIndex = 0; cellIndex <= row.LastCellNum; cellIndex++ ) {
                    if ( row.GetCell( cellIndex ) == null ) {
                        continue;
                    }
                    row.GetCell( cellIndex ).CellStyle = styleBorder;
                }
            }
        }





        #region  MESWord WriteExcel
        /// <summary>
        /// 单元格地址(如B3)转行列号
        /// </summary>
        public static void GetExcelRowColumn( string cellAddress, out int row, out int column ) {
            //分离字母和数字
            var digits = System.Text.RegularExpressions.Regex.Replace( cellAddress, "[a-z]", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase );//分离出数字
            // Splits the address into letters and digits: B3 gives letters B and digits 3, so
            // column 1 and row 2, both 0-based. The digits must parse as an integer, so an address
            // without a row number throws.
            var letters = System.Text.RegularExpressions.Regex.Replace( cellAddress, "[0-9]", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase );//分离出字母
            column = ToIndex( letters );

            row = Convert.ToInt32( digits ) - 1;
        }

        /// <summary>
        /// 列名(A B ... AA)转列号 从0开始
        /// </summary>
        public static int ToIndex( string columnName ) {
            // Column letters are read as a base-26 number with A worth 1: AB is 1 * 26 + 2 = 28,
            // and subtracting 1 gives index 27. The check throws only when the text has no letter
            // at all.
            if ( !System.Text.RegularExpressions.Regex.IsMatch( columnName.ToUpper(), "[A-Z]+" ) ) {
                throw new Exception( "invalid parameter" );
            }
            int index = 0;
            char[] chars = columnName.ToUpper().ToCharArray();
            for ( int i = 0; i < chars.Length; i++ ) {
                index += ( chars[i] - 'A' + 1 ) * (int)Math.Pow( 26, chars.Length - i - 1 );
            }
            return index - 1;
        }

        /// <summary>
        /// 列号(从0开始)转列名
        /// </summary>
        public static string ToName( int index ) {
            // Builds the name right to left; after the first letter each step subtracts 1, because
            // the letters have no zero digit. For 27: 27 % 26 = 1 gives B and leaves 1, then 1 - 1
            // = 0 gives A, so AB; 25 gives Z and 26 gives AA.
            if ( index < 0 ) {
                throw new Exception( "invalid parameter" );
            }
            List<string> chars = new List<string>();
            do {
                if ( chars.Count > 0 ) index--;
                chars.Insert( 0, ( (char)( index % 26 + 'A' ) ).ToString() );
                index = ( index - index % 26 ) / 26;
            } while ( index > 0 );
            return string.Join( string.Empty, chars.ToArray() );
        }

        /// <summary>
        /// 读取模板文件 写入结果文件
        /// </summary>
        public static void WriteExcel02( string file0, DataTable dt1, DataTable dt2, string file1 ) {
            // Fills template file0 with the report-02 layout and writes the result to file1.
            IWorkbook wk = GetHSSFWorkbook( file0 );
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel02( ref wk, dt1, dt2, firstBodyRow );
            CreateExcelFile( wk, file1 );

        }

        /// <summary>
        /// 从数据库读取的excel模板bytes 写入结果文件
        /// 基础数据dt1写入表头
        /// 报表数据dt2写入表体
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="fileExtension"></param>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="file1"></param>
        public static void WriteExcel02( byte[] bytes, string fileExtension, DataTable dt1, DataTable dt2, string file1 ) {
            // Fills template bytes with the report-02 layout and writes the result to file1.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel02( ref wk, dt1, dt2, firstBodyRow );
            CreateExcelFile( wk, file1 );
        }

        /// <summary>
        /// 读取模板文件 输出bytes
        /// </summary>
        public static void WriteExcel02( string file0, DataTable dt1, DataTable dt2, out byte[] bytes ) {
            // Fills template file0 with the report-02 layout and returns the result as bytes.
            bytes = null;
            IWorkbook wk = GetHSSFWorkbook( file0 );
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel02( ref wk, dt1, dt2, firstBodyRow );
            OutExcelFileMemoryStream( wk, out bytes );

        }


        /// <summary>
        /// 模板bytes 输出bytes
        /// </summary>
        public static void WriteExcel02( byte[] bytes, string fileExtension, DataTable dt1, DataTable dt2, out byte[] bytesOut ) {
            // Fills template bytes with the report-02 layout and returns the result as bytes.
            IWorkbook wk = GetHSSFWorkbook( bytes, fileExtension );
            int firstBodyRow = GetBottomIndex( wk );
            WriteExcel02( ref wk, dt1, dt2, firstBodyRow );
            OutExcelFileMemoryStream( wk, out bytesOut );

        }


        private static void WriteExcel02( ref IWorkbook wk, DataTable dt1, DataTable dt2, int firstBodyRow ) {
            // Header first, through the position map on sheet 1. If the template has rows at or
            // below firstBodyRow, they move down by the body's row count: with firstBodyRow 6,
            // last row 9 and 4 body rows, rows 6 to 9 move to 10 to 13 and the body fills 6 to 9.
            // Extra sheets go last, after all reads.
            ISheet sheet = wk.GetSheetAt( 0 );
            //基础数据表格
            WriteHead( wk, dt1 );
            if ( sheet.LastRowNum < firstBodyRow ) { } else {
                sheet.ShiftRows( firstBodyRow, sheet.LastRowNum, dt2.Rows.Count, true, true );
            }
            WriteBody02( sheet, dt2, firstBodyRow );//在Excel中新建的行要求不能是合并的行
            RemoveSheetNoUsing( wk );


        }

        /// <summary>
        /// 本地测试数据
        /// </summary>
        private static void GetExcel2() {
            DataTable dtmodel = new DataTable();
            dtmodel.Columns.Add( "序号" );
            dtmodel.Columns.Add( "行" );
            dtmodel.Columns.Add( "列" );
            dtmodel.Columns.Add( "内容" );

            dtmodel.Rows.Add( new object[] { "1", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "2", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "3", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "4", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "5", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "6", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "7", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "8", "1", "2", "GJ410100W103190610" } );
            dtmodel.Rows.Add( new object[] { "1", "1", "2", "GJ410100W103190610" } );


        }

        /// <summary>
        /// 计算金额合计
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private static string GetItemListSum( DataTable dt ) {

            // Adds up the 金额 column over all rows, treating a missing or non-numeric value as 0,
            // and returns the total as text in the current culture: values 12.5 and abc give 12.5.
            double pay = 0;
            double cur;
            for ( int i = 0; i < dt.Rows.Count; i++ ) {
                try {
                    cur = Convert.ToDouble( dt.Rows[i]["金额"] );
                } catch {
                    cur = 0;
                }

                pay += cur;
            }
            return pay.ToString();
        }

        /// <summary>
        /// 按序号和机床号取数量和金额
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="snNO"></param>
        /// <param name="machineName"></param>
        /// <param name="w"></param>
        /// <param name="m"></param>
        private static void GetItemData( DataTable dt, string snNO, string machineName, out string w, out string m ) {
            // Both values are quoted as text with single quotes doubled. The first match gives
            // column 2 as quantity and column 3 as amount by position; no match gives an empty
            // quantity and an amount of 0, which the sum loop can still convert.
            string find = "序号='" + snNO.Replace( "'", "''" ) + "' and 机床号='" + machineName.Replace( "'", "''" ) + "'";
            DataRow[] dr = dt.Select( find );
            if ( dr.Length != 0 ) {
                w = dr[0].ItemArray[2].ToString();
                m = dr[0].ItemArray[3].ToString();
            } else {
                w = "";
                m = "0";
            }
        }


        /// <summary>
        /// 表体 按模板表头行的合并列写入
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="dt2"></param>
        /// <param name="firstBodyRow"></param>
        private static void WriteBody( ISheet sheet, DataTable dt2, int firstBodyRow ) {

            // Single-level body writer used by WriteExcel01 and report 1001: each dt2 row becomes
            // sheet row firstBodyRow + k, and a header merge in hs_Range spreads a value across
            // the merged columns.
            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );
            CellRangeAddress cellAddresses = null;
            ICellStyle styleBorder = sheet.Workbook.CreateCellStyle();
            styleBorder.WrapText = true;
            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;

            int cellIndex = 0;//合并列之后的实际列偏移
            ICell cellLast;
            for ( int k = 0; k < dt2.Rows.Count; k++ ) {
                int mergeOffset = 0;
                cellIndex = 0;
                cellAddresses = null;
                IRow row = sheet.CreateRow( firstBodyRow + k );

                for ( int j = 0; j < dt2.Columns.Count; j++ ) {

                    // With header A, merged B:C, D: value 0 goes to column 0; value 1 goes to
                    // column 1 and B:C is merged on this row, raising mergeOffset to 1; value 2
                    // then lands at 1 + 2 = 3, column D.
                    if ( hs_Range[j] != null ) {
                        cellIndex = 1;
                        cellAddresses = (CellRangeAddress)hs_Range[j];
                        for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {
                            if ( i == cellAddresses.FirstColumn ) {
                                cellLast = row.CreateCell( cellAddresses.FirstColumn );
                                cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                                cellLast.CellStyle = styleBorder;
                            } else {
                                cellLast = row.CreateCell( i );
                                cellLast.CellStyle = styleBorder;
                            }
                        }
                        if ( cellAddresses.FirstColumn != cellAddresses.LastColumn ) {
                            // A range on the header row firstBodyRow - 1 makes FirstRow + k + 1
                            // equal firstBodyRow + k, the row just created; a single-column range
                            // needs no merge.
                            sheet.AddMergedRegion(
                                new CellRangeAddress(
                                    cellAddresses.FirstRow + k + 1, cellAddresses.FirstRow + k + 1, cellAddresses.FirstColumn, cellAddresses.LastColumn ) );
                        }
                        // The columns after the range move right by its extra width.
                        mergeOffset += cellAddresses.LastColumn - cellAddresses.FirstColumn;
                        cellAddresses = null;

                    } else {
                        if ( cellAddresses == null ) {
                            cellLast = row.CreateCell( mergeOffset + j );
                            cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                            cellLast.CellStyle = styleBorder;
                        } else {
                            if ( cellAddresses.FirstColumn != cellAddresses.LastColumn ) {
                                cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                                cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                                cellLast.CellStyle = styleBorder;
                                cellIndex++;
                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// 表体 行高800 合并列后顺延列位置
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="dt2"></param>
        /// <param name="firstBodyRow"></param>
        private static void WriteBody10( ISheet sheet, DataTable dt2, int firstBodyRow ) {

            Hashtable hs_Range = GetMergeCell( firstBodyRow, sheet );
            CellRangeAddress cellAddresses = null;
            ICellStyle styleBorder = sheet.Workbook.CreateCellStyle();
            styleBorder.WrapText = true;
            styleBorder.Alignment = HorizontalAlignment.Center;
            styleBorder.VerticalAlignment = VerticalAlignment.Center;
            styleBorder.BorderBottom = BorderStyle.Thin;
            styleBorder.BorderLeft = BorderStyle.Thin;
            styleBorder.BorderRight = BorderStyle.Thin;
            styleBorder.BorderTop = BorderStyle.Thin;

            int cellIndex = 0;//合并列之后的实际列偏移
            ICell cellLast;
            for ( int k = 0; k < dt2.Rows.Count; k++ ) {
                int mergeOffset = 0;
                cellIndex = 0;
                cellAddresses = null;
                IRow row = sheet.CreateRow( firstBodyRow + k );
                row.Height = 800;

                for ( int j = 0; j < dt2.Columns.Count; j++ ) {

                    if ( hs_Range[j] != null ) {
                        cellIndex = 1;
                        cellAddresses = (CellRangeAddress)hs_Range[j];
                        for ( int i = cellAddresses.FirstColumn; i <= cellAddresses.LastColumn; i++ ) {
                            if ( i == cellAddresses.FirstColumn ) {
                                cellLast = row.CreateCell( cellAddresses.FirstColumn );
                                cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                                cellLast.CellStyle = styleBorder;
                            } else {
                                cellLast = row.CreateCell( i );
                                cellLast.CellStyle = styleBorder;
                            }
                            mergeOffset++;
                        }
                        if ( cellAddresses.FirstColumn != cellAddresses.LastColumn ) {
                            mergeOffset--;
                            sheet.AddMergedRegion(
                                new CellRangeAddress(
                                    cellAddresses.FirstRow + k + 1, cellAddresses.FirstRow + k + 1, cellAddresses.FirstColumn, cellAddresses.LastColumn ) );
                        }
                        cellAddresses = null;

                    } else {
                        if ( cellAddresses == null ) {
                            cellLast = row.CreateCell( mergeOffset + j );
                            cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                            cellLast.CellStyle = styleBorder;
                        } else {
                            if ( cellAddresses.FirstColumn != cellAddresses.LastColumn ) {
                                cellLast = row.CreateCell( cellAddresses.LastColumn + cellIndex );
                                cellLast.SetCellValue( dt2.Rows[k][j].ToString() );
                                cellLast.CellStyle = styleBorder;
                                cellIndex++;
                            }
                        }
                    }
                }

            }

        }
        #endregion

        #endregion


        #region WriteBody 

        /// <summary>
        /// 模板第三个sheet的A2单元格(第2行第1列)记录表体起始行
        /// </summary>
        private static int GetBottomIndex( IWorkbook wk ) {
            // The body start row is read from the third template sheet, row 1, cell 0 (cell A2),
            // as text converted to int; that sheet, row and cell must exist.
            string temp = wk.GetSheetAt( 2 ).GetRow( 1 ).GetCell( 0 ).ToString();
            return Convert.ToInt32( temp );
        }
        /// <summary>
        /// 记录表头最后一行的列合并范围
        /// </summary>
        /// <returns></returns>
        private static Hashtable GetMergeCell( int firstBodyRow, ISheet sheet ) {
            CellRangeAddress cellAddresses;
            // Reads row firstBodyRow - 1, the last header row, and gives each logical column a key
            // from 0: unmerged cells map to null, a merged range maps once to its address. Header
            // A, merged B:C, D gives 0 to null, 1 to B:C, 2 to null when ContainsValue finds the
            // second B:C lookup. A missing header row throws inside the try, leaving an empty
            // table where every lookup yields null.
            int index = firstBodyRow - 1;
            int cellIndex = 0;
            Hashtable hs_Range = new Hashtable();
            try {
                for ( int colIndex = 0; colIndex < sheet.GetRow( index ).LastCellNum; colIndex++ ) {
                    if ( IsMergeCellRange( sheet, index, colIndex, out cellAddresses ) ) {
                        if ( !hs_Range.ContainsValue( cellAddresses ) ) {
                            hs_Range.Add( cellIndex, cellAddresses );
                            cellIndex++;
                        }
                    } else {
                        hs_Range.Add( cellIndex, null );
                        cellIndex++;

                    }
                }
            } catch {
            }

            return hs_Range;
        }


        /// <summary>
        /// 判断sheet的某个位置属于合并单元格的范围
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <param name="range">返回获取单元格的区域范围，默认为空</param>
        /// <returns></returns>
        private static bool IsMergeCellRange( ISheet sheet, int rowIndex, int colIndex, out CellRangeAddress range ) {
            // Scans the sheet's merged regions in order and reports the first one containing the
            // cell. When none does, range keeps the last region examined, so callers must test the
            // return value rather than range.
            bool isInRange = false;

            range = null;
            //表头坐标必须大于0
            if ( rowIndex < 0 || colIndex < 0 )
                return isInRange;
            //获取存在合并的单元格
            int sheetMergerCount = sheet.NumMergedRegions;

            //遍历合并单元格
            for ( int i = 0; i < sheetMergerCount; i++ ) {
                range = sheet.GetMergedRegion( i );

                if ( rowIndex >= range.FirstRow && rowIndex <= range.LastRow
                    && colIndex >= range.FirstColumn && colIndex <= range.LastColumn ) {
                    isInRange = true;
                    break;
                }
            }

            return isInRange;
        }
        #endregion

    }
}
