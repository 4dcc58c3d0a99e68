/*
 * Tests SqlCmdExcel's file store against the live database: files are inserted, selected by code
 * or by ID, renamed and deleted, first in the default store and then in the one chosen by connType
 * 13. The preview test writes a stored file into the working directory and has it opened by a
 * script placed first on PATH. The last test checks the two JSON text forms for tables and data
 * sets. Store.Clear deletes rows by file code before each test, so lookups that expect a single
 * row stay unambiguous. Process-wide state changed by the preview test (working directory, PATH)
 * is restored in finally.
 */
using SqlServerCmd;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SqlCmdExcel: the file store's procedures, preview, and tables as JSON text.
    /// </summary>
    public class FileStoreTests
    {
        [Fact]
        public void StoredFilesRoundTrip() {
            // Both codes are cleared because 测试文件 is renamed to 测试文件2 below; a leftover row under
            // either code would break Single or the failing lookup.
            Store.Clear( null, "测试文件", "测试文件2" );
            // The content includes 0 and 255, so the bytes must come back unchanged rather than
            // pass through text.
            byte[] content = { 1, 2, 3, 0, 255 };
            // Arguments in order: code, display name, extension, download name, content.
            Assert.True( SqlCmdExcel.FileInsert( "测试文件", "名称", "xls", "下载.xls", content ) );
            Assert.True( SqlCmdExcel.FileSelectBytes( "测试文件", out string download, out string extension, out byte[] bytes ) );
            Assert.Equal( ( "下载.xls", "xls" ), ( download, extension ) );
            Assert.Equal( content, bytes );

            // Without an ID FileSelect lists every stored file, and Single fails if the code was
            // stored twice.
            SqlCmdExcel.FileSelect( out DataTable dt );
            DataRow stored = dt.Rows.Cast<DataRow>().Single( r => (string)r["文件代码"] == "测试文件" );
            int id = Convert.ToInt32( stored["ID"] );
            Assert.Equal( "名称", stored["文件名称"] );
            // With an ID the single row includes 文件内容, the stored bytes.
            SqlCmdExcel.FileSelect( out dt, id );
            Assert.Equal( content, Assert.Single( dt.Rows.Cast<DataRow>() )["文件内容"] );

            // FileUpdate sets a new code and download name for that ID, and the checks below show
            // the content is kept.
            SqlCmdExcel.FileUpdate( id, "测试文件2", "新.xls" );
            // The old code no longer matches, and a miss sets bytes to null.
            Assert.False( SqlCmdExcel.FileSelectBytes( "测试文件", out _, out _, out bytes ) );
            Assert.Null( bytes );
            Assert.True( SqlCmdExcel.FileSelectBytes( "测试文件2", out download, out _, out bytes ) );
            Assert.Equal( "新.xls", download );
            Assert.Equal( content, bytes );

            SqlCmdExcel.FileDelete( id );
            // After the delete, selecting by ID gives a table with no rows rather than null.
            SqlCmdExcel.FileSelect( out dt, id );
            Assert.Empty( dt.Rows );
        }

        [Fact]
        public void ConnTypeFormsUseTheirOwnStore() {
            // The code is cleared in both stores, so the failing default lookup below shows that
            // the insert reached store 13 only.
            Store.Clear( "13", "测试文件" );
            Store.Clear( null, "测试文件" );
            // The connType overloads take the store key as an extra first argument.
            Assert.True( SqlCmdExcel.FileInsert( "13", "测试文件", "名称", "xlsx", "下载.xlsx", new byte[] { 9 } ) );
            Assert.False( SqlCmdExcel.FileSelectBytes( "测试文件", out _, out _, out _ ) );
            Assert.True( SqlCmdExcel.FileSelectBytes( "13", "测试文件", out _, out string extension, out byte[] bytes ) );
            // bytes[0] is the single stored byte, 9.
            Assert.Equal( ( "xlsx", 9 ), ( extension, bytes[0] ) );

            SqlCmdExcel.FileSelect( "13", out DataTable dt );
            int id = Convert.ToInt32( dt.Rows.Cast<DataRow>().Single( r => (string)r["文件代码"] == "测试文件" )["ID"] );
            // The code stays the same and only the download name changes.
            SqlCmdExcel.FileUpdate( "13", id, "测试文件", "改.xlsx" );
            SqlCmdExcel.FileSelect( "13", out dt, id );
            Assert.Equal( "改.xlsx", dt.Rows[0]["下载名称"] );
            SqlCmdExcel.FileDelete( "13", id );
            // After the delete, the code is gone from store 13 as well.
            Assert.False( SqlCmdExcel.FileSelectBytes( "13", "测试文件", out _, out _, out _ ) );
        }

        [Fact]
        public void AnEmptyFileCodeIsRefused() {
            // An empty code and a null code are both refused with false, in either overload.
            Assert.False( SqlCmdExcel.FileInsert( "", "名称", "xls", "下载.xls", new byte[] { 1 } ) );
            Assert.False( SqlCmdExcel.FileInsert( "13", null, "名称", "xls", "下载.xls", new byte[] { 1 } ) );
            Assert.False( SqlCmdExcel.FileSelectBytes( "", out string download, out _, out byte[] bytes ) );
            // On refusal the download name comes back empty and bytes come back null.
            Assert.Equal( ( "", null ), ( download, bytes ) );
            Assert.False( SqlCmdExcel.FileSelectBytes( "13", null, out _, out _, out _ ) );
        }

        [Fact]
        public void PreviewWritesTheStoredFileAndOpensIt() {
            Store.Clear( null, "测试预览" );
            Store.Clear( "13", "测试预览" );
            Assert.True( SqlCmdExcel.FileInsert( "测试预览", "预览", "xls", "预览.xls", new byte[] { 7, 8 } ) );
            // The store-13 row's download name begins with ../, and the check near the end expects
            // no file to appear in root, the parent of work.
            Assert.True( SqlCmdExcel.FileInsert( "13", "测试预览", "预览", "xls", "../外面.xls", new byte[] { 7 } ) );
            SqlCmdExcel.FileSelect( out DataTable dt );
            int id = Convert.ToInt32( dt.Rows.Cast<DataRow>().Single( r => (string)r["文件代码"] == "测试预览" )["ID"] );
            SqlCmdExcel.FileSelect( "13", out dt );
            int outsideId = Convert.ToInt32( dt.Rows.Cast<DataRow>().Single( r => (string)r["文件代码"] == "测试预览" )["ID"] );

            // The associated program is a stand-in for xdg-open that notes what it was asked to open.
            string root = Directory.CreateTempSubdirectory().FullName;
            string work = Directory.CreateDirectory( Path.Combine( root, "work" ) ).FullName;
            string opener = Path.Combine( root, "xdg-open" );
            // The script appends its first argument to a file named after itself plus .log, so the
            // test can see which path was opened.
            File.WriteAllText( opener, "#!/bin/sh\necho \"$1\" >> \"$0.log\"\n" );
            // The owner-execute bit lets the script be launched; SetUnixFileMode throws on
            // Windows, so this test needs a Unix host.
            File.SetUnixFileMode( opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute );
            string path = Environment.GetEnvironmentVariable( "PATH" );
            string current = Directory.GetCurrentDirectory();
            try {
                // Putting root first on PATH makes this script the xdg-open found by name lookup.
                Environment.SetEnvironmentVariable( "PATH", root + ":" + path );
                // The preview writes into the current directory, so the stored file lands in work.
                Directory.SetCurrentDirectory( work );
                SqlCmdExcel.getPreViewExcelFile( id );
                SqlCmdExcel.getPreViewExcelFile( "13", outsideId );
                // The download name 预览.xls is used as the file name in work.
                string written = Path.Combine( work, "预览.xls" );
                Assert.Equal( new byte[] { 7, 8 }, File.ReadAllBytes( written ) );
                // The opener runs as a separate process, so the log is polled for up to ten
                // seconds (100 tries of 100 ms).
                for ( int i = 0; i < 100 && !File.Exists( opener + ".log" ); i++ ) Thread.Sleep( 100 );
                // The opener received the full path of the written file.
                Assert.Equal( written, File.ReadAllText( opener + ".log" ).Trim() );
                Assert.False( File.Exists( Path.Combine( root, "外面.xls" ) ) );
            } finally {
                // The working directory is restored before root is deleted, because work, inside
                // root, is the current directory until then.
                Directory.SetCurrentDirectory( current );
                Environment.SetEnvironmentVariable( "PATH", path );
                Directory.Delete( root, true );
            }
        }

        [Fact]
        public void TablesToJsonText() {
            DataTable dt = new DataTable( "明细" );
            dt.Columns.Add( "a" );
            dt.Columns.Add( "b" );
            dt.Rows.Add( "1", "say \"x\"" );
            dt.Rows.Add( "2", "" );
            // DataTableToJson writes the table name and one object per row keyed by column name;
            // double quotes inside values are escaped with a backslash.
            Assert.Equal( "{\"Name\":\"明细\",\"Rows\":[{\"a\":\"1\",\"b\":\"say \\\"x\\\"\"},{\"a\":\"2\",\"b\":\"\"}]}", SqlCmdExcel.DataTableToJson( dt ) );
            // A table with no columns or rows still gives Name and an empty Rows array.
            Assert.Equal( "{\"Name\":\"空\",\"Rows\":[]}", SqlCmdExcel.DataTableToJson( new DataTable( "空" ) ) );

            DataSet ds = new DataSet();
            ds.Tables.Add( dt );
            ds.Tables.Add( new DataTable( "空" ) );
            // DatasetToJson puts each table's DataTableToJson text into a Tables array, in order.
            Assert.Equal( "{\"Tables\":[" + SqlCmdExcel.DataTableToJson( dt ) + ",{\"Name\":\"空\",\"Rows\":[]}]}", SqlCmdExcel.DatasetToJson( ds ) );
            // DataSetToJson uses another form: tables keyed T1, T2 by position, unquoted keys and
            // single-quoted values, so a double quote is left as it is.
            Assert.Equal( "{T1:[{a:'1',b:'say \"x\"'},{a:'2',b:''}],T2:[]}", SqlCmdExcel.DataSetToJson( ds ) );
            // A DataSet with no tables throws with this message.
            Assert.Equal( "DataSet中Tables为0", Assert.Throws<Exception>( () => SqlCmdExcel.DataSetToJson( new DataSet() ) ).Message );

            // A backslash, a line break or a quote stays the same value in either text.
            DataTable path = new DataTable( "路径" );
            path.Columns.Add( "p" );
            path.Rows.Add( "C:\\temp\n次'行" );
            // Parsing with JsonDocument shows the first form is valid JSON and gives back the
            // exact string.
            using ( JsonDocument json = JsonDocument.Parse( SqlCmdExcel.DataTableToJson( path ) ) ) {
                Assert.Equal( "C:\\temp\n次'行", json.RootElement.GetProperty( "Rows" )[0].GetProperty( "p" ).GetString() );
            }
            // In the single-quoted form the backslash is doubled, the line break becomes \n and
            // the apostrophe is escaped.
            Assert.Equal( "{T1:[{p:'C:\\\\temp\\n次\\'行'}]}", SqlCmdExcel.DataSetToJson( new DataSet { Tables = { path } } ) );
        }
    }

    /// <summary>
    /// Clears file codes from a file store (connType null: the default one).
    /// </summary>
    static class Store
    {
        public static void Clear( string connType, params string[] codes ) {
            foreach ( string code in codes ) {
                DataLinkMesWork.ParamData[] pa = Rows.Params( "code", code );
                string sql = "DELETE FROM 文件存储 WHERE 文件代码 = @code";
                Assert.True( connType == null ? SqlCmd.ExecuteSql( sql, ref pa ) : SqlCmd.ExecuteSql( connType, sql, ref pa ) );
            }
        }
    }
}
