// Stand-in for SQL Server used by the tests and the example; not a real server.
// Usage: dotnet SqlServerStandIn.dll --port <port> [--script <file.sql>]...
// Listens on 127.0.0.1, loads the scripts (batches separated by GO lines) into one in-memory SQLite database,
// prints "ready <port>", and runs until killed or until its standard input (when it is a pipe) closes.
// STANDIN_TRACE=1 logs every SQLite statement and every error sent to a client on stderr.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

int port = 14330;
var scripts = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
    else if (args[i] == "--script" && i + 1 < args.Length) scripts.Add(args[++i]);
    else { Console.Error.WriteLine("usage: SqlServerStandIn --port <port> [--script <file.sql>]..."); return 2; }
}

var engine = new Engine();
var loader = new Session();
foreach (var file in scripts)
{
    if (!File.Exists(file)) { Console.Error.WriteLine($"script not found: {file}"); return 1; }
    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^[ \t]*GO[ \t]*(?:--[^\n]*)?\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
    {
        if (string.IsNullOrWhiteSpace(batch)) continue;
        try { engine.RunBatch(batch, loader, new Outcome()); }
        catch (Exception e)
        {
            var err = e as SqlError ?? engine.MapError(e);
            Console.Error.WriteLine($"{file}: this batch failed:\n{batch.Trim()}\n--> Msg {err.Number}: {err.Message}");
            return 1;
        }
    }
}

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"ready {port}");
Console.Out.Flush();
if (new FileInfo("/proc/self/fd/0").LinkTarget is string stdin && (stdin.StartsWith("pipe:") || stdin.StartsWith("socket:")))
    new Thread(() => { while (Console.In.Read() >= 0) { } Environment.Exit(0); }) { IsBackground = true }.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(new TdsConnection(client, engine).Run) { IsBackground = true }.Start();
}
