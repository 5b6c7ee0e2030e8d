// Stands in for the ADO library's recordset: the rows a statement gave, read forward one at a time.
// NULL comes back as DBNull.Value; field names ignore case, as T-SQL does.
using System;
using System.Collections.Generic;
using System.Data;

namespace ADODB;

public class Recordset
{
    private readonly Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    private readonly List<object[]> rows = new List<object[]>();
    private int position;

    internal Recordset(IDataReader reader)
    {
        for (int i = 0; i < reader.FieldCount; i++)
        {
            columns[reader.GetName(i)] = i;
        }
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        Fields = new Fields(this);
    }

    public Fields Fields { get; }

    public bool EOF => position >= rows.Count;

    public void MoveNext()
    {
        position++;
    }

    public void Close()
    {
        rows.Clear();
    }

    internal object Value(string name)
    {
        return rows[position][columns[name]];
    }
}

public class Fields
{
    private readonly Recordset recordset;

    internal Fields(Recordset recordset)
    {
        this.recordset = recordset;
    }

    public Field this[string name] => new Field(recordset.Value(name));
}

public class Field
{
    internal Field(object value)
    {
        Value = value;
    }

    public object Value { get; }
}
