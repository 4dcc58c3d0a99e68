/*
 * Tests that workbooks, SQL text and stored procedures become PDF bytes through WriteExcelNPOI and
 * ExcelWebCall, then read the text back to check for known cell values. Each query returns two
 * result sets: the first names the download and the second holds the data. Calls run on the
 * default connection and on connection type "13". Type "99" is expected to give null. Pdf.Text
 * turns each PDF into searchable text with pdftotext.
 */
using DataLinkMesWork;
using MESDownloadExcel;
using NPOI.XSSF.UserModel;
using SqlServerCmd;
using System.Data;
using System.Diagnostics;
using System.IO;
using WriteExcel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PDF downloads, converted by the Spire.Xls stand-in and read back with pdftotext.
    /// </summary>
    public class PdfTests
    {
        /// <summary>
        /// The first result set's tablename becomes the returned file name, so the tests expect
        /// "质检报告". The second result set supplies the cells searched for in the PDF.
        /// </summary>
        const string Query = "SELECT '质检报告' AS tablename, '00' AS tabletype; SELECT '发动机甲' AS 名称, 42 AS 数量";

        [Fact]
        public void ExcelBytesBecomePdfWithTheirCells() {
            DataTable dt = new DataTable();
            dt.Columns.Add( "名称" );
            dt.Rows.Add( "零件乙" );
            // The flag reports success, and the workbook bytes come back through the out parameter
            // and go straight into the PDF conversion.
            Assert.True( WriteExcelNPOI.DataTableToExcel_00( dt, out byte[] xls ) );
            WriteExcelNPOI.CreateExcelBytesToPdfBytes( xls, out byte[] pdf );
            Assert.Contains( "零件乙", Pdf.Text( pdf ) );

            // An xlsx workbook goes the same way, here into <path>.pdf.
            XSSFWorkbook book = new XSSFWorkbook();
            book.CreateSheet( "Sheet1" ).CreateRow( 0 ).CreateCell( 0 ).SetCellValue( "单元格丙" );
            MemoryStream xlsx = new MemoryStream();
            book.Write( xlsx );
            // The path has no extension because CreateExcelFilePDF appends ".pdf", which is why
            // the file is read back as path + ".pdf".
            string path = Path.Combine( Directory.CreateTempSubdirectory().FullName, "报表" );
            WriteExcelNPOI.CreateExcelFilePDF( xlsx.ToArray(), path );
            Assert.Contains( "单元格丙", Pdf.Text( File.ReadAllBytes( path + ".pdf" ) ) );
        }

        [Fact]
        public void PdfDownloadFromSqlText() {
            ExcelWebCall.ExcelFilePdf( Query, out byte[] bytes, out string fileName, out string extension );
            Assert.Equal( ( "质检报告", "pdf" ), ( fileName, extension ) );
            Assert.Contains( "发动机甲", Pdf.Text( bytes ) );
            // This is the same query on connection "13", and the number 42 must appear as text in
            // the PDF.
            ExcelWebCall.ExcelFilePdf( "13", Query, out bytes, out fileName, out extension );
            Assert.Contains( "42", Pdf.Text( bytes ) );

            // A query that fails gives no bytes, and still "pdf".
            ExcelWebCall.ExcelFilePdf( "SELEC 1", out bytes, out _, out extension );
            Assert.Equal( ( null, "pdf" ), ( bytes, extension ) );
            // Connection "99" is expected to give null bytes, as a failed query does.
            ExcelWebCall.ExcelFilePdf( "99", Query, out bytes, out _, out extension );
            Assert.Equal( ( null, "pdf" ), ( bytes, extension ) );
        }

        [Fact]
        public void PdfDownloadFromAStoredProcedure() {
            // The procedure is created on both the default connection and "13" so that both later
            // calls find it. CREATE OR REPLACE lets a rerun succeed when it already exists.
            foreach ( string connType in new[] { null, "13" } ) {
                string sql = "CREATE OR REPLACE PROCEDURE 测试_PDF(名称 VARCHAR(50)) BEGIN"
                    + " SELECT '出货单' AS tablename, '00' AS tabletype; SELECT 名称 AS 名称; END";
                Assert.True( connType == null ? SqlCmd.ExecuteSql( sql ) : SqlCmd.ExecuteSql( connType, sql ) );
            }
            // The JSON gives the procedure name and its parameters, so "货物丁" is passed as 名称 and
            // selected back into the PDF.
            JsonData json = JsonData.Parse( "{\"Name\":\"测试_PDF\",\"Param\":{\"名称\":\"货物丁\"}}" );
            ExcelWebCall.ExcelFilePdf( json, out byte[] bytes, out string fileName, out string extension );
            Assert.Equal( ( "出货单", "pdf" ), ( fileName, extension ) );
            Assert.Contains( "货物丁", Pdf.Text( bytes ) );
            ExcelWebCall.ExcelFilePdf( "13", json, out bytes, out _, out _ );
            Assert.Contains( "货物丁", Pdf.Text( bytes ) );

            // The overloads without a bytes parameter return a Spire.Xls Workbook instead, so the
            // test saves each one to PDF itself.
            foreach ( Spire.Xls.Workbook book in new[] { ExcelWebCall.ExcelFilePdf( json, out fileName, out extension ), ExcelWebCall.ExcelFilePdf( "13", json, out _, out _ ) } ) {
                MemoryStream pdf = new MemoryStream();
                book.SaveToStream( pdf, Spire.Xls.FileFormat.PDF );
                Assert.Contains( "货物丁", Pdf.Text( pdf.ToArray() ) );
            }
            Assert.Equal( ( "出货单", "pdf" ), ( fileName, extension ) );
            // With "99" this overload returns null but still sets the extension.
            Assert.Null( ExcelWebCall.ExcelFilePdf( "99", json, out _, out extension ) );
            Assert.Equal( "pdf", extension );
        }
    }

    static class Pdf
    {
        /// <summary>
        /// The text of a PDF, through pdftotext, with no white space: a narrow column wraps its
        /// text.
        /// </summary>
        public static string Text( byte[] pdf ) {
            // A null PDF fails here, before any file or process is touched.
            Assert.NotNull( pdf );
            string file = Path.GetTempFileName();
            File.WriteAllBytes( file, pdf );
            // The "-" argument makes pdftotext write to standard output, which is redirected so it
            // can be read.
            ProcessStartInfo start = new ProcessStartInfo( "pdftotext", new[] { file, "-" } ) { RedirectStandardOutput = true };
            using ( Process pdftotext = Process.Start( start ) ) {
                // Standard output is read to the end before WaitForExit, so a full pipe buffer
                // cannot block the child process.
                string text = pdftotext.StandardOutput.ReadToEnd();
                pdftotext.WaitForExit();
                File.Delete( file );
                return System.Text.RegularExpressions.Regex.Replace( text, @"\s", "" );
            }
        }
    }
}
