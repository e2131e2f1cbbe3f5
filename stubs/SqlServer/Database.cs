// Part of the SQL Server stand-in (stubs/SqlServer): one in-memory database, its tables and its
// objects as sys.objects lists them. It runs one statement a batch, of the forms SQLMigrationUtility,
// its SMO stand-in and its archive script send: CREATE TABLE|PROCEDURE|PROC|VIEW|FUNCTION|TRIGGER,
// [IF OBJECT_ID(...) IS NOT NULL] DROP ..., INSERT INTO t VALUES|SELECT, and
// SELECT list [FROM t] [WHERE a = b] [ORDER BY c [ASC|DESC]].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Row = System.Collections.Generic.Dictionary<string, object>;
using Expr = System.Func<System.Collections.Generic.Dictionary<string, object>, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>, object>;

namespace SqlServer;

public class Database
{
    public class Result
    {
        public List<string> Columns;
        public List<object[]> Rows = new List<object[]>();
        public int Count = -1, Command;
    }

    class Obj
    {
        public decimal Id;
        public string Schema, Name, Type, Definition;
        public DateTime Created;
        public List<string> Columns = new List<string>();
        public List<Row> Rows = new List<Row>();
    }

    static readonly Regex Token = new Regex(@"\s+|--[^\n]*|N?'(?:[^']|'')*'|\[[^\]]*\]|@@?\w+|\d+(?:\.\d+)?|\w+|.");
    static readonly string[] Kinds = { "TABLE", "U", "PROCEDURE", "P", "PROC", "P", "VIEW", "V", "FUNCTION", "FN", "TRIGGER", "TR" };
    static readonly List<string> SysColumns = new List<string> { "object_id", "name", "schema_id", "type", "create_date", "modify_date", "is_ms_shipped" };
    static readonly IComparer<object> Order = Comparer<object>.Create(Compare);
    static readonly Row None = NewRow();
    readonly string name;
    readonly List<Obj> objects = new List<Obj>();
    readonly List<string> schemas = new List<string> { "sys", "dbo" };
    int nextId = 1000;
    // The statement being run.
    List<string> tokens;
    int pos;
    bool aggregate;
    Row parameters;
    string user;

    public Database(string name) => this.name = name;

    public Result Execute(string sql, Row parameters, string user)
    {
        this.parameters = parameters;
        this.user = user;
        tokens = Tokenize(sql);
        pos = 0;
        var result = Statement(sql.Trim());
        if (pos < tokens.Count)
            throw Syntax();
        return result;
    }

    /// <summary>Dates go out as MM/dd/yyyy HH:mm:ss, numbers in invariant form.</summary>
    public static string Text(object value) => value is DateTime date
        ? date.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) : value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

    static List<string> Tokenize(string sql) =>
        Token.Matches(sql).Cast<Match>().Select(m => m.Value).Where(t => !char.IsWhiteSpace(t[0]) && !t.StartsWith("--")).ToList();

    Result Statement(string sql)
    {
        if (Accept("IF"))
        {
            var condition = Expression();
            Expect("IS");
            Expect("NOT");
            Expect("NULL");
            if (condition(None, null) == null)
            {
                pos = tokens.Count;
                return new Result();
            }
        }
        if (Accept("CREATE"))
            return Create(sql);
        if (Accept("DROP"))
        {
            string type = Kind();
            string[] parts = Name();
            var obj = Find(parts);
            if (obj?.Type != type)
                throw new Exception("Cannot drop '" + string.Join(".", parts) + "', because it does not exist.");
            objects.Remove(obj);
            return new Result();
        }
        if (Accept("INSERT"))
        {
            Expect("INTO");
            var table = Table(Name());
            var rows = Accept("VALUES") ? new List<object[]> { Parenthesized(List).Select(v => v(None, null)).ToArray() } : Select()().Rows;
            foreach (object[] values in rows)
            {
                if (values.Length != table.Columns.Count)
                    throw new Exception("Column name or number of supplied values does not match table definition.");
                table.Rows.Add(NewRow(table.Columns, values));
            }
            return new Result { Count = rows.Count, Command = 0xC3 };
        }
        if (Is("SELECT"))
            return Select()();
        throw new Exception("The stand-in cannot run this statement.");
    }

    Result Create(string sql)
    {
        // Definition keeps the whole CREATE text for every kind, tables included.
        // OBJECT_DEFINITION therefore returns text for a table in this stub, where SQL Server
        // returns NULL.
        var obj = new Obj { Type = Kind(), Definition = sql, Created = DateTime.Now, Id = nextId++ };
        string[] parts = Name();
        if (Find(parts) != null)
            throw new Exception("There is already an object named '" + parts.Last() + "' in the database.");
        obj.Schema = parts.Length > 1 ? parts[parts.Length - 2] : "dbo";
        obj.Name = parts.Last();
        if (!schemas.Any(s => Same(s, obj.Schema)))
            schemas.Add(obj.Schema);
        // A table's columns are the first words after its opening parenthesis and each comma.
        bool column = false;
        // Only column names are kept and types are skipped, so a column here accepts any value.
        // SQL Server instead converts or rejects values by the column type.
        for (int depth = 0; obj.Type == "U" && pos < tokens.Count; pos++)
        {
            string t = tokens[pos];
            if (t == "(")
                column = depth++ == 0;
            else if (t == ")")
                depth--;
            else if (t == "," && depth == 1)
                column = true;
            else if (column)
            {
                obj.Columns.Add(Unquote(t));
                column = false;
            }
        }
        pos = tokens.Count;
        objects.Add(obj);
        return new Result();
    }

    Func<Result> Select()
    {
        Expect("SELECT");
        var names = new List<string>();
        var items = new List<Expr>();
        bool outer = aggregate, star = Accept("*");
        aggregate = false;
        while (!star)
        {
            int start = pos;
            items.Add(Expression());
            names.Add(Accept("AS") ? Unquote(Next()) : pos == start + 1 ? Unquote(tokens[start]) : "");
            if (!Accept(","))
                break;
        }
        bool grouped = aggregate;
        aggregate = outer;
        string[] from = Accept("FROM") ? Name() : null;
        Expr left = null, right = null, order = null;
        // Only one equality test is read after WHERE, so AND, OR and other comparisons are a
        // syntax error in this stub, unlike SQL Server.
        if (Accept("WHERE"))
        {
            left = Expression();
            Expect("=");
            right = Expression();
        }
        bool descending = false;
        if (Accept("ORDER"))
        {
            Expect("BY");
            order = Expression();
            descending = Accept("DESC");
            Accept("ASC");
        }
        return () =>
        {
            var columns = new List<string>();
            IEnumerable<Row> rows = new[] { None };
            if (from != null && Same(string.Join(".", from), "sys.objects"))
            {
                columns = SysColumns;
                // For every object, modify_date repeats the create date and is_ms_shipped is 0.
                // schema_id is the position in the schema list, so sys is 0 and dbo is 1, whereas
                // SQL Server gives sys 4.
                rows = objects.Select(o => NewRow(SysColumns, new object[] { o.Id, o.Name, (decimal)schemas.FindIndex(s => Same(s, o.Schema)), o.Type, o.Created, o.Created, 0m }));
            }
            else if (from != null)
            {
                var table = Table(from);
                columns = table.Columns;
                rows = table.Rows;
            }
            if (left != null)
                rows = rows.Where(r => Equal(left(r, null), right(r, null)));
            if (order != null)
                rows = descending ? rows.OrderByDescending(r => order(r, null), Order) : rows.OrderBy(r => order(r, null), Order);
            var list = rows.ToList();
            if (star)
            {
                names = columns;
                items = columns.Select(c => (Expr)((r, all) => r[c])).ToList();
            }
            var result = new Result { Columns = names, Command = 0xC1 };
            foreach (var row in grouped ? new List<Row> { list.FirstOrDefault() ?? None } : list)
                result.Rows.Add(items.Select(e => e(row, list)).ToArray());
            result.Count = result.Rows.Count;
            return result;
        };
    }

    Expr Expression()
    {
        var left = Term();
        while (Accept("+"))
        {
            Expr a = left, b = Term();
            left = (r, all) => Add(a(r, all), b(r, all));
        }
        return left;
    }

    Expr Term()
    {
        string t = Next();
        if (t == "(" && Is("SELECT"))
        {
            var query = Select();
            Expect(")");
            return (r, all) => query().Rows.FirstOrDefault()?[0];
        }
        if (t == "(")
        {
            pos--;
            return Parenthesized(Expression);
        }
        if (Same(t, "NULL"))
            return (r, all) => null;
        if (char.IsDigit(t[0]))
            return (r, all) => decimal.Parse(t, CultureInfo.InvariantCulture);
        if (t.EndsWith("'"))
            return (r, all) => t.Substring(t.IndexOf('\'') + 1, t.Length - t.IndexOf('\'') - 2).Replace("''", "'");
        if (Same(t, "@@SERVERNAME"))
            return (r, all) => Environment.MachineName;
        if (t[0] == '@')
            return (r, all) => parameters.TryGetValue(t, out var value) ? value : throw new Exception("Must declare the scalar variable \"" + t + "\".");
        pos--;
        string[] parts = Name();
        if (!Is("("))
            return (r, all) => r.TryGetValue(parts.Last(), out var value) ? value : throw new Exception("Invalid column name '" + parts.Last() + "'.");
        string function = parts.Length == 1 ? parts[0].ToUpperInvariant() : "";
        if (function == "CONVERT")
        {
            // CONVERT(datetime, text, 101): style 101, mm/dd/yyyy, is the invariant culture's order.
            Expect("(");
            // The target type and the style are read and ignored, and the text is always parsed in
            // invariant culture order. SQL Server honors the style given.
            Next();
            Expect(",");
            var value = Expression();
            Expect(",");
            Next();
            Expect(")");
            return (r, all) => value(r, all) == null ? null : DateTime.Parse(Text(value(r, all)), CultureInfo.InvariantCulture);
        }
        var args = Parenthesized(() => Is(")") ? new List<Expr>() : List());
        switch (function)
        {
            case "MAX":
                aggregate = true;
                return (r, all) => all.Select(row => args[0](row, all)).Where(v => v != null).OrderByDescending(v => v, Order).FirstOrDefault();
            case "GETDATE":
                return (r, all) => DateTime.Now;
            case "SUSER_NAME":
                return (r, all) => user;
            case "DB_NAME":
                return (r, all) => name;
            case "OBJECT_ID":
                // Only the first argument is used. A second, object-type argument is ignored here,
                // while SQL Server filters by it.
                return (r, all) => args[0](r, all) is string text ? Find(text.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray())?.Id : null;
            case "OBJECT_DEFINITION":
                return (r, all) => objects.Find(o => Equal(o.Id, args[0](r, all)))?.Definition;
            case "SCHEMA_NAME":
                return (r, all) => args[0](r, all) == null ? null : schemas[Convert.ToInt32(args[0](r, all))];
        }
        // A user-defined function call ignores its arguments and evaluates only the expression
        // after RETURN. SQL Server binds the arguments to the function's parameters.
        return (r, all) => Call(parts);
    }

    // A scalar function of this database, whose body is RETURN (SELECT ...).
    object Call(string[] parts)
    {
        var function = Find(parts);
        if (function?.Type != "FN")
            throw new Exception("Cannot find the user-defined function \"" + string.Join(".", parts) + "\".");
        var saved = (tokens, pos);
        try
        {
            tokens = Tokenize(function.Definition);
            pos = tokens.FindIndex(t => Same(t, "RETURN")) + 1;
            return Expression()(None, null);
        }
        finally
        {
            (tokens, pos) = saved;
        }
    }

    T Parenthesized<T>(Func<T> inner)
    {
        Expect("(");
        T value = inner();
        Expect(")");
        return value;
    }

    List<Expr> List()
    {
        var list = new List<Expr> { Expression() };
        while (Accept(","))
            list.Add(Expression());
        return list;
    }

    string Kind()
    {
        string word = Next();
        int at = Array.FindIndex(Kinds, k => Same(k, word));
        return at >= 0 && at % 2 == 0 ? Kinds[at + 1] : throw Syntax();
    }

    // A name of one or more parts, such as [dbo].[Proc].
    string[] Name()
    {
        var parts = new List<string> { Unquote(Next()) };
        while (Accept("."))
            parts.Add(Unquote(Next()));
        return parts.ToArray();
    }

    Obj Find(string[] parts) => objects.Find(o => Same(o.Name, parts.Last()) && Same(o.Schema, parts.Length > 1 ? parts[parts.Length - 2] : "dbo"));

    Obj Table(string[] parts)
    {
        var table = Find(parts);
        return table?.Type == "U" ? table : throw new Exception("Invalid object name '" + string.Join(".", parts) + "'.");
    }

    static Row NewRow(List<string> columns = null, object[] values = null)
    {
        var row = new Row(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < values?.Length; i++)
            row[columns[i]] = values[i];
        return row;
    }

    static object Add(object a, object b) => a == null || b == null ? null : a is decimal x && b is decimal y ? x + y : Text(a) + Text(b);

    static bool Equal(object a, object b) => a != null && b != null && Compare(a, b) == 0;

    static int Compare(object a, object b)
    {
        if (a == null || b == null)
            return (a == null ? 0 : 1) - (b == null ? 0 : 1);
        return a.GetType() == b.GetType() && !(a is string) ? ((IComparable)a).CompareTo(b) : string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
    }

    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static string Unquote(string t) => t.StartsWith("[") ? t.Substring(1, t.Length - 2) : t;

    string Next() => pos < tokens.Count ? tokens[pos++] : throw Syntax();

    bool Is(string word) => pos < tokens.Count && Same(tokens[pos], word);

    bool Accept(string word) => Is(word) && ++pos > 0;

    void Expect(string word)
    {
        if (!Accept(word))
            throw Syntax();
    }

    Exception Syntax() => new Exception("Incorrect syntax near '" + (pos < tokens.Count ? tokens[pos] : "the end") + "'.");
}
