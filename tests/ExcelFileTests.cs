/*
 * Tests WriteExcelNPOI's static readers, writers and cell-address helpers, mostly against
 * workbooks written into a temporary folder. Most read cases run twice, once as xls (HSSF) and
 * once as xlsx (XSSF). Workbook writes a fixed two-sheet file, and the read tests check its column
 * names, row counts and cell text. The write tests build their tables with the Excel helper class
 * and read the results back through Excel.Read and Excel.Cell. The last test checks conversions
 * between column letters, zero-based column indexes and A1-style addresses.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;
using WriteExcel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WriteExcelNPOI reading and writing Excel files for its callers, and cell addresses.
    /// </summary>
    public class ExcelFileTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own empty temporary
        /// directory; within one test the xls and xlsx passes write book.xls and book.xlsx side by
        /// side.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// A workbook file with sheet 数据 (名称, 数量: 甲 3, 乙 4) and sheet 第二 (a: x).
        /// </summary>
        string Workbook( string extension ) {
            // Only "xlsx" selects XSSF; any other extension writes the binary HSSF format under
            // the given file name.
            IWorkbook book = extension == "xlsx" ? new XSSFWorkbook() : new HSSFWorkbook();
            ISheet sheet = book.CreateSheet( "数据" );
            // Row 0 holds the header text that the header-aware readers turn into column names.
            sheet.CreateRow( 0 ).CreateCell( 0 ).SetCellValue( "名称" );
            // GetRow returns the row created on the line above, so the second header cell joins
            // the same row.
            sheet.GetRow( 0 ).CreateCell( 1 ).SetCellValue( "数量" );
            for ( int i = 1; i <= 2; i++ ) {
                sheet.CreateRow( i ).CreateCell( 0 ).SetCellValue( i == 1 ? "甲" : "乙" );
                // Quantities are numeric cells: i + 2 gives 3 for 甲 and 4 for 乙, and the readers
                // must return them as the strings "3" and "4".
                sheet.GetRow( i ).CreateCell( 1 ).SetCellValue( i + 2 );
            }
            ISheet second = book.CreateSheet( "第二" );
            second.CreateRow( 0 ).CreateCell( 0 ).SetCellValue( "a" );
            second.CreateRow( 1 ).CreateCell( 0 ).SetCellValue( "x" );
            string path = Path.Combine( folder, "book." + extension );
            // The using block closes the stream before the path is returned, so the readers open a
            // finished file.
            using ( FileStream file = File.Create( path ) ) book.Write( file );
            return path;
        }

        [Fact]
        public void ExcelToTableReadsASheetUnderItsHeader() {
            foreach ( string extension in new[] { "xls", "xlsx" } ) {
                string path = Workbook( extension );
                // With no sheet name the first sheet is read and its row 0 becomes the column
                // names, which leaves two data rows.
                DataTable dt = WriteExcelNPOI.ExcelToTable( path );
                Assert.Equal( ( "名称", "数量", 2 ), ( dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Rows.Count ) );
                // The numeric cell comes back as the text "4", so the table's columns hold
                // strings.
                Assert.Equal( new object[] { "乙", "4" }, dt.Rows[1].ItemArray );
                // Naming the sheet reads 第二, whose one data row x sits under header a.
                dt = WriteExcelNPOI.ExcelToTable( path, "第二" );
                Assert.Equal( ( "a", "x" ), ( dt.Columns[0].ColumnName, dt.Rows[0][0] ) );

                // The header row stays as data, so there are three rows; each column is named by
                // its row-0 text plus its index, e.g. 名称 and 0 give 名称0.
                dt = WriteExcelNPOI.ExcelToTable_NoHeader( path );
                Assert.Equal( ( "名称0", "数量1", 3 ), ( dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Rows.Count ) );
                Assert.Equal( new object[] { "名称", "数量" }, dt.Rows[0].ItemArray );

                // GetExcelCell takes a zero-based data row below the header and a column index, so
                // (1, 1) is 乙's quantity 4.
                WriteExcelNPOI excel = new WriteExcelNPOI( path );
                Assert.Equal( ( "甲", "4" ), ( excel.GetExcelCell( 0, 0 ), excel.GetExcelCell( 1, 1 ) ) );
                Assert.Equal( "乙", excel.GetExcelRow( 1 )["名称"] );
                // Row 2 and column 2 lie past the two data rows and two columns; out-of-range
                // reads give null rather than throwing.
                Assert.Null( excel.GetExcelCell( 2, 0 ) );
                Assert.Null( excel.GetExcelCell( 0, 2 ) );
                Assert.Null( excel.GetExcelRow( 2 ) );
            }
        }

        [Fact]
        public void ExcelToDataTableWithAndWithoutColumnNames() {
            foreach ( string extension in new[] { "xls", "xlsx" } ) {
                string path = Workbook( extension );
                // true takes row 0 as the column names; the data comes back as text, as with
                // ExcelToTable.
                DataTable dt = WriteExcelNPOI.ExcelToDataTable( path, true );
                Assert.Equal( ( "数量", 2 ), ( dt.Columns[1].ColumnName, dt.Rows.Count ) );
                Assert.Equal( new object[] { "甲", "3" }, dt.Rows[0].ItemArray );
                dt = WriteExcelNPOI.ExcelToDataTable( path, false );
                // false keeps the header as data (three rows) and gives generated names, with
                // index 1 named column2.
                Assert.Equal( ( "column2", 3 ), ( dt.Columns[1].ColumnName, dt.Rows.Count ) );
                Assert.Equal( new object[] { "名称", "数量" }, dt.Rows[0].ItemArray );
            }
            // A path to a file that does not exist yields null instead of an exception.
            Assert.Null( WriteExcelNPOI.ExcelToDataTable( Path.Combine( folder, "没有.xls" ), true ) );
        }

        [Fact]
        public void GetSheetDatatableReadsXlsAndXlsx() {
            foreach ( string extension in new[] { "xls", "xlsx" } ) {
                string path = Workbook( extension );
                // The path overload and the byte-array overload, which takes the extension to pick
                // the format, must produce the same table.
                foreach ( DataTable dt in new[] { WriteExcelNPOI.GetSheetDatatable( path, 0 ), WriteExcelNPOI.GetSheetDatatable( File.ReadAllBytes( path ), extension, 0 ) } ) {
                    Assert.Equal( ( "名称", 2 ), ( dt.Columns[0].ColumnName, dt.Rows.Count ) );
                    Assert.Equal( new object[] { "乙", "4" }, dt.Rows[1].ItemArray );
                }
                // Sheet index 1 is 第二.
                Assert.Equal( "x", WriteExcelNPOI.GetSheetDatatable( path, 1 ).Rows[0][0] );
            }
        }

        [Fact]
        public void DataTablesToExcelFilesAndBytes() {
            // A text table with a header line and two data rows.
            DataTable dt = Excel.Table( "名称,数量", "甲,3", "乙,4" );
            string path = Path.Combine( folder, "导出.xls" );
            // Written over a longer file, the export holds only itself.
            File.WriteAllBytes( path, new byte[200000] );
            Assert.True( WriteExcelNPOI.DataTableToExcel( dt, path ) );
            Assert.True( WriteExcelNPOI.DataTableToExcel( dt, path + ".new" ) );
            // The export to the new .new path is the reference; equal bytes mean nothing from the
            // 200000 zero bytes survived after the workbook.
            Assert.Equal( File.ReadAllBytes( path + ".new" ), File.ReadAllBytes( path ) );
            // Row 2 is 乙 because the header is row 0 and 甲 is row 1.
            Assert.Equal( "乙", Excel.Cell( Excel.Read( File.ReadAllBytes( path ) )[0], 2, 0 ) );
            // A table with a column but no rows is refused with false.
            Assert.False( WriteExcelNPOI.DataTableToExcel( Excel.Table( "名称" ), path ) );

            // This overload returns the workbook as bytes; the check reads header 数量 and the last
            // row's quantity in column 1.
            Assert.True( WriteExcelNPOI.DataTableToExcel_00( dt, out byte[] bytes ) );
            Assert.Equal( new[] { "数量", "4" }, new[] { Excel.Cell( Excel.Read( bytes )[0], 0, 1 ), Excel.Cell( Excel.Read( bytes )[0], 2, 1 ) } );
            IWorkbook book = new XSSFWorkbook();
            // This overload writes into the supplied workbook, and with 2 the sheet comes out
            // named Sheet2, as the checks below show.
            Assert.True( WriteExcelNPOI.DataTableToExcel_00( dt, 2, ref book ) );
            // The rowless table returns false, and the sheet count of 1 checked next shows it
            // added no sheet.
            Assert.False( WriteExcelNPOI.DataTableToExcel_00( Excel.Table( "名称" ), 3, ref book ) );
            Assert.Equal( ( 1, "Sheet2", "甲" ), ( book.NumberOfSheets, book.GetSheetAt( 0 ).SheetName, Excel.Cell( book.GetSheetAt( 0 ), 1, 0 ) ) );

            // CreateExcelFile writes the bytes to the path, replacing the earlier export.
            WriteExcelNPOI.CreateExcelFile( bytes, "xls", path );
            Assert.Equal( "乙", Excel.Cell( Excel.Read( File.ReadAllBytes( path ) )[0], 2, 0 ) );
        }

        [Fact]
        public void TemplateFilesFillIntoResultFilesAndBytes() {
            // The xls template goes to a file, while the xlsx template built from the same helper
            // stays in memory.
            string xls = Path.Combine( folder, "模板.xls" );
            File.WriteAllBytes( xls, Excel.Template( new HSSFWorkbook(), false ) );
            byte[] xlsx = Excel.Template( new XSSFWorkbook(), false );
            DataTable dt1 = Excel.Table( "序号,内容", "1,抬头值" );
            DataTable dt2 = Excel.Table( "序号,名称,数量", "1,甲,3" );
            string result = Path.Combine( folder, "结果.xls" );

            // WriteExcel02 is called four ways (template path or template bytes plus extension,
            // and result to a path or to an out array), and all four outputs must read the same.
            WriteExcelNPOI.WriteExcel02( xls, dt1, dt2, result );
            byte[][] outputs = new byte[4][];
            outputs[0] = File.ReadAllBytes( result );
            WriteExcelNPOI.WriteExcel02( xls, dt1, dt2, out outputs[1] );
            WriteExcelNPOI.WriteExcel02( xlsx, "xlsx", dt1, dt2, out outputs[2] );
            WriteExcelNPOI.WriteExcel02( xlsx, "xlsx", dt1, dt2, result + "x" );
            outputs[3] = File.ReadAllBytes( result + "x" );
            foreach ( byte[] output in outputs ) {
                // Each result keeps a single sheet, not the template's mapping and sample sheets.
                ISheet sheet = Assert.Single( Excel.Read( output ) );
                // B1 takes dt1's 内容 through the mapping sheet (序号 1 to row 0, column 1); the body
                // starts at row 2, and 合计, which the template has at row 2, is pushed down to row
                // 3 by the one body row.
                Assert.Equal( new[] { "抬头值", "甲", "合计" }, new[] { Excel.Cell( sheet, 0, 1 ), Excel.Cell( sheet, 2, 1 ), Excel.Cell( sheet, 3, 0 ) } );
            }

            // WriteExcel01 puts the body at row 3, under the template's row 2.
            WriteExcelNPOI.GetTableForExcel01( out DataTable head, out DataTable body );
            // GetTableForExcel01 supplies both tables, which are written into the same xls
            // template and result path as above.
            WriteExcelNPOI.WriteExcel01( head, body, xls, result );
            ISheet written = Assert.Single( Excel.Read( File.ReadAllBytes( result ) ) );
            // The expected values are the ones GetTableForExcel01 puts in its head and body
            // tables.
            Assert.Equal( new[] { "Z1901181-02", "1906250003", "底座" }, new[] { Excel.Cell( written, 0, 1 ), Excel.Cell( written, 3, 0 ), Excel.Cell( written, 6, 14 ) } );
        }

        [Fact]
        public void CellAddresses() {
            // ToIndex is case-insensitive and zero-based in bijective base 26: AA = 1×26 + 1 − 1 =
            // 26, and ZZ = 26×26 + 26 − 1 = 701.
            Assert.Equal( new[] { 0, 25, 26, 27, 701 }, new[] { WriteExcelNPOI.ToIndex( "A" ), WriteExcelNPOI.ToIndex( "z" ), WriteExcelNPOI.ToIndex( "AA" ), WriteExcelNPOI.ToIndex( "AB" ), WriteExcelNPOI.ToIndex( "ZZ" ) } );
            // ToName is the inverse, so 701 gives ZZ, the last two-letter name.
            Assert.Equal( new[] { "A", "Z", "AA", "AB", "ZZ" }, new[] { WriteExcelNPOI.ToName( 0 ), WriteExcelNPOI.ToName( 25 ), WriteExcelNPOI.ToName( 26 ), WriteExcelNPOI.ToName( 27 ), WriteExcelNPOI.ToName( 701 ) } );
            // B3 splits into column B (index 1) and row 3, which is returned zero-based as 2.
            WriteExcelNPOI.GetExcelRowColumn( "B3", out int row, out int column );
            Assert.Equal( ( 2, 1 ), ( row, column ) );
            // ab10 gives column AB = 27 and row 10 − 1 = 9; lower case is accepted.
            WriteExcelNPOI.GetExcelRowColumn( "ab10", out row, out column );
            Assert.Equal( ( 9, 27 ), ( row, column ) );
            // An address with no column letters throws a plain Exception with the message "invalid
            // parameter".
            Assert.Equal( "invalid parameter", Assert.Throws<Exception>( () => WriteExcelNPOI.GetExcelRowColumn( "12", out row, out column ) ).Message );
            // A negative index has no column name and throws.
            Assert.Throws<Exception>( () => WriteExcelNPOI.ToName( -1 ) );
        }
    }
}
