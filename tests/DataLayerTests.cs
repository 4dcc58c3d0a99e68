/*
 * Exercises SqlCmd end to end against the default database and the connTypes 13 and 16, each test
 * starting from an empty 测试记录 table. The tests cover plain SQL, stored procedures with positional
 * NULL filling, paging, row inserts, updates and deletes, report header handling and failures that
 * must come back as false. Rows supplies the table definition, builds ParamData arrays from
 * name/value pairs and counts rows per connection.
 */
using DataLinkMesWork;
using SqlServerCmd;
using System;
using System.Data;
using System.Linq;
using Xunit;

// The tests share the databases of setup.sh and the file store's template codes, so they run
// one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Tests
{
    /// <summary>
    /// SqlCmd as a caller uses it, over DataLink on the MariaDB databases of DataLinkMesWork.json.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test and gives
        /// each one empty tables in all three databases.
        /// </summary>
        public DataLayerTests()
        {
            foreach ( string connType in new[] { "13", "16" } ) {
                Assert.True( SqlCmd.ExecuteSql( connType, Rows.Create ) );
                // TRUNCATE removes the rows left by earlier tests, so the row counts asserted
                // below start from zero.
                Assert.True( SqlCmd.ExecuteSql( connType, "TRUNCATE TABLE 测试记录" ) );
            }
            Assert.True( SqlCmd.ExecuteSql( Rows.Create ) );
            Assert.True( SqlCmd.ExecuteSql( "TRUNCATE TABLE 测试记录" ) );
        }

        [Fact]
        public void SqlStatementsAndQueries() {
            // Trace: 甲 starts at 1 and becomes 11, then the update of all rows makes 甲 12 and 乙 3,
            // and 2 rows are affected.
            Assert.True( SqlCmd.ExecuteSql( "INSERT INTO 测试记录 (名称, 数量) VALUES ('甲', 1)" ) );
            ParamData[] pa = Rows.Params( "name", "乙", "qty", 2 );
            Assert.True( SqlCmd.ExecuteSql( "INSERT INTO 测试记录 (名称, 数量) VALUES (@name, @qty)", ref pa ) );
            Assert.True( SqlCmd.ExecuteNonQuery( "UPDATE 测试记录 SET 数量 = 数量 + 10 WHERE 名称 = '甲'" ) );
            Assert.True( SqlCmd.ExecuteOutNum( "UPDATE 测试记录 SET 数量 = 数量 + 1", out int count ) );
            Assert.Equal( 2, count );

            Assert.True( SqlCmd.ExecuteSql( "SELECT 名称, 数量 FROM 测试记录 ORDER BY ID", out DataTable dt ) );
            Assert.Equal( new object[] { "甲", 12 }, dt.Rows[0].ItemArray );
            ParamData[] where = Rows.Params( "qty", 3 );
            // Only 乙 has 数量 3 after the updates above, so the parameter @qty picks it.
            Assert.True( SqlCmd.ExecuteSql( "SELECT 名称 FROM 测试记录 WHERE 数量 = @qty", ref where, out dt ) );
            Assert.Equal( "乙", dt.Rows[0][0] );
            Assert.True( SqlCmd.ExecuteDataset( "SELECT COUNT(*) FROM 测试记录", out dt ) );
            // COUNT(*) comes back as a 64-bit integer, hence 2L.
            Assert.Equal( 2L, dt.Rows[0][0] );
            // Two statements give two result sets and therefore two tables; the second holds
            // columns b and c.
            Assert.True( SqlCmd.ExecuteSql( "SELECT 1 AS a; SELECT 2 AS b, 3 AS c", out DataSet ds ) );
            Assert.Equal( 2, ds.Tables.Count );
            Assert.Equal( "c", ds.Tables[1].Columns[1].ColumnName );
        }

        [Fact]
        public void StoredProceduresGiveTheIdAndEveryResultSet() {
            // The procedure returns two result sets: the new ID, then all rows in ID order.
            Assert.True( SqlCmd.ExecuteSql( "CREATE OR REPLACE PROCEDURE 测试_增加(名称 VARCHAR(50), 数量 INT) BEGIN"
                + " INSERT INTO 测试记录 (名称, 数量) VALUES (名称, 数量); SELECT LAST_INSERT_ID();"
                + " SELECT t.名称, t.数量 FROM 测试记录 t ORDER BY t.ID; END" ) );
            ParamData[] pa = Rows.Params( "名称", "甲", "数量", 5 );
            Assert.True( SqlCmd.ExecuteStoredProcedure( "测试_增加", ref pa, out long id ) );
            Assert.True( id > 0 );
            // This second call inserts ID id + 1, so the next call's new ID is id + 2.
            Assert.True( SqlCmd.ExecuteStoredProcedure( "测试_增加", ref pa ) );

            // A parameter that is not passed goes as NULL.
            pa = Rows.Params( "名称", "乙" );
            // Only 名称 is passed, so 数量 is bound as NULL and the third row's 数量 is DBNull.
            Assert.True( SqlCmd.ExecuteStoredProcedure( "测试_增加", ref pa, out DataSet ds ) );
            Assert.Equal( 2, ds.Tables.Count );
            Assert.Equal( id + 2, Convert.ToInt64( ds.Tables[0].Rows[0][0] ) );
            Assert.Equal( 3, ds.Tables[1].Rows.Count );
            Assert.Equal( DBNull.Value, ds.Tables[1].Rows[2]["数量"] );

            // The DataTable overload keeps the first result set, here the fourth insert's ID, id +
            // 3.
            Assert.True( SqlCmd.ExecuteStoredProcedure( "测试_增加", ref pa, out DataTable dt ) );
            Assert.Equal( id + 3, Convert.ToInt64( dt.Rows[0][0] ) );
            pa = Rows.Params( "没有", 1 );
            // 没有 is not declared by the procedure, so the call is rejected before it runs.
            Assert.False( SqlCmd.ExecuteStoredProcedure( "测试_增加", ref pa ) );
        }

        [Fact]
        public void PagedQuery() {
            for ( int i = 1; i <= 5; i++ ) {
                // Rows get 数量 1 to 5, with 奇 for odd and 偶 for even values.
                Assert.True( SqlCmd.Insert( "测试记录", Rows.Params( "名称", i % 2 == 0 ? "偶" : "奇", "数量", i ) ) );
            }
            // Four rows pass 数量 > 1; page 2 of size 2 in descending order skips 5 and 4 and
            // returns 3 and 2, showing only 数量.
            Assert.True( SqlCmd.ExecPageQueryMesWork( "测试记录", "名称, 数量", "数量 > 1", "数量", "数量 DESC", "", 2, 2,
                out int pagecount, out int itemcount, out DataTable dt ) );
            Assert.Equal( 4, itemcount );
            Assert.Equal( 2, pagecount );
            Assert.Equal( "数量", Assert.Single( dt.Columns.Cast<DataColumn>() ).ColumnName );
            Assert.Equal( new[] { 3, 2 }, new[] { Convert.ToInt32( dt.Rows[0][0] ), Convert.ToInt32( dt.Rows[1][0] ) } );

            // Grouping by 名称 gives two groups, 偶 with 2 + 4 = 6 and 奇 with 1 + 3 + 5 = 9; page 1
            // of size 1 holds 偶 alone, and SUM comes back as decimal.
            Assert.True( SqlCmd.ExecPageQueryMesWork( "测试记录", "名称, SUM(数量) AS 合计", "", "", "名称", "名称", 1, 1,
                out pagecount, out itemcount, out dt ) );
            Assert.Equal( 2, itemcount );
            Assert.Equal( 2, pagecount );
            Assert.Equal( new object[] { "偶", 6m }, dt.Rows[0].ItemArray );
        }

        [Fact]
        public void InsertUpdateAndDeleteRows() {
            Assert.True( SqlCmd.Insert( "测试记录", Rows.Params( "名称", "甲", "数量", 1 ), out long id ) );
            DataTable dt = new DataTable( "测试记录" );
            dt.Columns.Add( "名称" );
            dt.Columns.Add( "数量", typeof( int ) );
            dt.Rows.Add( "乙", 2 );
            dt.Rows.Add( "丙", 3 );
            // Default database: 甲 1 from above plus 乙 2 and 丙 3; database 13 gets 乙 and 丙 on the
            // next line.
            Assert.True( SqlCmd.Insert( dt ) );
            Assert.True( SqlCmd.InsertConnType( "13", dt ) );
            // The table named by the caller takes the rows, whatever the DataTable's own name.
            dt.TableName = "明细";
            Assert.True( SqlCmd.Insert( "测试记录", dt ) );
            Assert.True( SqlCmd.Insert( "13", "测试记录", dt ) );

            // Both 乙 rows get 10, so 乙 sums to 20, while 丙's two rows of 3 sum to 6, and deleting
            // by id removes 甲.
            Assert.True( SqlCmd.UpDate( "测试记录", Rows.Params( "数量", 10 ), Rows.Params( "名称", "乙" ) ) );
            Assert.True( SqlCmd.Delete( "测试记录", Rows.Params( "ID", id ) ) );
            Assert.True( SqlCmd.ExecuteSql( "SELECT 名称, SUM(数量) FROM 测试记录 GROUP BY 名称 ORDER BY 名称", out dt ) );
            Assert.Equal( new object[] { "丙", 6m }, dt.Rows[0].ItemArray );
            Assert.Equal( new object[] { "乙", 20m }, dt.Rows[1].ItemArray );
            Assert.Equal( 2, dt.Rows.Count );
            // Database 13 received dt twice, two rows each time.
            Assert.Equal( 4, Rows.Count( "13" ) );
        }

        [Fact]
        public void EachConnTypeWorksOnItsOwnDatabase() {
            // Only 名称 is given, so 数量 starts as NULL and is then set to 7 through the row's ID.
            Assert.True( SqlCmd.Insert( "13", "测试记录", Rows.Params( "名称", "甲" ), out long id ) );
            Assert.True( SqlCmd.UpDate( "13", "测试记录", Rows.Params( "数量", 7 ), Rows.Params( "ID", id ) ) );
            Assert.True( SqlCmd.ExecuteNonQuery( "16", "INSERT INTO 测试记录 (名称) VALUES ('乙')" ) );
            Assert.Equal( 1, Rows.Count( "13" ) );
            Assert.Equal( 1, Rows.Count( "16" ) );
            // Writes to 13 and 16 leave the default database empty.
            Assert.Equal( 0, Rows.Count( null ) );
            Assert.True( SqlCmd.ExecuteSql( "13", "SELECT 数量 FROM 测试记录", out DataTable dt ) );
            Assert.Equal( 7, dt.Rows[0][0] );
            Assert.True( SqlCmd.Delete( "13", "测试记录", Rows.Params( "ID", id ) ) );
            Assert.Equal( 0, Rows.Count( "13" ) );
        }

        [Fact]
        public void ReportDataCarriesItsHeaderTable() {
            Assert.True( SqlCmd.Insert( "测试记录", Rows.Params( "名称", "甲", "数量", 1 ) ) );
            // The first result set is a header with tablename, tabletype and tablecode; it is read
            // and dropped, leaving the one data table.
            Assert.True( SqlCmd.GetDataSetBySqlCmd( "SELECT '月报' AS tablename, '00' AS tabletype, '7' AS tablecode; SELECT 名称 FROM 测试记录",
                out string tabletype, out string tablecode, out string tableName, out DataSet ds ) );
            Assert.Equal( ( "月报", "00", "7" ), ( tableName, tabletype, tablecode ) );
            Assert.Equal( "甲", Assert.Single( ds.Tables.Cast<DataTable>() ).Rows[0][0] );

            // Without a tablename column the whole result is the data, under a dated name.
            Assert.True( SqlCmd.GetDataSetBySqlCmd( "13", "SELECT 1 AS a; SELECT 2 AS b", out tabletype, out _, out tableName, out ds ) );
            Assert.StartsWith( "TableName" + DateTime.Now.Year, tableName );
            Assert.Equal( 2, ds.Tables.Count );

            // The types that read the header keep it as table 0.
            Assert.True( SqlCmd.ExecuteSql( "CREATE OR REPLACE PROCEDURE 测试_报表(名称 VARCHAR(50)) BEGIN"
                + " SELECT '清单' AS tablename, '01' AS tabletype, 'T1' AS tablecode;"
                + " SELECT t.名称, t.数量 FROM 测试记录 t WHERE t.名称 = 名称; END" ) );
            // The JSON form carries the procedure name and its Param values, which fill the
            // procedure's 名称 parameter.
            JsonData json = JsonData.Parse( "{\"Name\":\"测试_报表\",\"Param\":{\"名称\":\"甲\"}}" );
            Assert.True( SqlCmd.GetDataSetByJson( json, out tabletype, out tablecode, out ds, out tableName ) );
            Assert.Equal( ( "清单", "01", "T1" ), ( tableName, tabletype, tablecode ) );
            Assert.Equal( 2, ds.Tables.Count );
            Assert.Equal( 1, ds.Tables[1].Rows[0]["数量"] );

            // Lower-case name and param are accepted here; a number arrives as long and JSON null
            // as DBNull.
            SqlCmd.GetParamData( JsonData.Parse( "{\"name\":\"p\",\"param\":{\"a\":\"x\",\"b\":2,\"c\":null}}" ), out string procedure, out ParamData[] pa );
            Assert.Equal( "p", procedure );
            Assert.Equal( new object[] { "a", "x", "b", 2L, "c", DBNull.Value }, new object[] { pa[0].name, pa[0].value, pa[1].name, pa[1].value, pa[2].name, pa[2].value } );
            SqlCmd.GetParamData( JsonData.Parse( "{\"Name\":\"p\"}" ), out _, out pa );
            Assert.Empty( pa );
        }

        [Fact]
        public void FailuresReturnFalse() {
            // 99 is not among the connTypes, so the lookup throws inside the call and comes back
            // as false.
            Assert.False( SqlCmd.ExecuteSql( "99", "SELECT 1" ) );
            Assert.False( SqlCmd.ExecuteSql( "99", "SELECT 1", out DataTable dt ) );
            Assert.Null( dt );
            JsonData json = JsonData.Parse( "{\"Name\":\"测试_报表\",\"Param\":{}}" );
            Assert.False( SqlCmd.GetDataSetByJson( "99", json, out _, out _, out DataSet ds, out _ ) );
            Assert.Null( ds );

            Assert.False( SqlCmd.ExecuteSql( "SELEC 1" ) );
            Assert.False( SqlCmd.ExecuteOutNum( "UPDATE 没有的表 SET a = 1", out int count ) );
            Assert.False( SqlCmd.Insert( "没有的表", Rows.Params( "a", 1 ) ) );
            // A report whose query or procedure fails reports false, with no data.
            Assert.False( SqlCmd.GetDataSetBySqlCmd( "SELEC 1", out string tabletype, out _, out _, out ds ) );
            Assert.Null( ds );
            // Even when the query fails, tabletype is reported as "00".
            Assert.Equal( "00", tabletype );
            // A procedure that does not exist has no declared parameters, so it fails at CALL and
            // returns false with no data.
            Assert.False( SqlCmd.GetDataSetByJson( JsonData.Parse( "{\"Name\":\"没有的过程\"}" ), out _, out _, out ds, out _ ) );
            Assert.Null( ds );
        }
    }

    /// <summary>
    /// The table 测试记录 that the tests write to, in each database.
    /// </summary>
    static class Rows
    {
        /// <summary>
        /// ID is the auto-increment key whose values Insert and the procedures report back.
        /// </summary>
        public const string Create = "CREATE TABLE IF NOT EXISTS 测试记录 (ID INT AUTO_INCREMENT PRIMARY KEY, 名称 VARCHAR(50), 数量 INT)";

        /// <summary>
        /// Name, value, name, value, ... as ParamData.
        /// </summary>
        public static ParamData[] Params( params object[] pairs ) {
            // Integer division drops a trailing name without a value: three items give one pair.
            ParamData[] pa = new ParamData[pairs.Length / 2];
            for ( int i = 0; i < pa.Length; i++ ) {
                pa[i].name = (string)pairs[2 * i];
                pa[i].value = pairs[2 * i + 1];
            }
            return pa;
        }

        /// <summary>
        /// A null connType counts in the default database.
        /// </summary>
        public static int Count( string connType ) {
            DataTable dt;
            Assert.True( connType == null ? SqlCmd.ExecuteSql( "SELECT COUNT(*) FROM 测试记录", out dt ) : SqlCmd.ExecuteSql( connType, "SELECT COUNT(*) FROM 测试记录", out dt ) );
            return Convert.ToInt32( dt.Rows[0][0] );
        }
    }
}
