/*
 * Runs each report layout type through ExcelWebCall.WriteExcel by way of Excel.Write, then reads
 * the returned bytes back with NPOI to check cell text, merged regions, column widths, embedded
 * pictures and the extension chosen. Layouts that read a template fetch it from the file store, so
 * those tests first store one built by Excel.Template under the layout's code, in the default
 * store or in store 13. The download tests create tables and procedures in both databases and run
 * ExcelFile from SQL text or from a procedure named in JSON. The Excel class at the end builds
 * text tables and data sets, stores templates, and reads sheets back as strings.
 */
using DataLinkMesWork;
using MESDownloadExcel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SqlServerCmd;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WriteExcel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every layout through ExcelWebCall.WriteExcel, read back with NPOI, and the ExcelFile
    /// downloads that load a report's data first.
    /// </summary>
    public class LayoutTests
    {
        [Fact]
        public void Layout00WritesATableASheet() {
            // The demo gives both the data set and the file name.
            WriteExcelNPOI.GetDataSetByJson_WriteExcel_00_Demo( out DataSet ds, out string fileName );
            ISheet[] sheets = Excel.Write( "00", ds, "xls" );
            Assert.Equal( "Table00", fileName );
            // Layout 00 writes each table of the set to its own sheet, named Sheet1 and Sheet2.
            Assert.Equal( new[] { "Sheet1", "Sheet2" }, sheets.Select( s => s.SheetName ) );
            Assert.Equal( new[] { "序号", "请款时间", "请款人" }, Excel.Row( sheets[0], 0, 3 ) );
            // Row 3 is the third data row under the header row 0.
            Assert.Equal( new[] { "3", "2019/12/14", "张三" }, Excel.Row( sheets[0], 3, 3 ) );
            Assert.Equal( new[] { "5", "3452345265652" }, Excel.Row( sheets[1], 14, 2 ) );
        }

        [Fact]
        public void Layout01LabelsThePropertiesFromTheHeaderTemplate() {
            // Earlier labels for T01 are removed so that the header has exactly these three.
            Assert.True( SqlCmd.ExecuteSql( "DELETE FROM 报表表头模板 WHERE tableCode = 'T01'" ) );
            foreach ( string[] label in new[] { new[] { "名称", "name" }, new[] { "数量", "qty" }, new[] { "备注", "note" } } ) {
                // Each template row pairs a label with the data column, prop, that it shows, in
                // insertion order.
                Assert.True( SqlCmd.Insert( "报表表头模板", Rows.Params( "tableCode", "T01", "lable", label[0], "prop", label[1] ) ) );
            }
            // Three labels over two data columns: 数量 has no property, 备注 has one.
            DataSet ds = Excel.Set( Excel.Table( "tablecode", "T01" ), Excel.Table( "name,note", "甲,好" ) );
            // The first table names the template code and the second is the body.
            ISheet sheet = Excel.Write( "01", ds, "xls" )[0];
            Assert.Equal( new[] { "名称", "数量", "备注" }, Excel.Row( sheet, 0, 3 ) );
            // The 数量 column is blank because qty is not a data column; 备注 takes the value of note.
            Assert.Equal( new[] { "甲", "", "好" }, Excel.Row( sheet, 1, 3 ) );
        }

        [Fact]
        public void Layout02FillsItsTemplate() {
            // The template is stored under code 02 in the default store.
            Excel.StoreTemplate( null, "02", false );
            // The first table fills B1 through the mapping (序号 1), and the second is the body.
            DataSet ds = Excel.Set( Excel.Table( "序号,内容", "1,抬头值" ), Excel.Table( "序号,名称,数量", "1,甲,3", "2,乙,4" ) );
            ISheet sheet = Assert.Single( Excel.Write( "02", ds, "xls" ) );
            Assert.Equal( "抬头值", Excel.Cell( sheet, 0, 1 ) );
            // The body starts at row 2, from the template's settings sheet.
            Assert.Equal( new[] { "1", "甲", "3" }, Excel.Row( sheet, 2, 3 ) );
            Assert.Equal( new[] { "2", "乙", "4" }, Excel.Row( sheet, 3, 3 ) );
            // The template's rows below the body move down under it.
            Assert.Equal( "合计", Excel.Cell( sheet, 4, 0 ) );
        }

        [Fact]
        public void Layouts03And04MergeEachParentOverItsDetailRows() {
            foreach ( string type in new[] { "03", "04" } ) {
                Excel.StoreTemplate( null, type, false );
                // Both types read the same three tables: header values, parent rows, and detail
                // rows keyed by 序号.
                DataSet ds = Excel.Set( Excel.Table( "序号,内容", "1,抬头值" ), Excel.Table( "序号,名称", "1,甲", "2,乙" ),
                    Excel.Table( "序号,明细", "1,a", "1,b", "2,c" ) );
                ISheet sheet = Assert.Single( Excel.Write( type, ds, "xls" ) );
                Assert.Equal( "抬头值", Excel.Cell( sheet, 0, 1 ) );
                // Parent 1 has details a and b, so it spans rows 2 and 3 with blank parent cells
                // on the second row; parent 2 has c alone.
                Assert.Equal( new[] { "1", "甲", "a" }, Excel.Row( sheet, 2, 3 ) );
                Assert.Equal( new[] { "", "", "b" }, Excel.Row( sheet, 3, 3 ) );
                Assert.Equal( new[] { "2", "乙", "c" }, Excel.Row( sheet, 4, 3 ) );
                // A3:A4 merges parent 1's 序号 over its two rows.
                Assert.Contains( "A3:A4", Excel.Merged( sheet ) );

                // A few thousand detail cells stay under the xls limit of 4000 cell styles.
                DataTable details = Excel.Table( "序号,明细" );
                // All 4100 details belong to parent 1.
                for ( int i = 0; i < 4100; i++ ) details.Rows.Add( "1", "d" + i );
                sheet = Assert.Single( Excel.Write( type, Excel.Set( Excel.Table( "序号,内容", "1,抬头值" ), Excel.Table( "序号,名称", "1,甲" ), details ), "xls" ) );
                // Row 4101 is body start 2 plus 4099, the last detail.
                Assert.Equal( "d4099", Excel.Cell( sheet, 4101, 2 ) );
            }
        }

        [Fact]
        public void TemplateLayoutsFetchTheirTemplateThroughConnType() {
            foreach ( string type in new[] { "02", "03", "04", "1001" } ) {
                Excel.StoreTemplate( "13", type == "1001" ? "T1001" : type, false );
                // Any copy under the same code is removed from the default store, so the last call
                // below without connType finds no template.
                Store.Clear( null, type == "1001" ? "T1001" : type );
            }
            DataTable head = Excel.Table( "序号,内容", "1,十三" );
            // The connType overload takes the store key before the layout type.
            ExcelWebCall.WriteExcel( "13", "02", "00", Excel.Set( head, Excel.Table( "序号,名称", "1,甲" ) ), out byte[] bytes, out _ );
            Assert.Equal( "十三", Excel.Cell( Excel.Read( bytes )[0], 0, 1 ) );
            foreach ( string type in new[] { "03", "04" } ) {
                // head.Copy() is needed because a DataTable can belong to only one DataSet at a
                // time.
                ExcelWebCall.WriteExcel( "13", type, "00", Excel.Set( head.Copy(), Excel.Table( "序号,名称", "1,甲" ), Excel.Table( "序号,明细", "1,a" ) ), out bytes, out _ );
                Assert.Equal( "a", Excel.Cell( Excel.Read( bytes )[0], 2, 2 ) );
            }
            // Layout 1001 reads its template code, body start row and bottom flag from the first
            // table; ishasbottom is 0 here.
            DataSet ds = Excel.Set( Excel.Table( "templatecode,firstBodyRow,ishasbottom", "T1001,2,0" ), Excel.Table( "名称", "甲" ) );
            ExcelWebCall.WriteExcel( "13", "1001", "00", ds, out bytes, out _ );
            Assert.Equal( "甲", Excel.Cell( Excel.Read( bytes )[0], 2, 0 ) );

            // The downloads that take connType fill its template too.
            string sql = "SELECT '模板单' AS tablename, '02' AS tabletype; SELECT 1 AS 序号, '十三' AS 内容; SELECT 1 AS 序号, '甲' AS 名称";
            // The batch runs in store 13, and layout 02 takes its template from that store.
            ExcelWebCall.ExcelFile( "13", sql, out bytes, out _, out _ );
            Assert.Equal( "十三", Excel.Cell( Excel.Read( bytes )[0], 0, 1 ) );
            // The same batch is wrapped as a procedure for the JSON form, which names a procedure.
            Assert.True( SqlCmd.ExecuteSql( "13", "CREATE OR REPLACE PROCEDURE 测试_模板() BEGIN " + sql + "; END" ) );
            JsonData json = JsonData.Parse( "{\"Name\":\"测试_模板\"}" );
            ExcelWebCall.ExcelFilePdf( "13", json, out bytes, out _, out _ );
            // The PDF made from the filled template must contain the header value.
            Assert.Contains( "十三", Pdf.Text( bytes ) );
            MemoryStream pdf = new MemoryStream();
            // This overload returns the workbook object itself, which the test saves as PDF.
            ExcelWebCall.ExcelFilePdf( "13", json, out _, out _ ).SaveToStream( pdf, Spire.Xls.FileFormat.PDF );
            Assert.Contains( "十三", Pdf.Text( pdf.ToArray() ) );
            // Without connType the default store has no such template.
            ExcelWebCall.WriteExcel( "02", "00", Excel.Set( head.Copy(), Excel.Table( "序号,名称", "1,甲" ) ), out bytes, out _ );
            // A missing template gives null bytes rather than an exception.
            Assert.Null( bytes );
        }

        [Fact]
        public void Layout05ListsMaterialsByMachine() {
            WriteExcelNPOI.GetDataSetByJson_WriteExcel_05_Demo( out DataSet ds, out string fileName );
            ISheet sheet = Excel.Write( "05", ds, "xls" )[0];
            // The demo names both the file and the sheet 材料清单.
            Assert.Equal( ( "材料清单", "材料清单" ), ( fileName, sheet.SheetName ) );
            // A1 holds two lines joined by a line break: an organisation line and the date-range
            // title.
            Assert.Equal( "示例模具材料有限公司\n2019.03.05至2019.06.09材料清单", Excel.Cell( sheet, 0, 0 ) );
            // Machine numbers run across row 0 from column 7, with a blank cell in column 8.
            Assert.Equal( new[] { "GJZ1401", "", "GJZ1392" }, Excel.Row( sheet, 0, 3, 7 ) );
            Assert.Equal( new[] { "备注", "数量", "金额" }, Excel.Row( sheet, 1, 3, 6 ) );
            // Row 2 is the first material line, across columns 0 to 8.
            Assert.Equal( new[] { "1", "40Cr", "KG", "3137", "9", "28233", "锻件", "110", "990" }, Excel.Row( sheet, 2, 9 ) );
            // Row 8 from column 1: the total label, three blanks, then the sum in column 5.
            Assert.Equal( new[] { "合计金额", "", "", "", "54971.75" }, Excel.Row( sheet, 8, 5, 1 ) );
            Assert.Equal( "4079.75", Excel.Cell( sheet, 8, 8 ) );
        }

        [Fact]
        public void Layout06SizesEveryColumn() {
            // The two tables join on 序号: the material row and its machine.
            DataSet ds = Excel.Set( Excel.Table( "序号,材料,规格", "1,钢,长" ), Excel.Table( "序号,机床号", "1,很长很长很长很长很长很长的机床号名称" ) );
            ISheet sheet = Excel.Write( "06", ds, "xls" )[0];
            Assert.Equal( new[] { "序号", "材料", "规格", "机床号" }, Excel.Row( sheet, 0, 4 ) );
            Assert.Equal( new[] { "1", "钢", "长", "很长很长很长很长很长很长的机床号名称" }, Excel.Row( sheet, 1, 4 ) );
            // Column widths follow content, so the long machine name makes column 3 wider than
            // column 2.
            Assert.True( sheet.GetColumnWidth( 3 ) > sheet.GetColumnWidth( 2 ) );

            // A few thousand machine cells stay under the xls limit of 4000 cell styles.
            for ( int i = 0; i < 4100; i++ ) ds.Tables[1].Rows.Add( "1", "m" + i );
            // Row 0 is the header and the first machine is row 1, so m0 is row 2 and m4099 is row
            // 4101.
            Assert.Equal( "m4099", Excel.Cell( Excel.Write( "06", ds, "xls" )[0], 4101, 3 ) );
        }

        [Fact]
        public void Layouts07And09JoinEachParentToItsDetailRows() {
            // The first table gives column widths in order; then come parents and details keyed by
            // 序号.
            DataSet ds = Excel.Set( Excel.Table( "a,b,c", "3000,3100,3200" ), Excel.Table( "序号,名称", "1,甲", "2,乙" ),
                Excel.Table( "序号,明细", "1,a", "1,b" ) );
            ISheet sheet = Excel.Write( "07", ds, "xls" )[0];
            Assert.Equal( new[] { "序号", "名称", "明细" }, Excel.Row( sheet, 0, 3 ) );
            Assert.Equal( new[] { "1", "甲", "a" }, Excel.Row( sheet, 1, 3 ) );
            Assert.Equal( new[] { "", "", "b" }, Excel.Row( sheet, 2, 3 ) );
            // Parent 2 has no details, so its detail cell is blank.
            Assert.Equal( new[] { "2", "乙", "" }, Excel.Row( sheet, 3, 3 ) );
            // B2:B3 merges 甲 over its two detail rows.
            Assert.Contains( "B2:B3", Excel.Merged( sheet ) );
            // Column 1 takes its width, 3100, from the second width value.
            Assert.Equal( 3100, sheet.GetColumnWidth( 1 ) );

            // 09 joins on the keyword its first table names, quotes and all.
            ds = Excel.Set( Excel.Table( "keyword", "工序" ), Excel.Table( "a,b,c", "3000,3100,3200" ), Excel.Table( "工序,名称", "P'1,甲" ),
                Excel.Table( "工序,明细", "P'1,a", "P'1,b", "P2,c" ) );
            sheet = Excel.Write( "09", ds, "xls" )[0];
            Assert.Equal( new[] { "工序", "名称", "明细" }, Excel.Row( sheet, 0, 3 ) );
            Assert.Equal( new[] { "P'1", "甲", "a" }, Excel.Row( sheet, 1, 3 ) );
            Assert.Equal( new[] { "", "", "b" }, Excel.Row( sheet, 2, 3 ) );
            // P'1 fills rows 1 and 2, and P2 has no parent, so nothing is written at row 3.
            Assert.Null( sheet.GetRow( 3 ) );
        }

        [Fact]
        public void Layout08WritesTheTableUnderItsWidths() {
            // The width table comes first and the body second.
            ISheet sheet = Excel.Write( "08", Excel.Set( Excel.Table( "a,b", "4000,5000" ), Excel.Table( "名称,数量", "甲,3" ) ), "xls" )[0];
            Assert.Equal( new[] { "名称", "数量" }, Excel.Row( sheet, 0, 2 ) );
            Assert.Equal( new[] { "甲", "3" }, Excel.Row( sheet, 1, 2 ) );
            Assert.Equal( 5000, sheet.GetColumnWidth( 1 ) );
            // Without its body table the layout makes no file, and says so.
            Assert.False( WriteExcelNPOI.WriteExcel_08( Excel.Set( Excel.Table( "a,b", "4000,5000" ) ), out byte[] bytes, out _ ) );
            Assert.Null( bytes );
        }

        [Fact]
        public void Layouts11To14PutTitlesAboveTheTable() {
            WriteExcelNPOI.GetDataSetDemo11( out DataSet ds, out string fileName );
            ISheet sheet = Excel.Write( "11", ds, "xls" )[0];
            // The file name comes from the demo and the title from its first table.
            Assert.Equal( ( "Table11", "文件标题测试用" ), ( fileName, Excel.Cell( sheet, 0, 0 ) ) );
            Assert.Contains( "A1:D1", Excel.Merged( sheet ) );
            Assert.Equal( new[] { "序号", "发票号" }, Excel.Row( sheet, 1, 2 ) );
            Assert.Equal( new[] { "1", "3452345265641" }, Excel.Row( sheet, 2, 2 ) );

            WriteExcelNPOI.GetDataSetDemo12( out ds, out fileName );
            sheet = Excel.Write( "12", ds, "xls" )[0];
            // Layout 12 adds a subtitle at row 1, moves the header to row 2 and has the amount
            // total at row 16.
            Assert.Equal( new[] { "Table12", "文件标题测试用", "文件副标题测试用", "开票金额", "34354.53" },
                new[] { fileName, Excel.Cell( sheet, 0, 0 ), Excel.Cell( sheet, 1, 0 ), Excel.Cell( sheet, 2, 2 ), Excel.Cell( sheet, 16, 2 ) } );

            // Layout 13 takes a title table, a width table and the body.
            sheet = Excel.Write( "13", Excel.Set( Excel.Table( "内容", "月报" ), Excel.Table( "a,b", "5000,6000" ), Excel.Table( "名称,数量", "甲,3" ) ), "xls" )[0];
            Assert.Equal( new[] { "月报", "名称", "甲" }, new[] { Excel.Cell( sheet, 0, 0 ), Excel.Cell( sheet, 1, 0 ), Excel.Cell( sheet, 2, 0 ) } );
            Assert.Equal( 6000, sheet.GetColumnWidth( 1 ) );

            // Layout 14 adds a subtitle table before the widths, merged across the body's two
            // columns as A2:B2.
            sheet = Excel.Write( "14", Excel.Set( Excel.Table( "内容", "月报" ), Excel.Table( "内容", "一月" ), Excel.Table( "a,b", "5000,6000" ),
                Excel.Table( "名称,数量", "甲,3" ) ), "xls" )[0];
            Assert.Equal( new[] { "月报", "一月", "数量", "3" }, new[] { Excel.Cell( sheet, 0, 0 ), Excel.Cell( sheet, 1, 0 ), Excel.Cell( sheet, 2, 1 ), Excel.Cell( sheet, 3, 1 ) } );
            Assert.Contains( "A2:B2", Excel.Merged( sheet ) );
            Assert.Equal( 6000, sheet.GetColumnWidth( 1 ) );
        }

        [Fact]
        public void Layout15WritesFlaggedColumnsAsNumbers() {
            // The second table supplies the headers and flags each body column (1 number, 0 text),
            // and the third table is the body.
            DataSet ds = Excel.Set( Excel.Table( "a,b", "4000,5000" ), Excel.Table( "名称,数量", "0,1" ), Excel.Table( "x,y", "甲,3.5" ) );
            ISheet sheet = Excel.Write( "15", ds, "xls" )[0];
            Assert.Equal( new[] { "名称", "数量" }, Excel.Row( sheet, 0, 2 ) );
            Assert.Equal( "甲", Excel.Cell( sheet, 1, 0 ) );
            // Reading NumericCellValue checks that the flagged column was written as a number.
            Assert.Equal( 3.5, sheet.GetRow( 1 ).GetCell( 1 ).NumericCellValue );
            // Column 0 takes 4000 from the width table.
            Assert.Equal( 4000, sheet.GetColumnWidth( 0 ) );
            // Without its body table the layout makes no file, and says so.
            Assert.False( WriteExcelNPOI.WriteExcel_15( Excel.Set( Excel.Table( "a,b", "4000,5000" ), Excel.Table( "名称,数量", "0,1" ) ), out byte[] bytes, out _ ) );
            Assert.Null( bytes );
        }

        [Fact]
        public void Layouts16And17AddThePictureBelowTheTable() {
            // The picture table holds one base64 JPEG in 图片.
            DataTable picture = Excel.Table( "图片", Excel.Jpeg() );
            ISheet sheet = Excel.Write( "16", Excel.Set( Excel.Table( "a", "4000" ), Excel.Table( "名称", "甲" ), picture ), "xls" )[0];
            Assert.Equal( new[] { "名称", "甲" }, new[] { Excel.Cell( sheet, 0, 0 ), Excel.Cell( sheet, 1, 0 ) } );
            // Exactly one picture is embedded in the workbook.
            Assert.Single( sheet.Workbook.GetAllPictures() );

            sheet = Excel.Write( "17", Excel.Set( Excel.Table( "a", "4000" ), Excel.Table( "名称", "甲" ), picture.Copy() ), "xls" )[0];
            Assert.Equal( ( "甲", 4000 ), ( Excel.Cell( sheet, 1, 0 ), sheet.GetColumnWidth( 0 ) ) );
            Assert.Single( sheet.Workbook.GetAllPictures() );

            // Without a picture neither layout makes a file, and each says so.
            DataSet none = Excel.Set( Excel.Table( "a", "4000" ), Excel.Table( "名称", "甲" ), Excel.Table( "图片" ) );
            Assert.False( WriteExcelNPOI.WriteExcel_16( none, out byte[] bytes, out _ ) );
            Assert.False( WriteExcelNPOI.WriteExcel_17( none, out bytes, out _ ) );
            Assert.Null( bytes );

            // Over 20000 rows the same layout comes as xlsx.
            DataTable body = Excel.Table( "名称" );
            // <= makes 20001 rows, one more than 20000.
            for ( int i = 0; i <= 20000; i++ ) body.Rows.Add( "行" + i );
            sheet = Excel.Write( "17", Excel.Set( Excel.Table( "a", "4000" ), body, picture.Copy() ), "xlsx" )[0];
            // The header is row 0, so the last body row is 20001.
            Assert.Equal( ( "行20000", 4000 ), ( Excel.Cell( sheet, 20001, 0 ), sheet.GetColumnWidth( 0 ) ) );
            Assert.Single( sheet.Workbook.GetAllPictures() );
        }

        [Fact]
        public void Layouts18To20FillTheCellsTheirTemplateNames() {
            // Each template is stored under its T code in the default store.
            foreach ( string code in new[] { "T18", "T19", "T20" } ) Excel.StoreTemplate( null, code, false );
            // Layout 18 takes the template code, then a table mapping cell addresses in 序号 to
            // text, so B1 gets 抬头18.
            ISheet sheet = Excel.Write( "18", Excel.Set( Excel.Table( "tablecode", "T18" ), Excel.Table( "序号,内容", "B1,抬头18" ) ), "xls" )[0];
            // A2 keeps the template's header text 序号.
            Assert.Equal( ( "抬头18", "序号" ), ( Excel.Cell( sheet, 0, 1 ), Excel.Cell( sheet, 1, 0 ) ) );

            foreach ( string type in new[] { "19", "20" } ) {
                // Tables in order: template code with body start 2 and bottom flag 1, column
                // flags, header mapping, body, then a second-page mapping.
                DataSet ds = Excel.Set( Excel.Table( "tablecode,firstBodyRow,ishasbottom", "T" + type + ",2,1" ), Excel.Table( "名称,数量", "0,1" ),
                    Excel.Table( "序号,内容", "B1,抬头" + type ), Excel.Table( "名称,数量", "甲,3", "乙,4" ), Excel.Table( "序号,内容", "B1,第二页" ) );
                ISheet[] sheets = Excel.Write( type, ds, "xls" );
                Assert.Equal( "抬头" + type, Excel.Cell( sheets[0], 0, 1 ) );
                // The quantity 4 is numeric because column 1 is flagged 1.
                Assert.Equal( 4, sheets[0].GetRow( 3 ).GetCell( 1 ).NumericCellValue );
                // 合计 follows the two body rows, at row 4.
                Assert.Equal( new[] { "乙", "合计" }, new[] { Excel.Cell( sheets[0], 3, 0 ), Excel.Cell( sheets[0], 4, 0 ) } );
                // Only 20 fills the second sheet from the last table; 19 leaves it as the template
                // had it, with 行号 in B1.
                Assert.Equal( type == "20" ? "第二页" : "行号", Excel.Cell( sheets[1], 0, 1 ) );
            }
        }

        [Fact]
        public void Layout1001WritesEachColumnUnderItsOwnHeader() {
            // The merged template has 名称 spanning B and C in the header.
            Excel.StoreTemplate( null, "T1001", true );
            DataSet ds = Excel.Set( Excel.Table( "templatecode,firstBodyRow,ishasbottom", "T1001,2,1" ), Excel.Table( "序号,内容", "B1,抬头1001" ),
                Excel.Table( "序号,名称,数量", "1,甲,3", "2,乙,4" ) );
            ISheet sheet = Excel.Write( "1001", ds, "xls" )[0];
            Assert.Equal( "抬头1001", Excel.Cell( sheet, 0, 1 ) );
            // Header: A 序号 | B:C 名称 | D 数量.
            Assert.Equal( new[] { "1", "甲", "", "3" }, Excel.Row( sheet, 2, 4 ) );
            Assert.Equal( new[] { "2", "乙", "", "4" }, Excel.Row( sheet, 3, 4 ) );
            // B4:C4 is the merge carried onto the second body row, row 3.
            Assert.Contains( "B4:C4", Excel.Merged( sheet ) );
            Assert.Equal( "合计", Excel.Cell( sheet, 4, 0 ) );
        }

        [Fact]
        public void Layout2005WritesEverySectionInBothFormats() {
            // This first table is also the one that gets the extra rows later.
            DataTable header = Excel.Table( "tabletype", "2005" );
            DataSet ds = Excel.Set( header, Excel.Table( "tableTitle,订单号,发动机号,发动机型号,上线时间", "总成报表,D1,E1,X1,2024-01-02" ),
                Excel.Table( "工位号,到达时间,离开时间,在线时间,操作者工号,是否合格", "S1,08:00,09:00,60,W1,合格" ),
                Excel.Table( "工位号,零件数量,零件名称,物料号,物料条码,操作时间", "S2,2,螺栓,M1,B1,10:00" ),
                Excel.Table( "工位号,测量位置,测量项目,测量值,理论值,上限值,下限值,测量单位,生产日期,操作者工号,是否合格", "S3,左,扭矩,5,5,6,4,Nm,2024-01-02,W2,合格" ) );
            // Reports written at the same time each keep their own styles, and every section.
            Parallel.For( 0, 8, i => Assert.Equal( "合格", Excel.Cell( Excel.Write( "2005", ds.Copy(), "xls" )[0], 12, 10 ) ) );
            foreach ( string extension in new[] { "xls", "xlsx" } ) {
                // Over 20000 rows in all the report comes as xlsx.
                if ( extension == "xlsx" ) for ( int i = 0; i < 20000; i++ ) header.Rows.Add( "2005" );
                ISheet sheet = Excel.Write( "2005", ds, extension )[0];
                Assert.Equal( new[] { "总成报表", "订单号:", "D1", "发动机号:", "E1" },
                    new[] { Excel.Cell( sheet, 0, 0 ), Excel.Cell( sheet, 1, 0 ), Excel.Cell( sheet, 1, 2 ), Excel.Cell( sheet, 1, 5 ), Excel.Cell( sheet, 1, 7 ) } );
                Assert.Equal( new[] { "过站信息", "到达时间", "S1", "08:00", "合格" },
                    new[] { Excel.Cell( sheet, 4, 0 ), Excel.Cell( sheet, 5, 1 ), Excel.Cell( sheet, 6, 0 ), Excel.Cell( sheet, 6, 1 ), Excel.Cell( sheet, 6, 9 ) } );
                Assert.Equal( new[] { "物料信息", "螺栓", "质量信息", "扭矩", "合格" },
                    new[] { Excel.Cell( sheet, 7, 0 ), Excel.Cell( sheet, 9, 3 ), Excel.Cell( sheet, 10, 0 ), Excel.Cell( sheet, 12, 2 ), Excel.Cell( sheet, 12, 10 ) } );
                // B7:C7 merges cells in the station data row, row 6.
                Assert.Contains( "B7:C7", Excel.Merged( sheet ) );
                // The quality section's data row has thin top borders.
                Assert.Equal( BorderStyle.Thin, sheet.GetRow( 12 ).GetCell( 0 ).CellStyle.BorderTop );
            }
        }

        [Fact]
        public void UnknownAndReservedTypesWriteNothing() {
            // Types 10, 21 to 25, 0 and 99 all give null bytes with the extension still xls.
            foreach ( string type in new[] { "10", "21", "22", "23", "24", "25", "0", "99" } ) {
                ExcelWebCall.WriteExcel( type, "00", Excel.Set( Excel.Table( "a", "1" ) ), out byte[] bytes, out string extension );
                Assert.Equal( ( null, "xls" ), ( bytes, extension ) );
            }
        }

        [Fact]
        public void DemoDataSetsFeedTheirTemplateLayouts() {
            foreach ( string code in new[] { "02", "03", "04" } ) Excel.StoreTemplate( null, code, false );
            // The demo data set supplies the file name and the tables for the stored 02 template.
            WriteExcelNPOI.GetDataSetByJson_WriteExcel_02_Demo( out DataSet ds, out string fileName );
            ISheet sheet = Excel.Write( "02", ds, "xls" )[0];
            Assert.Equal( new[] { "外协加工任务单", "示例抬头", "样品" }, new[] { fileName, Excel.Cell( sheet, 0, 1 ), Excel.Cell( sheet, 2, 1 ) } );

            WriteExcelNPOI.GetDataSetByJson_WriteExcel_03_Demo( out ds, out fileName );
            sheet = Excel.Write( "03", ds, "xls" )[0];
            // Layout 03 puts a date in B3, one detail value in row 6, column 8, and a parent
            // number in A8.
            Assert.Equal( new[] { "外购备料请款", "示例抬头", "2019/12/12", "3452345265645", "2" },
                new[] { fileName, Excel.Cell( sheet, 0, 1 ), Excel.Cell( sheet, 2, 1 ), Excel.Cell( sheet, 6, 8 ), Excel.Cell( sheet, 7, 0 ) } );

            WriteExcelNPOI.GetDataSetByJson_WriteExcel_04_Demo( out ds, out fileName );
            sheet = Excel.Write( "04", ds, "xls" )[0];
            Assert.Equal( new[] { "自家项目报表", "示例抬头", "样品", "明细一", "明细二" },
                new[] { fileName, Excel.Cell( sheet, 0, 1 ), Excel.Cell( sheet, 2, 1 ), Excel.Cell( sheet, 2, 3 ), Excel.Cell( sheet, 3, 3 ) } );

            // WriteExcel04Test builds its own data and returns the download name 04.xls.
            WriteExcelNPOI.WriteExcel04Test( out byte[] bytes, out string download, out string extension );
            sheet = Excel.Read( bytes )[0];
            Assert.Equal( new[] { "04.xls", "xls", "明细二" }, new[] { download, extension, Excel.Cell( sheet, 3, 3 ) } );
        }

        [Fact]
        public void DownloadsFromSqlText() {
            foreach ( string connType in new[] { null, "13" } ) {
                // The test table is created and emptied in both stores.
                Assert.True( connType == null ? SqlCmd.ExecuteSql( Rows.Create ) : SqlCmd.ExecuteSql( connType, Rows.Create ) );
                Assert.True( connType == null ? SqlCmd.ExecuteSql( "TRUNCATE TABLE 测试记录" ) : SqlCmd.ExecuteSql( connType, "TRUNCATE TABLE 测试记录" ) );
            }
            // Only store 13 gets a row, so the name in the file shows the batch ran there.
            Assert.True( SqlCmd.Insert( "13", "测试记录", Rows.Params( "名称", "十三号", "数量", 1 ) ) );
            // Three result sets: the file name with layout 08, a width table, and the body.
            string sql = "SELECT '日报' AS tablename, '08' AS tabletype; SELECT '4000' AS w; SELECT 名称 FROM 测试记录";
            ExcelWebCall.ExcelFile( "13", sql, out byte[] bytes, out string fileName, out string extension );
            Assert.Equal( ( "日报", "xls" ), ( fileName, extension ) );
            Assert.Equal( "十三号", Excel.Cell( Excel.Read( bytes )[0], 1, 0 ) );

            // Without connType the default store's empty table is read; layout 00 writes a sheet
            // for each table after the first, which gives two sheets.
            ExcelWebCall.ExcelFile( "SELECT '空表' AS tablename, '00' AS tabletype; SELECT 名称 FROM 测试记录; SELECT 1 AS 一", out bytes, out fileName, out extension );
            ISheet[] sheets = Excel.Read( bytes );
            Assert.Equal( ( "空表", "xls", 2 ), ( fileName, extension, sheets.Length ) );
            // The second sheet's A1 is the column name 一.
            Assert.Equal( "一", Excel.Cell( sheets[1], 0, 0 ) );
        }

        [Fact]
        public void DownloadsFromAStoredProcedure() {
            foreach ( string connType in new[] { null, "13" } ) {
                // Each store gets a procedure whose file name is 库 followed by the store:
                // CONCAT('库', 13) gives 库13, and the default gives 库默认.
                string sql = "CREATE OR REPLACE PROCEDURE 测试_下载(名称 VARCHAR(50), 类型 VARCHAR(10)) BEGIN"
                    + " SELECT CONCAT('库', " + ( connType ?? "'默认'" ) + ") AS tablename, 类型 AS tabletype; SELECT '4000' AS w; SELECT 名称 AS 名称; END";
                Assert.True( connType == null ? SqlCmd.ExecuteSql( sql ) : SqlCmd.ExecuteSql( connType, sql ) );
            }
            // Param values are passed to the procedure's parameters by name, and 类型 chooses the
            // layout.
            JsonData json = JsonData.Parse( "{\"Name\":\"测试_下载\",\"Param\":{\"名称\":\"甲\",\"类型\":\"08\"}}" );
            ExcelWebCall.ExcelFile( "13", json, out byte[] bytes, out string fileName, out string extension );
            Assert.Equal( ( "库13", "xls", "甲" ), ( fileName, extension, Excel.Cell( Excel.Read( bytes )[0], 1, 0 ) ) );

            // extension is passed by ref and holds xls after the call.
            extension = "ignored";
            ExcelWebCall.ExcelFile( json, out bytes, out fileName, ref extension );
            Assert.Equal( ( "库默认", "xls", "甲" ), ( fileName, extension, Excel.Cell( Excel.Read( bytes )[0], 1, 0 ) ) );

            // Type 17 takes its picture from the text between the extension's first comma and newline.
            json = JsonData.Parse( "{\"Name\":\"测试_下载\",\"Param\":{\"名称\":\"乙\",\"类型\":\"17\"}}" );
            // The base64 picture sits between "图片," and the newline.
            extension = "图片," + Excel.Jpeg() + "\n";
            ExcelWebCall.ExcelFile( json, out bytes, out fileName, ref extension );
            ISheet sheet = Excel.Read( bytes )[0];
            Assert.Equal( ( "xls", "乙" ), ( extension, Excel.Cell( sheet, 1, 0 ) ) );
            Assert.Single( sheet.Workbook.GetAllPictures() );
            // Without a comma there is no picture text, so the call gives null bytes and an empty
            // extension.
            extension = "no comma";
            ExcelWebCall.ExcelFile( json, out bytes, out _, ref extension );
            Assert.Equal( ( null, "" ), ( bytes, extension ) );
        }
    }

    /// <summary>
    /// Data sets for the layouts, templates in the file store, and reading the results back.
    /// </summary>
    static class Excel
    {
        /// <summary>
        /// A table of text columns; each row is its values separated by commas.
        /// </summary>
        public static DataTable Table( string columns, params string[] rows ) {
            DataTable dt = new DataTable();
            // Values are split on commas, so no value can contain one.
            foreach ( string column in columns.Split( ',' ) ) dt.Columns.Add( column );
            // A row with fewer values than columns leaves the rest DBNull; more values than
            // columns throws.
            foreach ( string row in rows ) dt.Rows.Add( row.Split( ',' ) );
            return dt;
        }

        public static DataSet Set( params DataTable[] tables ) {
            DataSet ds = new DataSet();
            // Tables keep the order given, which the layouts read by position.
            foreach ( DataTable table in tables ) ds.Tables.Add( table );
            return ds;
        }

        /// <summary>
        /// Runs the layout of type on ds and reads its sheets back.
        /// </summary>
        public static ISheet[] Write( string type, DataSet ds, string extension ) {
            // The extension that the layout chose is asserted, so each caller states xls or xlsx.
            ExcelWebCall.WriteExcel( type, "00", ds, out byte[] bytes, out string written );
            Assert.Equal( extension, written );
            return Read( bytes );
        }

        public static ISheet[] Read( byte[] bytes ) {
            Assert.NotNull( bytes );
            // xlsx files are zip packages and begin with "PK", so a first byte 'P' selects XSSF
            // and anything else is read as xls.
            IWorkbook book = bytes[0] == 'P' ? new XSSFWorkbook( new MemoryStream( bytes ) ) : new HSSFWorkbook( new MemoryStream( bytes ) );
            return Enumerable.Range( 0, book.NumberOfSheets ).Select( book.GetSheetAt ).ToArray();
        }

        public static string Cell( ISheet sheet, int row, int column ) {
            // A missing row or cell reads as "", which is how the expected arrays mark blank
            // cells.
            return sheet.GetRow( row )?.GetCell( column )?.ToString() ?? "";
        }

        public static string[] Row( ISheet sheet, int row, int count, int first = 0 ) {
            // Reads count cells starting at column first.
            return Enumerable.Range( first, count ).Select( c => Cell( sheet, row, c ) ).ToArray();
        }

        public static string[] Merged( ISheet sheet ) {
            // Each merged region as an A1-style range such as A3:A4.
            return Enumerable.Range( 0, sheet.NumMergedRegions ).Select( i => sheet.GetMergedRegion( i ).FormatAsString() ).ToArray();
        }

        /// <summary>
        /// A small JPEG picture as base64.
        /// </summary>
        public static string Jpeg() {
            // An 8 by 8 image is saved as JPEG and returned as base64.
            using ( Image<Rgba32> image = new Image<Rgba32>( 8, 8 ) ) {
                MemoryStream jpeg = new MemoryStream();
                image.SaveAsJpeg( jpeg );
                return Convert.ToBase64String( jpeg.ToArray() );
            }
        }

        /// <summary>
        /// Stores, as the only file under code, an xls template made by Template.
        /// </summary>
        public static void StoreTemplate( string connType, string code, bool merged ) {
            byte[] bytes = Template( new HSSFWorkbook(), merged );
            // Earlier rows under this code are cleared first, so the insert leaves a single file.
            Store.Clear( connType, code );
            Assert.True( connType == null ? SqlCmdExcel.FileInsert( code, "模板", "xls", code + ".xls", bytes )
                : SqlCmdExcel.FileInsert( connType, code, "模板", "xls", code + ".xls", bytes ) );
        }

        /// <summary>
        /// A template shaped as the template layouts read it. Sheet 0: A1 抬頭 with B1 to fill,
        /// the header row 2 (序号 | 名称 | 数量, or with merged: 序号 | B:C 名称 | 数量) and 合计
        /// below it. Sheet 1 maps 序号 1 to row 0, column 1, with sample 内容; sheet 2 holds the
        /// body's first row in A2; sheets 3 and 4 hold sample body and detail rows.
        /// </summary>
        public static byte[] Template( IWorkbook book, bool merged ) {
            ISheet layout = book.CreateSheet( "模板" );
            Fill( layout, new[] { "抬头", "" }, merged ? new[] { "序号", "名称", "", "数量" } : new[] { "序号", "名称", "数量" }, new[] { "合计" } );
            // B2:C2 is merged over 名称 (row 1, columns 1 and 2), the spare cell in the header being
            // the empty one.
            if ( merged ) layout.AddMergedRegion( new CellRangeAddress( 1, 1, 1, 2 ) );
            // The mapping row says 序号 1 goes to row 0, column 1.
            Fill( book.CreateSheet( "映射" ), new[] { "序号", "行号", "列号", "内容" }, new[] { "1", "0", "1", "示例抬头" } );
            // The body starts at row 2, right under the header.
            Fill( book.CreateSheet( "设置" ), new[] { "表体起始行" }, new[] { "2" } );
            Fill( book.CreateSheet( "表体" ), new[] { "序号", "名称", "数量" }, new[] { "1", "样品", "3" } );
            Fill( book.CreateSheet( "明细" ), new[] { "序号", "明细" }, new[] { "1", "明细一" }, new[] { "1", "明细二" } );
            MemoryStream bytes = new MemoryStream();
            book.Write( bytes );
            return bytes.ToArray();
        }

        private static void Fill( ISheet sheet, params string[][] rows ) {
            for ( int r = 0; r < rows.Length; r++ ) {
                IRow row = sheet.CreateRow( r );
                // Every cell is written as text.
                for ( int c = 0; c < rows[r].Length; c++ ) row.CreateCell( c ).SetCellValue( rows[r][c] );
            }
        }
    }
}
