// Stand-in for SQL Server used by the tests and the example; not a real server.
// Translate.cs: rewrites T-SQL expressions and queries into SQLite SQL, works out the SQL Server type of result
// columns, handles the DDL (tables, views, procedures, inline functions) and registers the T-SQL functions SQLite lacks.
using System.Globalization;
using System.Text;
using Scope = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, SqlType>>;

sealed partial class Engine
{
    // ================= T-SQL -> SQLite =================
    void X(Ctx c, List<Tok> t, int a, int b, StringBuilder o)
    {
        string limit = null;
        for (int i = a; i < b; i++)
        {
            var k = t[i];
            if ((k.Is("dbo") || k.Quoted("dbo")) && i + 1 < b && t[i + 1].Op(".")) { i++; continue; }
            switch (k.Kind)
            {
                case K.Str: o.Append('\'').Append(k.Text).Append("' "); continue;
                case K.Num: o.Append(k.Text).Append(' '); continue;
                case K.Quoted: o.Append('"').Append(k.Text).Append("\" "); continue;
                case K.Var: o.Append(VarRef(c, k.Text)).Append(' '); continue;
                case K.Op:
                    if (k.Op("(")) { int e = Close(t, i); o.Append("( "); X(c, t, i + 1, e, o); o.Append(") "); i = e; }
                    else o.Append(k.Op("+") && IsConcat(c, t, i, a, b) ? "||" : k.Text).Append(' ');
                    continue;
            }
            switch (Lower(k))
            {
                case "select":
                    o.Append("SELECT ");
                    if (i + 1 < b && (t[i + 1].Is("distinct") || t[i + 1].Is("all"))) o.Append(t[++i].Text).Append(' ');
                    if (i + 1 < b && t[i + 1].Is("top"))
                    {
                        i += 2; var sb = new StringBuilder();
                        if (t[i].Op("(")) { int e = Close(t, i); X(c, t, i + 1, e, sb); i = e; } else X(c, t, i, i + 1, sb);
                        limit = sb.ToString();
                    }
                    continue;
                case "with": if (i == a) { o.Append("WITH RECURSIVE "); continue; } break;
                case "insert": if (i + 1 < b && !t[i + 1].Is("into")) { o.Append("INSERT INTO "); continue; } break;
                case "delete": if (i + 1 < b && !t[i + 1].Is("from")) { o.Append("DELETE FROM "); continue; } break;
            }
            if (i + 1 < b && t[i + 1].Op("(")) { i = Func(c, t, i, o); continue; }
            o.Append(k.Text).Append(' ');
        }
        if (limit != null) o.Append("LIMIT ").Append(limit).Append(' ');
    }

    string XS(Ctx c, List<Tok> t, int a, int b) { var sb = new StringBuilder(); X(c, t, a, b, sb); return sb.ToString(); }

    int Func(Ctx c, List<Tok> t, int i, StringBuilder o)
    {
        var name = Lower(t[i]); int close = Close(t, i + 1);
        var args = Split(t, i + 2, close);
        string A(int n) => XS(c, t, args[n].Item1, args[n].Item2);
        string Rest(int from) => string.Join(", ", Enumerable.Range(from, args.Count - from).Select(A));
        switch (name)
        {
            case "isnull": o.Append($"ifnull({A(0)}, {A(1)}) "); break;
            case "dateadd": case "datediff":
                o.Append($"{name}('{Lower(t[args[0].Item1])}', {Rest(1)}) "); break;
            case "convert":
            {
                int j = args[0].Item1; var type = ParseType(t, ref j);
                o.Append($"tsql_cast({A(1)}, '{type}'{(args.Count > 2 ? ", " + A(2) : "")}) "); break;
            }
            case "cast":
            {
                int asAt = i + 2; for (int d = 0; asAt < close; asAt++) { if (t[asAt].Op("(")) d++; else if (t[asAt].Op(")")) d--; else if (d == 0 && t[asAt].Is("as")) break; }
                int j = asAt + 1; var type = ParseType(t, ref j);
                o.Append($"tsql_cast({XS(c, t, i + 2, asAt)}, '{type}') "); break;
            }
            case "left": case "right": o.Append($"tsql_{name}({Rest(0)}) "); break;
            case "substring": o.Append($"substr({Rest(0)}) "); break;
            case "scope_identity": o.Append("last_insert_rowid() "); break;
            default:
                if (funcs.TryGetValue(name, out var f) && f.Select != null)
                {
                    var fc = new Ctx { S = c.S, O = c.O, Binds = c.Binds };
                    for (int k = 0; k < f.Params.Count; k++)
                    {
                        fc.Subst[f.Params[k].Name] = k < args.Count ? $"({A(k)})" : "NULL";
                        fc.Vars[f.Params[k].Name] = new Var { Type = f.Params[k].Type };
                    }
                    o.Append("( "); X(fc, f.Select, 0, f.Select.Count, o); o.Append(") ");
                }
                else { o.Append(t[i].Kind == K.Quoted ? $"\"{t[i].Text}\"" : t[i].Text).Append("( "); X(c, t, i + 2, close, o); o.Append(") "); }
                break;
        }
        return close;
    }

    string VarRef(Ctx c, string n)
    {
        if (n.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) return "last_insert_rowid()";
        if (c.Subst.TryGetValue(n, out var s)) return s;
        var v = GetVar(c, n);
        var p = "@v_" + c.Binds.Count;
        c.Binds[p] = v.Value;
        return p;
    }

    /// <summary>'+' is string concatenation when either operand is a string.</summary>
    bool IsConcat(Ctx c, List<Tok> t, int i, int a, int b)
    {
        int ls = i - 1, rs = i + 1, re = i + 2;
        if (ls < a || rs >= b) return false;
        if (t[ls].Op(")"))
        {
            for (int d = 0; ls >= a; ls--) { if (t[ls].Op(")")) d++; else if (t[ls].Op("(") && --d == 0) break; }
            if (ls > a && t[ls - 1].Kind == K.Word) ls--;
        }
        else while (ls - 2 >= a && t[ls - 1].Op(".")) ls -= 2;
        if (t[rs].Op("(")) re = Close(t, rs) + 1;
        else if (t[rs].Kind == K.Word && rs + 1 < b && t[rs + 1].Op("(")) re = Close(t, rs + 1) + 1;
        else while (re + 1 < b && t[re].Op(".")) re += 2;
        return TypeOf(c, null, t, ls, i)?.IsString == true || TypeOf(c, null, t, rs, Math.Min(re, b))?.IsString == true;
    }

    // ================= result column types =================
    static readonly HashSet<string> ClauseKw = new(StringComparer.OrdinalIgnoreCase)
    { "where", "group", "order", "having", "union", "except", "intersect", "option", "inner", "left", "right", "full", "outer", "cross", "join", "on", "with", "for" };

    /// <summary>Name and type of each item of the first SELECT in [a,b) (name null for '*'), for columns whose origin SQLite
    /// cannot tell. CTEs defined in front of it are typed from their own select lists.</summary>
    List<(string Name, SqlType Type)> Infer(Ctx c, List<Tok> t, int a, int b, Scope ctes = null)
    {
        var r = new List<(string, SqlType)>();
        int s = a;
        if (a < b && t[a].Is("with"))
        {
            ctes = new Scope(ctes ?? new Scope(), StringComparer.OrdinalIgnoreCase);
            for (s = t[a + 1].Is("recursive") ? a + 2 : a + 1; s < b;)
            {
                var name = t[s++].Text; List<string> names = null;
                if (t[s].Op("(")) { int e = Close(t, s); names = Split(t, s + 1, e).Select(x => t[x.Item1].Text).ToList(); s = e + 1; }
                int close = Close(t, ++s); var cols = Infer(c, t, s + 1, close, ctes);
                var d = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
                for (int k = 0; k < cols.Count; k++) if (cols[k].Type != null) d[names != null && k < names.Count ? names[k] : cols[k].Name ?? ""] = cols[k].Type;
                ctes[name] = d; s = close + 1;
                if (s < b && t[s].Op(",")) s++; else break;
            }
        }
        for (; s < b && !t[s].Is("select"); s++) if (t[s].Op("(")) s = Close(t, s);
        if (s >= b) return r;
        var (ia, ie) = SelectList(t, s, b);
        var scope = FromScope(c, t, ie, b, ctes);
        foreach (var (x, y) in Split(t, ia, ie))
        {
            var (name, ea, eb) = Item(t, x, y);
            r.Add((name, name == null ? null : TypeOf(c, scope, t, ea, eb)));
        }
        return r;
    }

    static bool OperandEnd(Tok k) => k.IsName || k.Kind is K.Num or K.Str or K.Var || k.Op(")");

    static (string, int, int) Item(List<Tok> t, int x, int y)
    {
        if (t[y - 1].Op("*")) return (null, x, y);
        if (y - x >= 3 && (t[x].IsName || t[x].Kind == K.Str) && t[x + 1].Op("=")) return (t[x].Text, x + 2, y);
        if (y - x >= 3 && t[y - 2].Is("as")) return (t[y - 1].Text, x, y - 2);
        if (y - x >= 2 && (t[y - 1].IsName || t[y - 1].Kind == K.Str) && !t[y - 1].Is("end") && !t[y - 2].Op(".") && OperandEnd(t[y - 2]))
            return (t[y - 1].Text, x, y - 1);
        return (t[y - 1].IsName ? t[y - 1].Text : "", x, y);
    }

    Scope FromScope(Ctx c, List<Tok> t, int f, int b, Scope ctes = null)
    {
        var sc = new Scope(StringComparer.OrdinalIgnoreCase);
        if (f >= b || !t[f].Is("from")) return sc;
        for (int i = f + 1; i < b;)
        {
            var k = t[i];
            if (k.Op(")") || k.Op(";") || (k.Kind == K.Word && ClauseKw.Contains(k.Text) && !k.Is("on") && !k.Is("join") && !k.Is("inner") && !k.Is("left")
                && !k.Is("right") && !k.Is("outer") && !k.Is("cross") && !k.Is("full"))) break;
            if (k.Op(",") || (k.Kind == K.Word && ClauseKw.Contains(k.Text) && !k.Is("on"))) { i++; continue; }
            if (k.Is("on"))
            {
                for (i++; i < b; i++)
                {
                    if (t[i].Op("(")) { i = Close(t, i); continue; }
                    if (t[i].Op(",") || t[i].Op(")") || (t[i].Kind == K.Word && ClauseKw.Contains(t[i].Text) && !t[i].Is("on"))) break;
                }
                continue;
            }
            Dictionary<string, SqlType> cols; string tname = null;
            if (k.Op("(")) { int e = Close(t, i); cols = Infer(c, t, i + 1, e, ctes).Where(x => x.Name != null && x.Type != null).GroupBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First().Type, StringComparer.OrdinalIgnoreCase); i = e + 1; }
            else
            {
                if ((k.Is("dbo") || k.Quoted("dbo")) && i + 2 < b && t[i + 1].Op(".")) { i += 2; k = t[i]; }
                tname = k.Text; i++;
                if (i < b && t[i].Op("(")) i = Close(t, i) + 1;
                cols = new(StringComparer.OrdinalIgnoreCase);
                if (ctes != null && ctes.TryGetValue(tname, out var cte)) cols = cte;
                else if (objects.TryGetValue(tname, out var cl)) foreach (var col in cl) if (col.Type != null) cols.TryAdd(col.Name, col.Type);
            }
            if (i < b && t[i].Is("as")) i++;
            string alias = tname;
            if (i < b && t[i].IsName && !ClauseKw.Contains(t[i].Text)) alias = t[i++].Text;
            if (i + 1 < b && t[i].Is("with") && t[i + 1].Op("(")) i = Close(t, i + 1) + 1;
            if (alias != null) sc[alias] = cols;
            if (tname != null) sc.TryAdd(tname, cols);
        }
        return sc;
    }

    static int CaseEnd(List<Tok> t, int a)
    {
        for (int i = a, d = 0; i < t.Count; i++)
        {
            if (t[i].Op("(")) { i = Close(t, i); continue; }
            if (t[i].Is("case")) d++; else if (t[i].Is("end") && --d == 0) return i;
        }
        return -1;
    }

    SqlType TypeOf(Ctx c, Scope sc, List<Tok> t, int a, int b)
    {
        if (a >= b) return null;
        if (t[a].Op("(") && Close(t, a) == b - 1)
        {
            if (!t[a + 1].Is("select")) return TypeOf(c, sc, t, a + 1, b - 1);
            var (ia, ie) = SelectList(t, a + 1, b - 1); var items = Split(t, ia, ie);
            if (items.Count == 0) return null;
            var (_, x, y) = Item(t, items[0].Item1, items[0].Item2);
            return TypeOf(c, FromScope(c, t, ie, b - 1), t, x, y);
        }
        if (t[a].Is("case") && CaseEnd(t, a) == b - 1)
        {
            SqlType best = null;
            for (int i = a + 1, d = 0, st = -1; i < b; i++)
            {
                if (t[i].Op("(")) { i = Close(t, i); continue; }
                if (t[i].Is("case")) d++;
                bool endNested = t[i].Is("end") && d > 0; if (endNested) { d--; continue; }
                if (d > 0) continue;
                if (st >= 0 && (t[i].Is("when") || t[i].Is("else") || t[i].Is("end"))) { best ??= TypeOf(c, sc, t, st, i); st = -1; }
                if (t[i].Is("then") || t[i].Is("else")) st = i + 1;
            }
            return best;
        }
        int pos = -1, prec = 9;
        for (int i = a + 1; i < b; i++)
        {
            if (t[i].Op("(")) { i = Close(t, i); continue; }
            if (t[i].Is("case")) { i = CaseEnd(t, i); continue; }
            if (t[i].Kind != K.Op || !OperandEnd(t[i - 1])) continue;
            int p = t[i].Text is "+" or "-" ? 1 : t[i].Text is "*" or "/" or "%" ? 2 : 9;
            if (p <= prec && p < 9) { prec = p; pos = i; }
        }
        if (pos > 0) return Combine(TypeOf(c, sc, t, a, pos), TypeOf(c, sc, t, pos + 1, b), t[pos].Text);
        var k = t[a];
        if (k.Op("-") || k.Op("+")) return TypeOf(c, sc, t, a + 1, b);
        if (b - a == 1)
            switch (k.Kind)
            {
                case K.Num:
                    if (k.Text.Contains('.')) return new SqlType("decimal", 0, (byte)Math.Min(38, k.Text.Length - 1), (byte)(k.Text.Length - k.Text.IndexOf('.') - 1));
                    return long.TryParse(k.Text, out var n) ? (n is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt) : null;
                case K.Str: return new SqlType("nvarchar", Math.Max(1, k.Text.Length));
                case K.Var:
                    if (k.Text.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) return new SqlType("decimal", 0, 38, 0);
                    if (k.Text.StartsWith("@@")) return SqlType.Int;
                    return c.Vars.TryGetValue(k.Text, out var v) ? v.Type : null;
            }
        if (k.Is("null")) return null;
        if (k.Kind == K.Word && a + 1 < b && t[a + 1].Op("("))
        {
            int cl = Close(t, a + 1);
            if (cl == b - 1 || (cl + 2 < b && t[cl + 1].Is("over") && Close(t, cl + 2) == b - 1)) return FuncType(c, sc, t, a, cl);
        }
        if (!k.IsName) return null;
        var parts = new List<string>();
        for (int i = a; i < b; i += 2)
        {
            if (!t[i].IsName || (i + 1 < b && !t[i + 1].Op("."))) return null;
            parts.Add(t[i].Text);
        }
        string col = parts[^1], q = parts.Count > 1 ? parts[^2] : null;
        if (sc != null)
        {
            if (q != null && sc.TryGetValue(q, out var cols) && cols.TryGetValue(col, out var ty)) return ty;
            if (q == null) foreach (var cols2 in sc.Values) if (cols2.TryGetValue(col, out var ty2)) return ty2;
        }
        foreach (var o in objects.Values)
            if (o.FirstOrDefault(x => x.Type != null && x.Name.Equals(col, StringComparison.OrdinalIgnoreCase)) is { } hit) return hit.Type;
        return null;
    }

    SqlType FuncType(Ctx c, Scope sc, List<Tok> t, int a, int close)
    {
        var args = Split(t, a + 2, close);
        SqlType Arg(int n) => n < args.Count ? TypeOf(c, sc, t, args[n].Item1, args[n].Item2) : null;
        switch (Lower(t[a]))
        {
            case "count": case "datediff": case "len": case "charindex": return SqlType.Int;
            case "rank": case "row_number": return SqlType.BigInt;
            case "sum": case "avg":
            {
                var x = Arg(0);
                if (x == null) return null;
                if (x.Kind == "decimal") return new SqlType("decimal", 0, 38, Lower(t[a]) == "avg" ? Math.Max((byte)6, x.Scale) : x.Scale);
                return x.IsInteger && x.Kind != "bigint" || x.Kind == "bit" ? SqlType.Int : x;
            }
            case "min": case "max": case "abs": case "round": return Arg(0);
            case "ceiling": { var x = Arg(0); return x?.Kind == "decimal" ? new SqlType("decimal", 0, x.Prec, 0) : x; }
            case "isnull": case "coalesce": return Arg(0) ?? Arg(1);
            case "getdate": case "dateadd": return SqlType.DateTime;
            case "convert": { int j = a + 2; return ParseType(t, ref j); }
            case "cast":
            {
                int j = a + 2; for (int d = 0; j < close; j++) { if (t[j].Op("(")) d++; else if (t[j].Op(")")) d--; else if (d == 0 && t[j].Is("as")) break; }
                j++; return ParseType(t, ref j);
            }
            case "scope_identity": return new SqlType("decimal", 0, 38, 0);
            case "rand": return SqlType.Float;
            case "substring": case "left": case "right": case "replace": case "ltrim": case "rtrim": case "upper": case "lower": return SqlType.NVarChar;
            default: return null;
        }
    }

    static SqlType Combine(SqlType l, SqlType r, string op)
    {
        if (l == null || r == null) return l ?? r;
        if (op == "+" && (l.IsString || r.IsString)) return SqlType.NVarChar;
        if (l.IsString) return r; if (r.IsString) return l;
        if (l.Kind is "datetime" or "date") return l; if (r.Kind is "datetime" or "date") return r;
        if (l.Kind == "float" || r.Kind == "float") return SqlType.Float;
        if (l.Kind == "decimal" || r.Kind == "decimal")
        {
            byte s = Math.Max(l.Kind == "decimal" ? l.Scale : (byte)0, r.Kind == "decimal" ? r.Scale : (byte)0);
            return new SqlType("decimal", 0, 38, op == "/" ? Math.Max((byte)6, s) : s);
        }
        string[] rank = { "bit", "tinyint", "smallint", "int", "bigint" };
        var w = Array.IndexOf(rank, l.Kind) >= Array.IndexOf(rank, r.Kind) ? l : r;
        return w.Kind == "bit" ? SqlType.Int : w;
    }

    // ================= DDL =================
    static string NameAt(List<Tok> t, ref int i)
    {
        if ((t[i].Is("dbo") || t[i].Quoted("dbo")) && t[i + 1].Op(".")) i += 2;
        return t[i++].Text;
    }

    /// <summary>
    /// Decimal columns get REAL affinity here, so SQLite holds their values as 8-byte floating
    /// point numbers, whereas SQL Server stores decimal exactly; sums of values such as 0.1 can
    /// therefore differ in the last digits.
    /// </summary>
    static string Affinity(SqlType t) => t.IsInteger || t.Kind == "bit" ? "INT" : t.Kind is "decimal" or "float" ? "REAL" : "TEXT";

    void CreateTable(List<Tok> t, Ctx c)
    {
        int i = 2; var name = NameAt(t, ref i);
        if (!t[i].Op("(")) throw new SqlError("Incorrect syntax near CREATE TABLE.", 102, 15);
        int close = Close(t, i);
        var cols = new List<Col>(); var defs = new List<string>(); var extra = new List<string>();
        List<string> pk = null; string identity = null, colPk = null; long seed = 1;
        var dc = new Ctx { S = c.S, O = c.O };
        foreach (var (x, y) in Split(t, i + 1, close))
        {
            int j = x;
            if (t[j].Is("constraint")) j += 2;
            List<string> Names(int from) { int o = from; while (!t[o].Op("(")) o++; return Split(t, o + 1, Close(t, o)).Select(r => t[r.Item1].Text).ToList(); }
            if (t[j].Is("primary")) { pk = Names(j); continue; }
            if (t[j].Is("unique")) { extra.Add($"UNIQUE({string.Join(",", Names(j).Select(n => $"\"{n}\""))})"); continue; }
            // FOREIGN KEY and CHECK table constraints are dropped here, and a column's REFERENCES
            // clause just ends its parsing, so none of them is enforced, whereas SQL Server
            // rejects rows that break them.
            if (t[j].Is("foreign") || t[j].Is("check")) continue;
            var cname = t[j++].Text;
            // Computed columns raise an error in this stub, while SQL Server accepts a column
            // defined as an expression.
            if (t[j].Is("as")) throw new SqlError("The stand-in does not support computed columns.");
            var type = ParseType(t, ref j);
            bool ident = false, notNull = false, unique = false; string def = null;
            while (j < y)
            {
                if (t[j].Is("identity"))
                {
                    ident = true; j++;
                    // Only the seed of IDENTITY(seed, increment) is read, and SQLite's
                    // AUTOINCREMENT then steps by one, whereas SQL Server applies the given
                    // increment, so IDENTITY(1, 10) yields 1, 2, 3 here instead of 1, 11, 21.
                    if (j < y && t[j].Op("(")) { var sa = Split(t, j + 1, Close(t, j)); seed = Convert.ToInt64(Eval(dc, t, sa[0].Item1, sa[0].Item2)); j = Close(t, j) + 1; }
                }
                else if (t[j].Is("not") && t[j + 1].Is("null")) { notNull = true; j += 2; }
                else if (t[j].Is("constraint") || t[j].Is("collate")) j += 2;
                else if (t[j].Is("default"))
                {
                    int e = ++j;
                    if (t[e].Op("(")) e = Close(t, e) + 1;
                    else { if (t[e].Op("-")) e++; e++; if (e < y && t[e].Op("(")) e = Close(t, e) + 1; }
                    def = XS(dc, t, j, e); j = e;
                }
                else if (t[j].Is("primary")) { colPk = cname; j += 2; }
                else if (t[j].Is("unique")) { unique = true; j++; }
                else if (t[j].Is("references")) break;
                else if (t[j].Op("(")) j = Close(t, j) + 1;
                else j++;
            }
            if (ident) identity = cname;
            cols.Add(new Col(cname, type, ident));
            defs.Add($"\"{cname}\" " + (ident ? "INTEGER PRIMARY KEY AUTOINCREMENT" : Affinity(type) + (notNull ? " NOT NULL" : ""))
                + (def != null ? $" DEFAULT ({def})" : "") + (type.IsString ? " COLLATE NOCASE" : "") + (unique ? " UNIQUE" : ""));
        }
        pk ??= colPk != null ? new List<string> { colPk } : null;
        // The identity column already becomes SQLite's INTEGER PRIMARY KEY, so a declared primary
        // key on any other columns is kept only as a UNIQUE constraint. In SQL Server it stays the
        // primary key, and its columns reject NULL even when they are not declared NOT NULL.
        if (pk != null && !(pk.Count == 1 && pk[0].Equals(identity, StringComparison.OrdinalIgnoreCase)))
            extra.Add((identity != null ? "UNIQUE(" : "PRIMARY KEY(") + string.Join(",", pk.Select(n => $"\"{n}\"")) + ")");
        Raw($"CREATE TABLE \"{name}\" ({string.Join(", ", defs.Concat(extra))})");
        if (identity != null && seed != 1) Raw($"INSERT INTO sqlite_sequence(name, seq) VALUES ('{name}', {seed - 1})");
        // Dates are stored as text in one format, so that they compare correctly whatever form a literal had.
        foreach (var col in cols.Where(x => x.Type.Kind is "datetime" or "date"))
        {
            var f = col.Type.Kind == "date" ? "%Y-%m-%d" : "%Y-%m-%d %H:%M:%f";
            foreach (var ev in new[] { "INSERT", "UPDATE OF \"" + col.Name + "\"" })
                Raw($"CREATE TRIGGER \"{name}_{col.Name}_{ev[..6]}\" AFTER {ev} ON \"{name}\" WHEN strftime('{f}', NEW.\"{col.Name}\") <> NEW.\"{col.Name}\" "
                    + $"BEGIN UPDATE \"{name}\" SET \"{col.Name}\" = strftime('{f}', \"{col.Name}\") WHERE rowid = NEW.rowid; END");
        }
        objects[name] = cols;
    }

    void CreateRoutine(List<Tok> t)
    {
        int i = 1; var kind = Lower(t[i++]); if (kind == "proc") kind = "procedure";
        var name = NameAt(t, ref i);
        var ps = new List<Param>();
        int pe = i; bool paren = kind == "function" || t[i].Op("(");
        if (kind is "procedure" or "function")
        {
            if (paren) { pe = Close(t, i); i++; } else for (int d = 0; pe < t.Count && !(d == 0 && t[pe].Is("as")); pe++) { if (t[pe].Op("(")) d++; else if (t[pe].Op(")")) d--; }
            foreach (var (a, b) in Split(t, i, pe))
            {
                int j = a + 1; if (t[j].Is("as")) j++;
                var type = ParseType(t, ref j);
                List<Tok> def = null; int e = b;
                bool output = false;
                while (e - 1 > j && (t[e - 1].Is("output") || t[e - 1].Is("out"))) { output = true; e--; }
                if (j < e && t[j].Op("=")) def = t.GetRange(j + 1, e - j - 1);
                ps.Add(new Param(t[a].Text, type, def, output));
            }
            i = paren ? pe + 1 : pe;
        }
        else if (t[i].Op("(")) i = Close(t, i) + 1; // view column list
        if (kind == "function")
        {
            // Only inline table-valued functions are accepted. Scalar and multi-statement
            // functions, which SQL Server supports, raise an error here.
            if (!t[i].Is("returns") || !t[i + 1].Is("table")) throw new SqlError("The stand-in supports only inline table-valued functions (RETURNS TABLE).");
            i += 2;
        }
        while (!t[i].Is("as")) i++;
        i++;
        if (kind == "procedure") { procs[name] = new Routine(name, ps, Parse(t.GetRange(i, t.Count - i)), null); return; }
        if (kind == "function" && t[i].Is("return")) i++;
        int end = t.Count; while (end > i && t[end - 1].Op(";")) end--;
        if (t[i].Op("(") && Close(t, i) == end - 1) { i++; end--; }
        var body = t.GetRange(i, end - i);
        var c = new Ctx { S = new Session(), O = new Outcome() };
        foreach (var p in ps) c.Subst[p.Name] = "NULL";
        foreach (var p in ps) c.Vars[p.Name] = new Var { Type = p.Type };
        if (kind == "view") Raw($"CREATE VIEW \"{name}\" AS {XS(c, body, 0, body.Count)}");
        var probe = kind == "view" ? $"SELECT * FROM \"{name}\" WHERE 0" : $"SELECT * FROM ({XS(c, body, 0, body.Count)}) WHERE 0";
        using var cmd = db.CreateCommand(); cmd.CommandText = probe;
        using var r = cmd.ExecuteReader();
        objects[name] = ReadResult(r, c, body, false).Cols;
        if (kind == "function") funcs[name] = new Routine(name, ps, null, body);
    }

    // ================= T-SQL functions SQLite lacks =================
    static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    static DateTime Date(object v) => v is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v));
    static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    static bool Null(object[] a) => a.Any(x => x == null || x is DBNull);

    /// <summary>
    /// Only year, month, day, hour, minute and second and the listed abbreviations are recognised.
    /// SQL Server also accepts parts such as quarter, week, dayofyear and millisecond, which raise
    /// error 155 in this stub.
    /// </summary>
    static string Part(object p) => Convert.ToString(p).ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year", "month" or "mm" or "m" => "month", "day" or "dd" or "d" => "day",
        "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute", "second" or "ss" or "s" => "second",
        var x => throw new SqlError($"The stand-in does not support the datepart '{x}'.", 155, 15)
    };

    void RegisterFunctions()
    {
        void Fn(string n, Func<object[], object> f) => db.CreateFunction(n, (object[] a) => f(a), false);
        Fn("getdate", _ => Now());
        // The seed argument of RAND(seed) is ignored, so each call returns a new random value,
        // whereas SQL Server returns a repeatable value for a given seed.
        Fn("rand", _ => Random.Shared.NextDouble());
        Fn("dateadd", a =>
        {
            if (Null(a)) return null;
            var d = Date(a[2]); int n = Convert.ToInt32(a[1]);
            return Fmt(Part(a[0]) switch
            {
                "year" => d.AddYears(n), "month" => d.AddMonths(n), "day" => d.AddDays(n), "hour" => d.AddHours(n), "minute" => d.AddMinutes(n), _ => d.AddSeconds(n)
            });
        });
        Fn("datediff", a => // counts boundaries crossed, as SQL Server does
        {
            if (Null(a)) return null;
            DateTime x = Date(a[1]), y = Date(a[2]);
            long Units(DateTime d, long ticks) => d.Ticks / ticks;
            return Part(a[0]) switch
            {
                "year" => y.Year - x.Year, "month" => (y.Year * 12 + y.Month) - (x.Year * 12 + x.Month), "day" => Units(y, TimeSpan.TicksPerDay) - Units(x, TimeSpan.TicksPerDay),
                "hour" => Units(y, TimeSpan.TicksPerHour) - Units(x, TimeSpan.TicksPerHour), "minute" => Units(y, TimeSpan.TicksPerMinute) - Units(x, TimeSpan.TicksPerMinute),
                _ => Units(y, TimeSpan.TicksPerSecond) - Units(x, TimeSpan.TicksPerSecond)
            };
        });
        Fn("len", a => Null(a) ? null : Convert.ToString(a[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length);
        Fn("charindex", a =>
        {
            if (Null(a)) return null;
            string n = Convert.ToString(a[0], CultureInfo.InvariantCulture), h = Convert.ToString(a[1], CultureInfo.InvariantCulture);
            int start = a.Length > 2 ? Math.Max(0, Convert.ToInt32(a[2]) - 1) : 0;
            return n.Length == 0 || start > h.Length ? 0 : h.IndexOf(n, start, StringComparison.OrdinalIgnoreCase) + 1;
        });
        // A negative length gives an empty string here, where SQL Server's LEFT raises an invalid
        // length error; tsql_right on the next line does the same for RIGHT.
        Fn("tsql_left", a => Null(a) ? null : Convert.ToString(a[0], CultureInfo.InvariantCulture) is var s && Convert.ToInt32(a[1]) is var n && n < s.Length ? s[..Math.Max(0, n)] : s);
        Fn("tsql_right", a => Null(a) ? null : Convert.ToString(a[0], CultureInfo.InvariantCulture) is var s && Convert.ToInt32(a[1]) is var n && n < s.Length ? s[(s.Length - Math.Max(0, n))..] : s);
        Fn("ceiling", a => Null(a) ? null : a[0] is long l ? l : Math.Ceiling(Convert.ToDouble(a[0], CultureInfo.InvariantCulture)));
        Fn("tsql_cast", a =>
        {
            if (a[0] == null || a[0] is DBNull) return null;
            var type = ParseType((string)a[1]); var v = a[0]; int style = a.Length > 2 && a[2] is not DBNull ? Convert.ToInt32(a[2]) : -1;
            if (!type.IsString) return SqlType.ToDb(type.ToClr(v), type);
            string s;
            // Only styles 20 and 120 differ from the fallback in this stub. A date string
            // converted with any other style, such as 101, which SQL Server turns into mm/dd/yyyy,
            // comes out as yyyy-MM-dd HH:mm:ss.fff.
            if (style >= 0 && v is string vs && vs.Length >= 8 && !double.TryParse(vs, NumberStyles.Any, CultureInfo.InvariantCulture, out _)
                && DateTime.TryParse(vs, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                s = d.ToString(style is 20 or 120 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            else s = v is double dv ? dv.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
            return type.Len > 0 && s.Length > type.Len ? s[..type.Len] : s;
        });
    }
}
