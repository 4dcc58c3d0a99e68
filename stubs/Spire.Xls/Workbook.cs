// Stand-in for Spire.XLS, which no package registry here serves. It holds only the members that
// WriteExcelNPOI and ExcelWebCall call, and hands the conversion on to LibreOffice (Debian's
// libreoffice-calc-nogui), run headless as soffice.
using System;
using System.Diagnostics;
using System.IO;

namespace Spire.Xls
{
    public enum FileFormat
    {
        PDF
    }

    /// <summary>
    /// An xls or xlsx workbook held as its bytes until it is saved.
    /// </summary>
    public class Workbook
    {
        private byte[] content;

        public void LoadFromStream( Stream stream )
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo( copy );
            content = copy.ToArray();
        }

        public void SaveToStream( Stream stream, FileFormat fileFormat )
        {
            byte[] pdf = Convert( fileFormat );
            stream.Write( pdf, 0, pdf.Length );
        }

        public void SaveToFile( string fileName, FileFormat fileFormat )
        {
            File.WriteAllBytes( fileName, Convert( fileFormat ) );
        }

        /// <summary>
        /// Runs soffice --convert-to pdf in a folder of its own, with a profile of its own so
        /// that conversions may run side by side.
        /// </summary>
        private byte[] Convert( FileFormat fileFormat )
        {
            if ( content == null ) throw new InvalidOperationException( "no workbook is loaded" );
            string folder = Path.Combine( Path.GetTempPath(), "spire-xls-" + Guid.NewGuid().ToString( "N" ) );
            Directory.CreateDirectory( folder );
            try {
                // An xlsx file is a zip archive ("PK"); anything else is taken for xls.
                bool isXlsx = content.Length > 1 && content[0] == 'P' && content[1] == 'K';
                string input = Path.Combine( folder, isXlsx ? "workbook.xlsx" : "workbook.xls" );
                File.WriteAllBytes( input, content );
                ProcessStartInfo start = new ProcessStartInfo( "soffice" ) {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                start.ArgumentList.Add( "-env:UserInstallation=" + new Uri( Path.Combine( folder, "profile" ) ).AbsoluteUri );
                foreach ( string argument in new[] { "--headless", "--convert-to", "pdf", "--outdir", folder, input } ) {
                    start.ArgumentList.Add( argument );
                }
                using ( Process soffice = Process.Start( start ) ) {
                    System.Threading.Tasks.Task<string> error = soffice.StandardError.ReadToEndAsync();
                    soffice.StandardOutput.ReadToEndAsync();
                    if ( !soffice.WaitForExit( 180000 ) ) {
                        soffice.Kill( true );
                    }
                    string output = Path.Combine( folder, "workbook.pdf" );
                    if ( !File.Exists( output ) ) throw new InvalidOperationException( "soffice made no " + fileFormat + ": " + error.Result );
                    return File.ReadAllBytes( output );
                }
            } finally {
                Directory.Delete( folder, true );
            }
        }
    }
}
