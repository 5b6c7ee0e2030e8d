// Stands in for the host's SQL Server company database: runs each statement on a SQLite file
// (Mono.Data.Sqlite) after rewriting the T-SQL forms that SQLite lacks. A new file gets the host's own
// tables in their plainest form, with only the columns the add-on reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ADODB;
using Mono.Data.Sqlite;

namespace S50cData22;

public class CompanyDatabase : DataProvider
{
    private const string HostTables =
        "CREATE TABLE ConfDBVersion (DBVersion TEXT);" +
        "CREATE TABLE ConfGeneric (SettingValue TEXT);" +
        "CREATE TABLE Item (ItemID TEXT, BarCode TEXT, ItemType INTEGER, FamilyID INTEGER, PhysicalQty REAL, UnitOfSaleID TEXT);" +
        "CREATE TABLE ItemNames (ItemID TEXT, LanguageID TEXT, Description TEXT);" +
        "CREATE TABLE Family (FamilyID INTEGER, FullPath TEXT);" +
        "CREATE TABLE Documents (TransDocumentID TEXT, SignSalesReport TEXT, UpdateSalesReport INTEGER);" +
        "CREATE TABLE SaleTransactionDetails (TransDocument TEXT, ItemID TEXT, ItemType INTEGER, Description TEXT, Quantity REAL, TotalTaxIncludedAmount REAL, UnitOfSaleID TEXT, CreateDate TEXT);";

    private static readonly Regex IfBlock = new Regex(@"^\s*IF\s+(.*?)\s+BEGIN\s+(.*?)\s*END\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex AddColumnDefault = new Regex(@"^(\s*ALTER\s+TABLE\s+\S+\s+ADD\s+.*?\bDEFAULT\s+)(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private readonly string connectionString;

    static CompanyDatabase()
    {
        SqliteFunction.RegisterFunction(typeof(TransactSqlLike));
    }

    public CompanyDatabase(string file)
    {
        bool isNew = !File.Exists(file);
        connectionString = "Data Source=" + file + ";Version=3;";
        if (isNew)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand(HostTables, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    public Recordset Execute(string CommandText, ref int RecordsAffected, ref int Options)
    {
        using (var connection = Open())
        {
            string sql = Rewrite(CommandText);
            Match block = IfBlock.Match(sql);
            if (block.Success)
            {
                // Unlike T-SQL, no ELSE and no IF without BEGIN ... END is handled: only one IF
                // whose END closes the whole statement.
                object holds = Evaluate(connection, "CASE WHEN " + block.Groups[1].Value + " THEN 1 ELSE 0 END");
                sql = Convert.ToInt64(holds) == 1 ? block.Groups[2].Value : "SELECT 1 WHERE 0";
            }
            // SQLite takes only a constant as the default of an added column.
            Match add = AddColumnDefault.Match(sql);
            if (add.Success)
            {
                // The default is computed once here, so later rows all get this value; SQL Server
                // evaluates an expression default such as CURRENT_TIMESTAMP at each insert.
                sql = add.Groups[1].Value + Literal(Evaluate(connection, add.Groups[2].Value));
            }
            using (var command = new SqliteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                var recordset = new Recordset(reader);
                RecordsAffected = reader.RecordsAffected;
                return recordset;
            }
        }
    }

    private SqliteConnection Open()
    {
        var connection = new SqliteConnection(connectionString);
        connection.Open();
        return connection;
    }

    private static object Evaluate(SqliteConnection connection, string expression)
    {
        using (var command = new SqliteCommand("SELECT " + expression, connection))
        {
            return command.ExecuteScalar();
        }
    }

    private static string Literal(object value)
    {
        if (value == null || value is DBNull)
        {
            return "NULL";
        }
        return value is string text ? "'" + text.Replace("'", "''") + "'" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Rewrites the T-SQL forms outside string literals, which stand aside as numbered marks until
    /// the end.
    /// </summary>
    private static string Rewrite(string sql)
    {
        var literals = new List<string>();
        sql = Regex.Replace(sql, @"(\bN)?('(?:[^']|'')*')", m =>
        {
            literals.Add(m.Groups[2].Value);
            return "\u0001" + (literals.Count - 1) + "\u0002";
        });
        sql = Regex.Replace(sql, @"OBJECT_ID\(\s*\u0001(\d+)\u0002\s*(,\s*\u0001\d+\u0002\s*)?\)", m =>
        {
            int index = int.Parse(m.Groups[1].Value);
            literals[index] = literals[index].Replace("'dbo.", "'");
            // Gives the table name or NULL, not SQL Server's integer id, and finds only tables
            // whatever type a second argument names.
            return "(SELECT name FROM sqlite_master WHERE type = 'table' AND name = \u0001" + index + "\u0002)";
        }, RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\)\s*ON\s*\[PRIMARY\]", ")", RegexOptions.IgnoreCase);
        // object_id holds the table name here, not SQL Server's integer.
        sql = Regex.Replace(sql, @"\bsys\.columns\b", "(SELECT t.name AS object_id, c.name AS name FROM sqlite_master AS t JOIN pragma_table_info(t.name) AS c WHERE t.type = 'table')", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bCURRENT_TIMESTAMP\b", "datetime('now', 'localtime')", RegexOptions.IgnoreCase);
        // Abbreviated units and week or quarter, which DATEADD takes, become modifiers SQLite
        // rejects, so they give NULL here.
        sql = ReplaceCalls(sql, "DATEADD", a => "datetime(" + a[2] + ", (" + a[1] + ") || ' " + a[0] + "s')");
        // Every CONVERT gives text here, whatever target type T-SQL would convert to.
        sql = ReplaceCalls(sql, "CONVERT", a => a.Count == 3 && a[2] == "120" ? "strftime('%Y-%m-%d %H:%M:%S', " + a[1] + ")" : "CAST(" + a[1] + " AS TEXT)");
        sql = ReplaceCalls(sql, "STUFF", a => "(substr(" + a[0] + ", 1, (" + a[1] + ") - 1) || " + a[3] + " || substr(" + a[0] + ", (" + a[1] + ") + (" + a[2] + ")))");
        // CHARINDEX's optional start position is dropped.
        sql = ReplaceCalls(sql, "CHARINDEX", a => "instr(" + a[1] + ", " + a[0] + ")");
        // SQLite's length counts trailing spaces; T-SQL's LEN leaves them out.
        sql = ReplaceCalls(sql, "LEN", a => "length(" + a[0] + ")");
        return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
    }

    /// <summary>
    /// Replaces each call of the T-SQL function name with what build makes of its arguments.
    /// </summary>
    private static string ReplaceCalls(string sql, string name, Func<List<string>, string> build)
    {
        var call = new Regex(@"\b" + name + @"\s*\(", RegexOptions.IgnoreCase);
        for (Match m = call.Match(sql); m.Success; m = call.Match(sql))
        {
            var arguments = new List<string>();
            int start = m.Index + m.Length;
            int depth = 0;
            int i = start;
            for (; depth > 0 || sql[i] != ')'; i++)
            {
                if (sql[i] == '(')
                {
                    depth++;
                }
                else if (sql[i] == ')')
                {
                    depth--;
                }
                else if (sql[i] == ',' && depth == 0)
                {
                    arguments.Add(sql.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            arguments.Add(sql.Substring(start, i - start).Trim());
            sql = sql.Substring(0, m.Index) + build(arguments) + sql.Substring(i + 1);
        }
        return sql;
    }

    /// <summary>
    /// T-SQL's LIKE: ignores case and takes [0-9]-style classes. SQLite calls like(pattern, value).
    /// </summary>
    [SqliteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class TransactSqlLike : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull || args[1] is DBNull)
            {
                return null;
            }
            var pattern = new StringBuilder("^");
            string like = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            for (int i = 0; i < like.Length; i++)
            {
                int close = like.IndexOf(']', i + 1);
                if (like[i] == '[' && close > 0)
                {
                    pattern.Append(like, i, close - i + 1);
                    i = close;
                }
                else
                {
                    pattern.Append(like[i] == '%' ? ".*" : like[i] == '_' ? "." : Regex.Escape(like[i].ToString()));
                }
            }
            string value = Convert.ToString(args[1], CultureInfo.InvariantCulture);
            return Regex.IsMatch(value, pattern.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline) ? 1 : 0;
        }
    }
}
