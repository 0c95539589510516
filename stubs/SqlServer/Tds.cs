// Stand-in for SQL Server used by the tests and the example; not a real server.
// Tds.cs: the TDS 7.4 wire protocol as Mono's System.Data.SqlClient speaks it (no TLS, no MARS).
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

/// <summary>A SQL Server data type: Kind is one of int bigint smallint tinyint bit decimal float datetime date time
/// nvarchar; Len is the declared length (-1 = max).</summary>
sealed record SqlType(string Kind, int Len = 0, byte Prec = 0, byte Scale = 0)
{
    public static readonly SqlType Int = new("int"), BigInt = new("bigint"), Bit = new("bit"), DateTime = new("datetime"),
        NVarChar = new("nvarchar", -1), Float = new("float"), Dec = new("decimal", 0, 38, 4);
    public bool IsString => Kind == "nvarchar";
    public bool IsInteger => Kind is "int" or "bigint" or "smallint" or "tinyint";

    /// <summary>Maps a T-SQL type name (and its arguments) to the type the server reports.</summary>
    public static SqlType Of(string name, int a = 0, int b = 0, bool hasArgs = false)
    {
        switch (name.ToLowerInvariant())
        {
            case "int": case "integer": return Int;
            case "bigint": return BigInt;
            case "smallint": return new("smallint");
            case "tinyint": return new("tinyint");
            case "bit": return Bit;
            case "decimal": case "numeric": return new("decimal", 0, (byte)(hasArgs ? a : 18), (byte)(hasArgs ? b : 0));
            case "money": return new("decimal", 0, 19, 4);
            case "smallmoney": return new("decimal", 0, 10, 4);
            case "float": case "real": case "double": return Float;
            case "datetime": case "smalldatetime": return DateTime;
            case "date": return new("date");
            case "time": return new("time");
            case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname": case "xml":
                return new("nvarchar", hasArgs ? a : (name.EndsWith("text") || name == "xml" ? -1 : name == "sysname" ? 128 : 1));
            default: return null;
        }
    }

    public override string ToString() => Kind == "decimal" ? $"decimal({Prec},{Scale})" : Len != 0 ? $"{Kind}({(Len < 0 ? "max" : Len)})" : Kind;

    static readonly DateTime D1900 = new(1900, 1, 1);

    /// <summary>SQLite value (long, double, string, byte[] or null) to the CLR value SQL Server would give for this type.</summary>
    public object ToClr(object v)
    {
        if (v == null || v is DBNull) return null;
        var inv = CultureInfo.InvariantCulture;
        switch (Kind)
        {
            case "int": case "bigint": case "smallint": case "tinyint":
                long l = v is long x ? x : v is double d ? (long)d : v is string s0 && s0.Trim() is var t0 && t0.Length > 0 && !t0.Contains('.')
                    ? long.Parse(t0, inv) : (long)Convert.ToDecimal(v, inv);
                return Kind switch { "int" => checked((int)l), "smallint" => checked((short)l), "tinyint" => checked((byte)l), _ => (object)l };
            case "bit":
                return v is string s1 ? (s1.Trim() == "1" || s1.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToDouble(v, inv) != 0;
            case "decimal":
                var m = v is double dd ? (decimal)dd : Convert.ToDecimal(v, inv);
                return Math.Round(m, Scale, MidpointRounding.AwayFromZero);
            case "float": return Convert.ToDouble(v, inv);
            case "datetime": case "date":
                var dt = v is string s2 ? System.DateTime.Parse(s2, inv) : v is double d2 ? D1900.AddDays(d2) : D1900.AddDays(Convert.ToInt64(v));
                return Kind == "date" ? dt.Date : dt;
            case "time":
                var s3 = Convert.ToString(v, inv);
                return s3.Contains('-') ? System.DateTime.Parse(s3, inv).TimeOfDay : TimeSpan.Parse(s3, inv);
            default: return v is double d3 ? d3.ToString("R", inv) : Convert.ToString(v, inv);
        }
    }

    /// <summary>CLR value (from a parameter) to what is stored in / bound to SQLite.</summary>
    public static object ToDb(object v, SqlType t = null) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        byte or short or int or long => Convert.ToInt64(v),
        decimal m => (double)m,
        float or double => Convert.ToDouble(v),
        DateTime dt => t?.Kind == "date" ? dt.ToString("yyyy-MM-dd") : dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
        TimeSpan ts => ts.ToString(@"hh\:mm\:ss\.fffffff"),
        _ => v
    };

    // ---- TDS encoding of TYPE_INFO and values ----
    // Chinese_PRC_CI_AS: case-insensitive, code page 936 (GBK) for char/varchar/text parameters.
    public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Gbk = CodePagesEncodingProvider.Instance.GetEncoding(936);

    public void WriteTypeInfo(BinaryWriter w)
    {
        switch (Kind)
        {
            case "int": case "bigint": case "smallint": case "tinyint":
                // Integers are always described as the nullable INTN type, whereas SQL Server
                // describes NOT NULL integer columns with the fixed-length integer types.
                w.Write((byte)0x26); w.Write((byte)(Kind == "int" ? 4 : Kind == "bigint" ? 8 : Kind == "smallint" ? 2 : 1)); break;
            case "bit": w.Write((byte)0x68); w.Write((byte)1); break;
            // Decimals always declare and use the 17-byte value length here; SQL Server picks 5,
            // 9, 13 or 17 bytes from the precision.
            case "decimal": w.Write((byte)0x6A); w.Write((byte)17); w.Write(Math.Max((byte)1, Prec)); w.Write(Scale); break;
            case "float": w.Write((byte)0x6D); w.Write((byte)8); break;
            case "datetime": w.Write((byte)0x6F); w.Write((byte)8); break;
            case "date": w.Write((byte)0x28); break;
            case "time": w.Write((byte)0x29); w.Write((byte)7); break;
            // Every string column and output parameter is described as nvarchar(max) and sent in
            // PLP chunks whatever its declared length, whereas SQL Server describes nvarchar(n)
            // with its declared byte length and sends such values with a two-byte length.
            default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break; // nvarchar(max), PLP
        }
    }

    public void WriteValue(BinaryWriter w, object v)
    {
        if (v == null)
        {
            if (Kind == "nvarchar") w.Write(ulong.MaxValue); else w.Write((byte)0);
            return;
        }
        switch (Kind)
        {
            case "int": w.Write((byte)4); w.Write((int)v); break;
            case "bigint": w.Write((byte)8); w.Write((long)v); break;
            case "smallint": w.Write((byte)2); w.Write((short)v); break;
            case "tinyint": w.Write((byte)1); w.Write((byte)v); break;
            case "bit": w.Write((byte)1); w.Write((bool)v ? (byte)1 : (byte)0); break;
            case "decimal":
                var m = (decimal)v;
                var mag = new BigInteger(Math.Abs(m) * (decimal)Math.Pow(10, Scale)).ToByteArray();
                w.Write((byte)17); w.Write(m < 0 ? (byte)0 : (byte)1);
                var buf = new byte[16]; Array.Copy(mag, buf, Math.Min(16, mag.Length)); w.Write(buf); break;
            case "float": w.Write((byte)8); w.Write((double)v); break;
            case "datetime":
                var dt = (DateTime)v;
                w.Write((byte)8); w.Write((int)(dt.Date - D1900).TotalDays);
                w.Write((uint)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0))); break;
            case "date":
                int days = (int)(((DateTime)v).Date - System.DateTime.MinValue).TotalDays;
                w.Write((byte)3); w.Write((byte)days); w.Write((byte)(days >> 8)); w.Write((byte)(days >> 16)); break;
            case "time":
                long ticks = ((TimeSpan)v).Ticks;
                w.Write((byte)5); for (int i = 0; i < 5; i++) w.Write((byte)(ticks >> (8 * i))); break;
            default:
                var bytes = Encoding.Unicode.GetBytes((string)v);
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                w.Write(0); break;
        }
    }

    /// <summary>Reads a parameter's TYPE_INFO and value from an RPC request.</summary>
    public static (SqlType, object) ReadParam(BinaryReader r)
    {
        byte tt = r.ReadByte();
        switch (tt)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
            {
                r.ReadByte(); int n = r.ReadByte();
                var t = tt switch
                {
                    0x26 => n == 8 ? BigInt : n == 2 ? new("smallint") : n == 1 ? new("tinyint") : Int,
                    0x68 => Bit, 0x6D => Float, 0x6E => new SqlType("decimal", 0, 19, 4), _ => DateTime
                };
                if (n == 0) return (t, null);
                var b = r.ReadBytes(n);
                object v = tt switch
                {
                    0x26 => n == 8 ? BitConverter.ToInt64(b) : n == 4 ? BitConverter.ToInt32(b) : n == 2 ? BitConverter.ToInt16(b) : (object)b[0],
                    0x68 => b[0] != 0,
                    0x6D => n == 8 ? BitConverter.ToDouble(b) : BitConverter.ToSingle(b),
                    0x6E => n == 8 ? ((long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m : BitConverter.ToInt32(b) / 10000m,
                    _ => n == 8 ? D1900.AddDays(BitConverter.ToInt32(b)).AddTicks((long)(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)))
                                   : D1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                };
                return (t, v);
            }
            case 0x6A: case 0x6C:
            {
                r.ReadByte(); byte p = r.ReadByte(), s = r.ReadByte(); int n = r.ReadByte();
                var t = new SqlType("decimal", 0, p, s);
                if (n == 0) return (t, null);
                bool pos = r.ReadByte() == 1; var mag = r.ReadBytes(n - 1);
                var bi = new BigInteger(mag.Concat(new byte[] { 0 }).ToArray());
                var val = (decimal)bi / (decimal)Math.Pow(10, s);
                return (t, pos ? val : -val);
            }
            case 0x28: { int n = r.ReadByte(); if (n == 0) return (new("date"), null); var b = r.ReadBytes(3); return (new("date"), System.DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16)); }
            case 0x29:
            {
                byte scale = r.ReadByte(); int n = r.ReadByte();
                var t = new SqlType("time");
                if (n == 0) return (t, null);
                var b = r.ReadBytes(n);
                long units = 0; for (int i = n - 1; i >= 0; i--) units = units << 8 | b[i];
                return (t, new TimeSpan(units * (long)Math.Pow(10, 7 - scale)));
            }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF:
            {
                int max = r.ReadUInt16();
                r.ReadBytes(5);
                var t = new SqlType("nvarchar", max == 0xFFFF ? -1 : (tt is 0xE7 or 0xEF ? max / 2 : max));
                byte[] data;
                if (max == 0xFFFF)
                {
                    ulong total = r.ReadUInt64(); if (total == ulong.MaxValue) return (t, null);
                    var ms = new MemoryStream(); for (int c; (c = r.ReadInt32()) != 0;) ms.Write(r.ReadBytes(c));
                    data = ms.ToArray();
                }
                else { int n = r.ReadUInt16(); if (n == 0xFFFF) return (t, null); data = r.ReadBytes(n); }
                return (t, tt is 0xE7 or 0xEF ? Encoding.Unicode.GetString(data) : Gbk.GetString(data));
            }
            case 0x63: case 0x23:
            {
                r.ReadInt32(); r.ReadBytes(5);
                int n = r.ReadInt32();
                if (n == -1) return (NVarChar, null);
                var b = r.ReadBytes(n);
                return (NVarChar, tt == 0x63 ? Encoding.Unicode.GetString(b) : Gbk.GetString(b));
            }
            default: throw new SqlError($"The stand-in does not support parameter type 0x{tt:X2}.", 8016);
        }
    }
}

/// <summary>Error raised while running SQL; becomes an ERROR token.</summary>
class SqlError(string msg, int number = 50000, byte cls = 16) : Exception(msg)
{
    public int Number = number; public byte Class = cls;
}

/// <summary>One client connection: reads requests and writes replies.</summary>
sealed class TdsConnection(TcpClient client, Engine engine)
{
    readonly NetworkStream stream = client.GetStream();
    int packetSize = 4096;
    readonly Session session = new();
    MemoryStream reply = new();
    BinaryWriter w;

    // VERSION 16.0.4096, ENCRYPTION = 2 (not supported: no TLS), INSTOPT 0, THREADID empty, MARS 0.
    static readonly byte[] PreLogin = Convert.FromHexString(
        "00001A0006" + "0100200001" + "0200210001" + "0300220000" + "0400220001" + "FF" + "100010000000" + "02" + "00" + "00");

    public void Run()
    {
        try
        {
            while (ReadMessage() is var (type, status, data))
            {
                w = new BinaryWriter(reply = new MemoryStream(), Encoding.Unicode);
                if (type == 0x06) { Done(0xFD, 0x20, 0, 0); Send(); continue; }
                // Holding the engine lock for the whole request runs the requests of all
                // connections one at a time, unlike SQL Server, which serves sessions
                // concurrently.
                lock (engine)
                {
                    if ((status & 0x08) != 0) engine.ResetSession(session);
                    try
                    {
                        switch (type)
                        {
                            case 0x12: w.Write(PreLogin); break;
                            case 0x10: Login(data); break;
                            case 0x01: Batch(data); break;
                            case 0x03: Rpc(data); break;
                            case 0x0E: Tm(data); break;
                            default: throw new SqlError($"Unsupported TDS packet type 0x{type:X2}.");
                        }
                    }
                    catch (Exception e)
                    {
                        if (e is not SqlError and not Microsoft.Data.Sqlite.SqliteException) Console.Error.WriteLine("stand-in fault: " + e);
                        var err = e as SqlError ?? engine.MapError(e);
                        if (Engine.Trace) Console.Error.WriteLine($"error> {err.Number}: {err.Message}");
                        Error(err.Number, err.Class, err.Message);
                        Done(0xFD, 0x02, 0, 0);
                    }
                }
                Send();
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            lock (engine) engine.EndSession(session);
            client.Close();
        }
    }

    (byte, byte, byte[])? ReadMessage()
    {
        var ms = new MemoryStream(); byte type = 0, status = 0; bool first = true;
        while (true)
        {
            var h = ReadExact(8); if (h == null) return null;
            var body = ReadExact((h[2] << 8 | h[3]) - 8); if (body == null) return null;
            if (first) { type = h[0]; status = h[1]; first = false; }
            ms.Write(body);
            if ((h[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    byte[] ReadExact(int n)
    {
        var b = new byte[n];
        for (int got = 0; got < n;) { int k = stream.Read(b, got, n - got); if (k <= 0) return null; got += k; }
        return b;
    }

    void Send()
    {
        var data = reply.ToArray(); int max = packetSize - 8; byte id = 1;
        for (int off = 0; off == 0 || off < data.Length; off += max)
        {
            int n = Math.Min(max, data.Length - off); bool last = off + n >= data.Length;
            // Every packet of every connection carries the fixed SPID 52, whereas SQL Server puts
            // the session's own process id in the header.
            var h = new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 52, id++, 0 };
            stream.Write(h); stream.Write(data, off, n);
            if (last) break;
        }
    }

    // ---- requests ----
    static string Str(byte[] d, int offPos) { int off = BitConverter.ToUInt16(d, offPos), len = BitConverter.ToUInt16(d, offPos + 2); return Encoding.Unicode.GetString(d, off, len * 2); }

    /// <summary>
    /// No user name or password is checked and the requested database is taken as given, so any
    /// login succeeds in this stub; SQL Server authenticates the login and rejects a database that
    /// does not exist.
    /// </summary>
    void Login(byte[] d)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        string db = Str(d, 36 + 4 * 8); if (db == "") db = "master";
        EnvChange(1, db, "master");
        EnvChangeBin(7, SqlType.Collation, Array.Empty<byte>());
        Token(0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(t, "Microsoft SQL Server"); t.Write(new byte[] { 16, 0, 0x10, 0 }); });
        EnvChange(4, packetSize.ToString(), "4096");
        Done(0xFD, 0, 0, 0);
    }

    static int SkipHeaders(byte[] d) => BitConverter.ToInt32(d, 0);

    void Batch(byte[] d)
    {
        int off = SkipHeaders(d);
        var o = new Outcome();
        try { engine.RunBatch(Encoding.Unicode.GetString(d, off, d.Length - off), session, o); }
        catch { Events(o, false, true); throw; }
        Events(o, false, false);
    }

    void Rpc(byte[] d)
    {
        var r = new BinaryReader(new MemoryStream(d, SkipHeaders(d), d.Length - SkipHeaders(d)), Encoding.Unicode);
        int nameLen = r.ReadUInt16();
        string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
        r.ReadUInt16();
        var ps = new List<RpcParam>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            byte st = r.ReadByte();
            var (t, v) = SqlType.ReadParam(r);
            ps.Add(new RpcParam(name, t, v, (st & 1) != 0));
        }
        var o = new Outcome();
        try { engine.RunRpc(proc, ps, session, o); }
        catch { Events(o, true, true); throw; }
        Events(o, true, false);
        w.Write((byte)0x79); w.Write(o.Status);
        foreach (var (p, i) in ps.Select((p, i) => (p, i)).Where(x => x.p.Output))
        {
            w.Write((byte)0xAC); w.Write((ushort)i); BVar(w, p.Name); w.Write((byte)1); w.Write(0); w.Write((ushort)1);
            o.Outputs.TryGetValue(p.Name, out var ov);
            var t = ov?.Type ?? p.Type;
            t.WriteTypeInfo(w); t.WriteValue(w, t.ToClr(ov?.Value));
        }
        Done(0xFE, 0, 0, 0);
    }

    void Tm(byte[] d)
    {
        int off = SkipHeaders(d); int req = BitConverter.ToUInt16(d, off);
        var desc = BitConverter.GetBytes((long)session.Id << 32 | 1);
        // Only begin, commit and rollback are handled, and the transaction descriptor is built
        // from the session id; SQL Server also handles other transaction manager requests, such as
        // save points, and issues its own descriptors.
        if (req == 5) { engine.Begin(session); EnvChangeBin(8, desc, Array.Empty<byte>()); }
        else if (req == 7) { engine.Commit(session); EnvChangeBin(9, Array.Empty<byte>(), desc); }
        else if (req == 8) { engine.Rollback(session); EnvChangeBin(10, Array.Empty<byte>(), desc); }
        else throw new SqlError("The stand-in supports only begin, commit and rollback transaction requests.");
        Done(0xFD, 0, 0, 0);
    }

    // ---- replies ----
    void Events(Outcome o, bool inProc, bool failed)
    {
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        for (int i = 0; i < o.Events.Count; i++)
        {
            ushort more = (ushort)(inProc || failed || i < o.Events.Count - 1 ? 1 : 0);
            if (o.Events[i] is ResultSet rs)
            {
                w.Write((byte)0x81); w.Write((ushort)rs.Cols.Count);
                foreach (var c in rs.Cols) { w.Write(0); w.Write((ushort)1); c.Type.WriteTypeInfo(w); BVar(w, c.Name); }
                foreach (var row in rs.Rows)
                {
                    var vals = new object[row.Length]; // converted first, so that a failure leaves no half-written row
                    for (int k = 0; k < row.Length; k++)
                        try { vals[k] = rs.Cols[k].Type.ToClr(row[k]); }
                        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
                        { throw new SqlError($"Conversion failed when converting the value '{row[k]}' to data type {rs.Cols[k].Type}.", 245); }
                    w.Write((byte)0xD1);
                    for (int k = 0; k < row.Length; k++) rs.Cols[k].Type.WriteValue(w, vals[k]);
                }
                Done(done, (ushort)(more | 0x10), 0xC1, rs.Rows.Count);
            }
            else Done(done, (ushort)(more | 0x10), 0xC3, (long)o.Events[i]);
        }
        if (!inProc && !failed && o.Events.Count == 0) Done(0xFD, 0, 0, 0);
    }

    static void BVar(BinaryWriter t, string s) { t.Write((byte)s.Length); t.Write(Encoding.Unicode.GetBytes(s)); }

    void Token(byte type, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream(); var t = new BinaryWriter(ms, Encoding.Unicode); body(t);
        w.Write(type); w.Write((ushort)ms.Length); w.Write(ms.ToArray());
    }

    void EnvChange(byte type, string nv, string ov) => Token(0xE3, t => { t.Write(type); BVar(t, nv); BVar(t, ov); });
    void EnvChangeBin(byte type, byte[] nv, byte[] ov) => Token(0xE3, t => { t.Write(type); t.Write((byte)nv.Length); t.Write(nv); t.Write((byte)ov.Length); t.Write(ov); });
    void Done(byte token, ushort status, ushort cmd, long count) { w.Write(token); w.Write(status); w.Write(cmd); w.Write(count); }

    void Error(int number, byte cls, string msg) => Token(0xAA, t =>
    {
        t.Write(number); t.Write((byte)1); t.Write(cls);
        t.Write((ushort)msg.Length); t.Write(Encoding.Unicode.GetBytes(msg));
        BVar(t, "SqlServerStandIn"); BVar(t, ""); t.Write(1);
    });
}

record RpcParam(string Name, SqlType Type, object Value, bool Output);
