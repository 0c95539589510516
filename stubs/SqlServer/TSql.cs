// Stand-in for SQL Server used by the tests and the example; not a real server.
// TSql.cs: a small T-SQL interpreter. Batches are split into statements; control flow, variables, procedures and
// DDL are handled here; each SELECT/INSERT/UPDATE/DELETE is rewritten into SQLite SQL and run on one shared database.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

enum K { Word, Quoted, Var, Str, Num, Op }

sealed record Tok(K Kind, string Text)
{
    public bool Is(string kw) => Kind == K.Word && Text.Equals(kw, StringComparison.OrdinalIgnoreCase);
    public bool IsName => Kind is K.Word or K.Quoted;
    public bool Op(string s) => Kind == K.Op && Text == s;
    public override string ToString() => Kind switch { K.Str => $"'{Text}'", K.Quoted => $"[{Text}]", _ => Text };
}

abstract record Stmt;
sealed record Block(List<Stmt> Body) : Stmt;
sealed record IfStmt(List<Tok> Cond, Stmt Then, Stmt Else) : Stmt;
sealed record Simple(List<Tok> T) : Stmt;

sealed record Col(string Name, SqlType Type, bool Identity = false);
sealed class ResultSet { public List<Col> Cols = new(); public List<object[]> Rows = new(); }
sealed class Var { public SqlType Type; public object Value; }
sealed class Outcome { public List<object> Events = new(); public int Status; public Dictionary<string, Var> Outputs = new(StringComparer.OrdinalIgnoreCase); }
sealed class Session { static int next; public int Id = Interlocked.Increment(ref next); public int TranCount; public string Savepoint; public bool NoCount; }
sealed record Param(string Name, SqlType Type, List<Tok> Default, bool Output);
sealed record Routine(string Name, List<Param> Params, List<Stmt> Body, List<Tok> Select);

sealed class Ctx
{
    public Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Subst = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, object> Binds = new();
    public Session S; public Outcome O;
}

sealed class ReturnSignal(int status) : Exception { public int Status = status; }

sealed partial class Engine
{
    /// <summary>
    /// All sessions share this one in-memory SQLite connection, so uncommitted changes of one
    /// session are visible to every other session at once, whereas SQL Server under its default
    /// READ COMMITTED level hides them from other connections.
    /// </summary>
    readonly SqliteConnection db;
    readonly Dictionary<string, List<Col>> objects = new(StringComparer.OrdinalIgnoreCase); // tables, views, functions
    readonly Dictionary<string, Routine> procs = new(StringComparer.OrdinalIgnoreCase), funcs = new(StringComparer.OrdinalIgnoreCase);
    Session txOwner;
    DateTime deadline = DateTime.MaxValue;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static readonly bool Trace = Environment.GetEnvironmentVariable("STANDIN_TRACE") == "1";

    public Engine()
    {
        db = new SqliteConnection("Data Source=:memory:");
        db.Open();
        RegisterFunctions();
        // SQL Server stops a recursive CTE after 100 levels; SQLite would loop for ever and hold every client up,
        // so a request is stopped after 10 s.
        SQLitePCL.raw.sqlite3_progress_handler(db.Handle, 100000, _ => DateTime.UtcNow > deadline ? 1 : 0, null);
    }

    // ================= entry points =================
    public void RunBatch(string sql, Session s, Outcome o, Dictionary<string, Var> vars = null)
    {
        deadline = DateTime.UtcNow.AddSeconds(10);
        var c = new Ctx { S = s, O = o };
        if (vars != null) c.Vars = vars;
        var toks = Lex(sql);
        if (toks.Count > 1 && toks[0].Is("create") && IsRoutineKw(toks[1])) { CreateRoutine(toks); return; }
        try { foreach (var st in Parse(toks)) Exec(st, c); }
        catch (ReturnSignal) { }
    }

    public Outcome RunRpc(string proc, List<RpcParam> ps, Session s, Outcome o)
    {
        proc = StripName(proc);
        deadline = DateTime.UtcNow.AddSeconds(10);
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var vars = DeclareFromString(ps.Count > 1 ? (string)ps[1].Value : "");
            foreach (var p in ps.Skip(2))
                if (vars.TryGetValue(p.Name, out var v)) v.Value = SqlType.ToDb(p.Value, v.Type);
            RunBatch((string)ps[0].Value ?? "", s, o, vars);
            foreach (var p in ps.Skip(2).Where(p => p.Output)) o.Outputs[p.Name] = vars[p.Name];
            return o;
        }
        var args = ps.Select(p => (p.Name, new Var { Type = p.Type, Value = SqlType.ToDb(p.Value, p.Type) }, p.Output)).ToList();
        o.Status = CallProc(proc, args, new Ctx { S = s, O = o });
        foreach (var (n, v, output) in args.Where(a => a.Output)) o.Outputs[n] = v;
        return o;
    }

    public void ResetSession(Session s) => s.NoCount = false;
    public void EndSession(Session s) { if (s.TranCount > 0) Rollback(s); }

    // ================= transactions =================
    public void Begin(Session s)
    {
        if (s.TranCount++ > 0) return;
        // Only one real transaction exists. The first session to begin owns it, and a later
        // session's BEGIN becomes a savepoint inside it. That session's COMMIT only releases the
        // savepoint, so its rows last only if the owner commits; in SQL Server each connection has
        // a transaction of its own.
        if (txOwner == null) { Raw("BEGIN"); txOwner = s; s.Savepoint = null; }
        else { s.Savepoint = "sp" + s.Id; Raw("SAVEPOINT " + s.Savepoint); }
    }
    public void Commit(Session s)
    {
        if (s.TranCount == 0) throw new SqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
        if (--s.TranCount > 0) return;
        End(s, s.Savepoint == null ? "COMMIT" : "RELEASE " + s.Savepoint);
    }
    public void Rollback(Session s)
    {
        if (s.TranCount == 0) throw new SqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
        s.TranCount = 0;
        End(s, s.Savepoint == null ? "ROLLBACK" : $"ROLLBACK TO {s.Savepoint}; RELEASE {s.Savepoint}");
    }
    void End(Session s, string sql)
    {
        // A failing COMMIT or ROLLBACK statement is ignored here and the session is still treated
        // as ended, whereas SQL Server reports such a failure to the client.
        try { Raw(sql); } catch (SqliteException) { }
        if (txOwner == s) txOwner = null;
    }
    void Raw(string sql) { using var cmd = db.CreateCommand(); cmd.CommandText = sql; cmd.ExecuteNonQuery(); }

    public SqlError MapError(Exception e)
    {
        if (e is not SqliteException se) return new SqlError(e.Message);
        var m = se.Message; var msg = (m.StartsWith("SQLite Error") ? m[(m.IndexOf(": ") + 2)..] : m).Trim('.', '\'', ' ');
        if (msg.StartsWith("no such table: ")) return new SqlError($"Invalid object name '{msg[15..].Replace("main.", "")}'.", 208);
        if (msg.StartsWith("no such column: ")) return new SqlError($"Invalid column name '{msg[16..].Split('.').Last()}'.", 207);
        if (msg.StartsWith("UNIQUE constraint failed")) return new SqlError($"Violation of PRIMARY KEY or UNIQUE constraint. Cannot insert duplicate key ({msg[25..].Trim()}).", 2627, 14);
        if (msg.StartsWith("NOT NULL constraint failed: ")) { var p = msg[28..].Split('.'); return new SqlError($"Cannot insert the value NULL into column '{p.Last()}', table '{p[0]}'; column does not allow nulls. INSERT fails.", 515); }
        if (msg.Contains("values were supplied") || msg.Contains(" values for ")) return new SqlError("Column name or number of supplied values does not match table definition.", 213);
        if (msg.StartsWith("no such function: ")) return new SqlError($"'{msg[18..]}' is not a recognized built-in function name.", 195, 15);
        if (msg == "interrupted") return new SqlError("The statement was stopped after 10 s (the stand-in's limit; is a recursive CTE endless?).", 530);
        if (msg.Contains("syntax error")) return new SqlError($"Incorrect syntax ({msg}).", 102, 15);
        // A SQLite error not matched above keeps SQLite's own wording, so clients may see messages
        // SQL Server does not send.
        return new SqlError(msg);
    }

    // ================= lexer and statement parser =================
    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        for (int i = 0; i < s.Length;)
        {
            char ch = s[i];
            if (char.IsWhiteSpace(ch)) { i++; continue; }
            if (ch == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (ch == '/' && i + 1 < s.Length && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '*') { depth++; i += 2; }
                    else if (s[i] == '*' && i + 1 < s.Length && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (depth > 0 && i < s.Length);
                continue;
            }
            int st = i;
            if ((ch == 'N' || ch == 'n') && i + 1 < s.Length && s[i + 1] == '\'') { i++; ch = '\''; st = i; }
            if (ch == '\'')
            {
                var sb = new StringBuilder(); i++;
                while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append("''"); i += 2; continue; } break; } sb.Append(s[i++]); }
                i++; r.Add(new Tok(K.Str, sb.ToString())); continue;
            }
            if (ch == '[' || ch == '"')
            {
                char end = ch == '[' ? ']' : '"'; int e = s.IndexOf(end, i + 1);
                r.Add(new Tok(K.Quoted, s[(i + 1)..e])); i = e + 1; continue;
            }
            if (char.IsDigit(ch) || (ch == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                if (ch == '0' && i + 1 < s.Length && (s[i + 1] == 'x' || s[i + 1] == 'X')) i += 2;
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.' || (i > st + 1 && char.IsAsciiHexDigit(s[i]) && s[st + 1] is 'x' or 'X'))) i++;
                r.Add(new Tok(K.Num, s[st..i])); continue;
            }
            if (char.IsLetter(ch) || ch == '_' || ch == '@' || ch == '#')
            {
                i++;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++;
                r.Add(new Tok(ch == '@' ? K.Var : K.Word, s[st..i])); continue;
            }
            var two = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=" or "+=" or "-=") { r.Add(new Tok(K.Op, two)); i += 2; continue; }
            r.Add(new Tok(K.Op, ch.ToString())); i++;
        }
        return r;
    }

    static readonly HashSet<string> StmtKw = new(StringComparer.OrdinalIgnoreCase)
    { "select", "insert", "update", "delete", "declare", "set", "if", "else", "begin", "end", "exec", "execute", "return", "with", "create" };

    static bool IsRoutineKw(Tok t) => t.Is("proc") || t.Is("procedure") || t.Is("function") || t.Is("view");

    static int Close(List<Tok> t, int open)
    {
        for (int d = 0, i = open; i < t.Count; i++)
        {
            if (t[i].Op("(")) d++;
            else if (t[i].Op(")") && --d == 0) return i;
        }
        throw new SqlError("Incorrect syntax: missing ')'.", 102, 15);
    }

    List<Stmt> Parse(List<Tok> t)
    {
        var list = new List<Stmt>(); int i = 0;
        while (true)
        {
            while (i < t.Count && t[i].Op(";")) i++;
            if (i >= t.Count) return list;
            list.Add(ParseStmt(t, ref i));
        }
    }

    Stmt ParseStmt(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].Op(";")) i++;
        if (i >= t.Count) throw new SqlError("Incorrect syntax near the end of the batch.", 102, 15);
        var h = t[i];
        if (h.Is("begin"))
        {
            i++; var body = new List<Stmt>();
            while (true)
            {
                while (i < t.Count && t[i].Op(";")) i++;
                if (i >= t.Count) throw new SqlError("Incorrect syntax: BEGIN without END.", 102, 15);
                if (t[i].Is("end")) { i++; return new Block(body); }
                body.Add(ParseStmt(t, ref i));
            }
        }
        if (h.Is("if"))
        {
            i++; var cond = Collect(t, ref i, true);
            var then = ParseStmt(t, ref i);
            int j = i; while (j < t.Count && t[j].Op(";")) j++;
            if (j < t.Count && t[j].Is("else")) { i = j + 1; return new IfStmt(cond, then, ParseStmt(t, ref i)); }
            return new IfStmt(cond, then, null);
        }
        return new Simple(Collect(t, ref i, false));
    }

    /// <summary>Collects one statement's tokens: up to ';' or the keyword that starts the next statement.</summary>
    static List<Tok> Collect(List<Tok> t, ref int i, bool cond)
    {
        int start = i, depth = 0, cases = 0; bool sawSelect = false, sawSet = false, sawValues = false;
        var head = cond ? null : t[i];
        for (; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Op("(")) depth++;
            else if (k.Op(")")) depth--;
            if (depth > 0 || k.Kind != K.Word) { if (depth == 0 && k.Op(";")) break; continue; }
            if (k.Is("case")) { cases++; continue; }
            if (k.Is("values")) sawValues = true;
            if (k.Is("end") && cases > 0) { cases--; continue; }
            if (i == start && !cond) { if (k.Is("select")) sawSelect = true; if (k.Is("set")) sawSet = true; continue; }
            if (!StmtKw.Contains(k.Text) || cases > 0) continue;
            var prev = i > 0 ? t[i - 1] : null;
            if (cond) break;
            if (k.Is("select"))
            {
                if (prev != null && (prev.Is("union") || prev.Is("all"))) continue;
                if (!sawSelect && !sawValues && (head.Is("insert") || head.Is("with"))) { sawSelect = true; continue; }
            }
            if (k.Is("set") && head.Is("update") && !sawSet) { sawSet = true; continue; }
            if ((k.Is("insert") || k.Is("update") || k.Is("delete")) && head.Is("with") && !sawSelect) { sawSelect = true; continue; }
            break;
        }
        return t.GetRange(start, i - start);
    }

    // ================= execution =================
    void Exec(Stmt st, Ctx c)
    {
        switch (st)
        {
            case Block b: foreach (var s in b.Body) Exec(s, c); break;
            case IfStmt f:
                if (Cond(c, f.Cond)) Exec(f.Then, c); else if (f.Else != null) Exec(f.Else, c);
                break;
            case Simple s: ExecSimple(s.T, c); break;
        }
    }

    bool Cond(Ctx c, List<Tok> t) => Convert.ToInt64(Eval(c, t, 0, t.Count, true) ?? 0L) != 0;

    object Eval(Ctx c, List<Tok> t, int a, int b, bool cond = false)
    {
        var sb = new StringBuilder(cond ? "SELECT CASE WHEN (" : "SELECT (");
        c.Binds.Clear(); X(c, t, a, b, sb); sb.Append(cond ? ") THEN 1 ELSE 0 END" : ")");
        using var cmd = Cmd(c, sb.ToString());
        var v = cmd.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    SqliteCommand Cmd(Ctx c, string sql)
    {
        var cmd = db.CreateCommand(); cmd.CommandText = sql;
        if (Trace) Console.Error.WriteLine("sqlite> " + sql);
        foreach (var (n, v) in c.Binds) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        return cmd;
    }

    static string Lower(Tok t) => t.Text.ToLowerInvariant();

    void ExecSimple(List<Tok> t, Ctx c)
    {
        var h = t[0];
        switch (Lower(h))
        {
            case "declare":
                foreach (var (a, b) in Split(t, 1, t.Count))
                {
                    if (t[a].Kind != K.Var) throw new SqlError("Incorrect syntax near DECLARE.", 102, 15);
                    int i = a + 1; if (t[i].Is("as")) i++;
                    var type = ParseType(t, ref i);
                    var v = c.Vars[t[a].Text] = new Var { Type = type };
                    if (i < b && t[i].Op("=")) Assign(v, Eval(c, t, i + 1, b));
                }
                return;
            case "set":
                if (t.Count > 1 && t[1].Kind == K.Var)
                {
                    Assign(GetVar(c, t[1].Text), Eval(c, t, 3, t.Count));
                    return;
                }
                if (t.Count > 2 && t[1].Is("nocount")) c.S.NoCount = t[2].Is("on");
                return; // other SET options are ignored
            case "select": if (AssignSelect(t, c)) return; break;
            case "exec": case "execute": ExecProc(t, c); return;
            case "return":
                throw new ReturnSignal(t.Count > 1 ? Convert.ToInt32(Eval(c, t, 1, t.Count) ?? 0L) : 0);
            case "create":
                if (t[1].Is("table")) { CreateTable(t, c); return; }
                break;
        }
        RunSql(c, t);
    }

    static void Assign(Var v, object value) => v.Value = value == null ? null : SqlType.ToDb(v.Type.ToClr(value), v.Type);

    static Var GetVar(Ctx c, string name) =>
        c.Vars.TryGetValue(name, out var v) ? v : throw new SqlError($"Must declare the scalar variable \"{name}\".", 137, 15);

    static SqlType ParseType(List<Tok> t, ref int i)
    {
        var name = t[i++].Text; if (name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[i].Op(".")) name = t[(i += 2) - 1].Text;
        int a = 0, b = 0; bool args = false;
        if (i < t.Count && t[i].Op("("))
        {
            args = true; a = t[i + 1].Is("max") ? -1 : int.Parse(t[i + 1].Text);
            if (t[i + 2].Op(",")) { b = int.Parse(t[i + 3].Text); i += 2; }
            i += 3;
        }
        return SqlType.Of(name, a, b, args) ?? throw new SqlError($"Column, parameter, or variable: Cannot find data type {name}.", 2715);
    }

    static SqlType ParseType(string s) { var t = Lex(s); int i = 0; return ParseType(t, ref i); }

    Dictionary<string, Var> DeclareFromString(string decl)
    {
        var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        var t = Lex(decl ?? "");
        foreach (var (a, _) in Split(t, 0, t.Count)) { int i = a + 1; if (t[i].Is("as")) i++; vars[t[a].Text] = new Var { Type = ParseType(t, ref i) }; }
        return vars;
    }

    /// <summary>Splits [a,b) at commas outside parentheses.</summary>
    static List<(int, int)> Split(List<Tok> t, int a, int b)
    {
        var r = new List<(int, int)>(); int s = a, d = 0;
        for (int i = a; i < b; i++)
        {
            if (t[i].Op("(")) d++; else if (t[i].Op(")")) d--;
            else if (d == 0 && t[i].Op(",")) { r.Add((s, i)); s = i + 1; }
        }
        if (b > s) r.Add((s, b));
        return r;
    }

    /// <summary>The select list of the SELECT at s: (first item token, end of list).</summary>
    static (int, int) SelectList(List<Tok> t, int s, int b)
    {
        int i = s + 1;
        if (i < b && (t[i].Is("distinct") || t[i].Is("all"))) i++;
        if (i < b && t[i].Is("top")) { i++; i = t[i].Op("(") ? Close(t, i) + 1 : i + 1; }
        int e = i;
        for (; e < b; e++)
        {
            if (t[e].Op("(")) { e = Close(t, e); continue; }
            if (t[e].Op(")") || t[e].Op(";") || (t[e].Kind == K.Word && t[e].Text.ToLowerInvariant() is "from" or "into" or "where" or "group" or "order" or "having" or "union" or "except" or "intersect")) break;
        }
        return (i, e);
    }

    bool AssignSelect(List<Tok> t, Ctx c)
    {
        var (a, e) = SelectList(t, 0, t.Count);
        var items = Split(t, a, e);
        if (items.Count == 0 || items[0].Item2 - items[0].Item1 < 3 || !(t[items[0].Item1].Kind == K.Var && t[items[0].Item1 + 1].Op("="))) return false;
        var targets = items.Select(x => GetVar(c, t[x.Item1].Text)).ToList();
        var nt = t.Take(a).ToList();
        foreach (var (x, y) in items) { if (nt.Count > a) nt.Add(new Tok(K.Op, ",")); nt.AddRange(t.Skip(x + 2).Take(y - x - 2)); }
        nt.AddRange(t.Skip(e));
        c.Binds.Clear(); var sb = new StringBuilder(); X(c, nt, 0, nt.Count, sb);
        using var cmd = Cmd(c, sb.ToString());
        using var r = cmd.ExecuteReader();
        while (r.Read()) for (int i = 0; i < targets.Count; i++) Assign(targets[i], r.IsDBNull(i) ? null : r.GetValue(i));
        return true;
    }

    void RunSql(Ctx c, List<Tok> t)
    {
        t = FixInsert(t);
        var targets = t[0].Is("update") ? UpdateVars(ref t, c) : null;
        c.Binds.Clear(); var sb = new StringBuilder(); X(c, t, 0, t.Count, sb);
        using var cmd = Cmd(c, sb.ToString());
        using var r = cmd.ExecuteReader();
        if (r.FieldCount == 0 || targets != null)
        {
            long n = 0;
            while (targets != null && r.Read()) { n++; for (int i = 0; i < targets.Count; i++) Assign(targets[i], r.IsDBNull(i) ? null : r.GetValue(i)); }
            if (!c.S.NoCount) c.O.Events.Add(targets != null ? n : (long)r.RecordsAffected);
            return;
        }
        c.O.Events.Add(ReadResult(r, c, t));
    }

    /// <summary>UPDATE ... SET @v = col = expr: the variables are set from a RETURNING clause.</summary>
    static List<Var> UpdateVars(ref List<Tok> tr, Ctx c)
    {
        var t = tr;
        int set = t.FindIndex(x => x.Is("set")), end = set + 1;
        for (; end < t.Count; end++)
        {
            if (t[end].Op("(")) { end = Close(t, end); continue; }
            if (t[end].Is("where") || t[end].Is("from")) break;
        }
        var items = Split(t, set + 1, end);
        if (!items.Any(x => t[x.Item1].Kind == K.Var)) return null;
        var vars = new List<Var>(); var ret = new List<Tok> { new(K.Word, "RETURNING") }; var nt = t.Take(set + 1).ToList();
        foreach (var (a, b) in items)
        {
            int s = a;
            if (t[a].Kind == K.Var && t[a + 1].Op("="))
            {
                vars.Add(GetVar(c, t[a].Text)); if (ret.Count > 1) ret.Add(new(K.Op, ","));
                s = a + 2;
                if (!(t[s].IsName && t[s + 1].Op("="))) throw new SqlError("The stand-in supports only SET @v = column = expression in an UPDATE.");
                ret.Add(t[s]);
            }
            if (nt.Count > set + 1) nt.Add(new(K.Op, ","));
            nt.AddRange(t.GetRange(s, b - s));
        }
        nt.AddRange(t.Skip(end)); nt.AddRange(ret);
        tr = nt;
        return vars;
    }

    /// <summary>A positional INSERT leaves out the identity column, as SQL Server does.</summary>
    List<Tok> FixInsert(List<Tok> t)
    {
        if (!t[0].Is("insert")) return t;
        int i = t[1].Is("into") ? 2 : 1, n = i;
        if (t[n].Is("dbo") || t[n].Quoted("dbo")) n += 2;
        if (n + 1 >= t.Count || !(t[n + 1].Is("values") || t[n + 1].Is("select")) || !objects.TryGetValue(t[n].Text, out var cols)) return t;
        var r = t.Take(n + 1).ToList();
        r.Add(new Tok(K.Op, "("));
        foreach (var col in cols.Where(x => !x.Identity)) { if (r.Count > n + 2) r.Add(new Tok(K.Op, ",")); r.Add(new Tok(K.Quoted, col.Name)); }
        r.Add(new Tok(K.Op, ")")); r.AddRange(t.Skip(n + 1));
        return r;
    }

    ResultSet ReadResult(SqliteDataReader r, Ctx c, List<Tok> t, bool guess = true)
    {
        var rs = new ResultSet();
        var schema = r.GetSchemaTable();
        var inferred = Infer(c, t, 0, t.Count);
        bool positional = inferred.Count == r.FieldCount && inferred.All(x => x.Name != null);
        for (int i = 0; i < r.FieldCount; i++)
        {
            var row = schema.Rows[i];
            string bt = row["BaseTableName"] as string, bc = row["BaseColumnName"] as string, name = r.GetName(i);
            SqlType type = null;
            if (!string.IsNullOrEmpty(bt) && objects.TryGetValue(bt, out var cols))
                type = cols.FirstOrDefault(x => x.Name.Equals(bc, StringComparison.OrdinalIgnoreCase))?.Type;
            if (positional) { type ??= inferred[i].Type; name = inferred[i].Name; }
            else type ??= inferred.FirstOrDefault(x => name.Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Type;
            rs.Cols.Add(new Col(name, type));
        }
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rs.Rows.Add(row);
        }
        for (int i = 0; i < rs.Cols.Count; i++)
            if (guess && rs.Cols[i].Type == null)
            {
                var vals = rs.Rows.Select(x => x[i]).Where(x => x != null).ToList();
                // A column whose type is found neither in a table definition nor in the query gets
                // a type guessed from the returned values. For example, longs outside the int
                // range give bigint, and a column with no rows or only nulls gives int, whereas
                // SQL Server reports the type the query defines.
                rs.Cols[i] = rs.Cols[i] with
                {
                    Type = vals.Count == 0 ? SqlType.Int : vals.All(x => x is long l && l is >= int.MinValue and <= int.MaxValue) ? SqlType.Int
                         : vals.All(x => x is long) ? SqlType.BigInt : vals.All(x => x is long or double) ? SqlType.Dec : SqlType.NVarChar
                };
            }
        return rs;
    }

    // ================= procedures =================
    void ExecProc(List<Tok> t, Ctx c)
    {
        int i = 1;
        var name = new StringBuilder();
        while (i < t.Count && (t[i].IsName || t[i].Op("."))) name.Append(t[i++].Text);
        var args = new List<(string, Var, bool)>(); var outs = new List<(int, Var)>();
        foreach (var (a, b) in Split(t, i, t.Count))
        {
            int s = a; string pname = null;
            if (t[a].Kind == K.Var && a + 1 < b && t[a + 1].Op("=")) { pname = t[a].Text; s = a + 2; }
            int e = b; bool output = t[b - 1].Is("output") || t[b - 1].Is("out");
            if (output) e--;
            var v = new Var { Type = SqlType.NVarChar };
            if (e - s == 1 && t[s].Kind == K.Var && !t[s].Text.StartsWith("@@")) { var src = GetVar(c, t[s].Text); v = new Var { Type = src.Type, Value = src.Value }; if (output) outs.Add((args.Count, src)); }
            else v.Value = Eval(c, t, s, e);
            args.Add((pname, v, output));
        }
        CallProc(StripName(name.ToString()), args, c);
        foreach (var (k, target) in outs) Assign(target, args[k].Item2.Value);
    }

    int CallProc(string name, List<(string Name, Var V, bool Output)> args, Ctx caller)
    {
        if (!procs.TryGetValue(name, out var p)) throw new SqlError($"Could not find stored procedure '{name}'.", 2812);
        var c = new Ctx { S = caller.S, O = caller.O };
        // Arguments that match no parameter by name or position are ignored here, whereas SQL
        // Server rejects a call with too many arguments or an unknown parameter name.
        for (int i = 0; i < p.Params.Count; i++)
        {
            var pp = p.Params[i];
            int k = args.FindIndex(a => a.Name != null && a.Name.Equals(pp.Name, StringComparison.OrdinalIgnoreCase));
            if (k < 0 && i < args.Count && args[i].Name == null) k = i;
            var v = new Var { Type = pp.Type };
            if (k >= 0) { Assign(v, args[k].V.Value); if (args[k].Output) args[k] = (args[k].Name, v, true); }
            else if (pp.Default != null) Assign(v, Eval(c, pp.Default, 0, pp.Default.Count));
            else throw new SqlError($"Procedure or function '{p.Name}' expects parameter '{pp.Name}', which was not supplied.", 201);
            c.Vars[pp.Name] = v;
        }
        bool nocount = c.S.NoCount;
        try { foreach (var st in p.Body) Exec(st, c); return 0; }
        catch (ReturnSignal r) { return r.Status; }
        finally { c.S.NoCount = nocount; }
    }

    static string StripName(string n)
    {
        var parts = n.Split('.').Select(x => x.Trim('[', ']', '"')).ToArray();
        return parts.Last();
    }
}

static class TokExt
{
    public static bool Quoted(this Tok t, string s) => t.Kind == K.Quoted && t.Text.Equals(s, StringComparison.OrdinalIgnoreCase);
}
