// The library's example: one download as the web service asks for it.
//   dotnet run --project example -- "<SQL or JSON>" [connType] [--pdf]
// SQL text goes to ExcelFile(sqlCmd); a JSON request {"Name":"procedure","Param":{...}} to
// ExcelFile(json); --pdf asks ExcelFilePdf instead. The file lands in the working directory.
using DataLinkMesWork;
using MESDownloadExcel;
using System;
using System.IO;
using System.Linq;

if ( args.Length == 0 ) {
    Console.Error.WriteLine( "usage: dotnet run --project example -- \"<SQL or JSON>\" [connType] [--pdf]" );
    return 2;
}
string request = args[0];
string connType = args.Skip( 1 ).FirstOrDefault( a => a != "--pdf" );
bool pdf = args.Contains( "--pdf" );

byte[] bytes;
string fileName;
string extension = "";
if ( request.TrimStart().StartsWith( "{" ) ) {
    JsonData json = JsonData.Parse( request );
    if ( pdf && connType == null ) ExcelWebCall.ExcelFilePdf( json, out bytes, out fileName, out extension );
    else if ( pdf ) ExcelWebCall.ExcelFilePdf( connType, json, out bytes, out fileName, out extension );
    else if ( connType == null ) ExcelWebCall.ExcelFile( json, out bytes, out fileName, ref extension );
    else ExcelWebCall.ExcelFile( connType, json, out bytes, out fileName, out extension );
} else {
    if ( pdf && connType == null ) ExcelWebCall.ExcelFilePdf( request, out bytes, out fileName, out extension );
    else if ( pdf ) ExcelWebCall.ExcelFilePdf( connType, request, out bytes, out fileName, out extension );
    else if ( connType == null ) ExcelWebCall.ExcelFile( request, out bytes, out fileName, out extension );
    else ExcelWebCall.ExcelFile( connType, request, out bytes, out fileName, out extension );
}

if ( bytes == null ) {
    Console.Error.WriteLine( "no file was made: the report's data could not be loaded, or its layout failed" );
    return 1;
}
string path = fileName + "." + extension;
File.WriteAllBytes( path, bytes );
Console.WriteLine( "wrote " + Path.GetFullPath( path ) + " (" + bytes.Length + " bytes)" );
return 0;
