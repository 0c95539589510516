/*
 * Runs one database server process for every test in the "Database" collection. The constructor
 * takes the port from the SqlServer connection string and launches the server DLL through dotnet
 * with the repository's schema script. It then blocks until the process prints a line starting
 * with "ready". Dispose kills the process if it is still running. xUnit creates the fixture once
 * through DatabaseCollection, so all tests that join that collection share the process and its
 * data.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Dalravik.Tests.Support
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) with the schema script once for all
    /// tests of the "Database" collection, on the port named by the SqlServer connection string.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private readonly Process _server;

        public SqlServerFixture()
        {
            string root = RepositoryRoot();
            string dataSource = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString).DataSource;
            // Everything after the first comma of the data source is taken as the port, so
            // "host,1433" gives "1433"; with no comma IndexOf returns -1 and the whole data source
            // is passed as the port.
            string port = dataSource.Substring(dataSource.IndexOf(',') + 1);
            var start = new ProcessStartInfo("dotnet",
                string.Format("\"{0}\" --port {1} --script \"{2}\"",
                    Path.Combine(root, "stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll"), port,
                    Path.Combine(root, "Dalravik.DB/sql/Dalravik.sql")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            _server = Process.Start(start);
            string line;
            // Standard output is redirected, so ReadLine waits for the process; a null line means
            // the output closed before any "ready" line appeared.
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.StartsWith("ready"))
            {
            }
            if (line == null)
                throw new InvalidOperationException("The SQL Server stand-in did not start.");
        }

        /// <summary>
        /// The folder that holds stubs/ and the two libraries.
        /// </summary>
        public static string RepositoryRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent folders from the output folder until one holds stubs; TrimEnd('/')
            // makes GetDirectoryName drop the last segment even when the path ends in a slash.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public void Dispose()
        {
            if (!_server.HasExited)
                _server.Kill();
            _server.Dispose();
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
