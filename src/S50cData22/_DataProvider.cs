/*
 * Runs a command text through a COM data provider and returns an ADO Recordset; RecordsAffected
 * and Options are optional by-reference integers, with Options defaulting to -1.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ADODB;

namespace S50cData22;

[ComImport]
[Guid("0D487368-2F76-4ECD-B25E-FF6F2C73FC50")]
[TypeIdentifier]
public interface _DataProvider
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809366)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Recordset Execute([In, MarshalAs(UnmanagedType.BStr)] string CommandText, [In][Out][Optional] ref int RecordsAffected, [In][Out][Optional][DefaultParameterValue(-1)] ref int Options);
}
