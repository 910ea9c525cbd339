// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn;

/// <summary>
/// Serves the TDS protocol on loopback, with each accepted connection on its own background thread
/// and its statements going to PostgreSQL through one shared data source and catalog. Before that,
/// it records the first spelling of each name in the db folder's .sql scripts, keyed by lower-cased
/// name. If the public schema has no tables, or --init is given, it runs a bootstrap and then the
/// scripts in GO-separated batches. A failed batch exits with 1, and bad arguments exit with 2.
/// </summary>
public static class Program
{
    // Usage: SqlServer [--port 1433] [--pg "<Npgsql connection string>"] [--db <db folder>] [--init]
    public static int Main(string[] args)
    {
        int port = 1433;
        string pg = "Host=127.0.0.1;Port=5433;Username=postgres;Database=irrigation";
        string dbFolder = null;
        bool init = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[++i]); break;
                case "--pg": pg = args[++i]; break;
                case "--db": dbFolder = args[++i]; break;
                case "--init": init = true; break;
                default:
                    Console.Error.WriteLine("usage: SqlServer [--port 1433] [--pg <connection string>] [--db <db folder>] [--init]");
                    return 2;
            }
        }

        var builder = new NpgsqlConnectionStringBuilder(pg) { Options = "-c DateStyle=ISO,MDY" };
        var schemaNames = new Dictionary<string, string>();
        var scripts = dbFolder == null ? new string[0] : Directory.GetFiles(dbFolder, "*.sql").OrderBy(f => f, StringComparer.Ordinal).ToArray();
        foreach (var file in scripts)
            foreach (var token in Tokenizer.Tokenize(File.ReadAllText(file)))
                if (token.IsName && !schemaNames.ContainsKey(token.PgName))
                    schemaNames[token.PgName] = token.Text;

        // The database is created through its own data source: types made by the bootstrap (citext)
        // are known only to connections opened after it.
        if (!CreateDatabase(builder.ConnectionString, schemaNames, scripts, init)) return 1;
        using var dataSource = NpgsqlDataSource.Create(builder.ConnectionString);
        var catalog = new Catalog(dataSource);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() =>
            {
                using (client)
                using (var executor = new Executor(dataSource, catalog, schemaNames))
                {
                    try
                    {
                        new TdsSession(client, executor).Run();
                    }
                    catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException)
                    {
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("connection failed: " + e);
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }

    // Loads db/ into a new (or, with --init, emptied) database. The scripts run through a data
    // source opened after the bootstrap, so that it knows the types the bootstrap made (citext).
    private static bool CreateDatabase(string connectionString, Dictionary<string, string> schemaNames, string[] scripts, bool init)
    {
        using (var bootstrapSource = NpgsqlDataSource.Create(connectionString))
        {
            if (!init)
            {
                using var count = bootstrapSource.CreateCommand("SELECT count(*) FROM pg_tables WHERE schemaname = 'public'");
                if (Convert.ToInt64(count.ExecuteScalar()) > 0) return true;
            }
            Console.WriteLine("Creating the database from " + scripts.Length + " script(s)");
            using var command = bootstrapSource.CreateCommand(Bootstrap.Sql);
            command.ExecuteNonQuery();
        }
        using var dataSource = NpgsqlDataSource.Create(connectionString);
        var catalog = new Catalog(dataSource);
        using var executor = new Executor(dataSource, catalog, schemaNames);
        executor.Open();
        bool ok = true;
        foreach (var file in scripts)
        {
            var batches = Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (var batch in batches)
            {
                if (string.IsNullOrWhiteSpace(batch)) continue;
                if (!executor.RunScript(batch))
                {
                    Console.Error.WriteLine("in " + Path.GetFileName(file));
                    ok = false;
                }
            }
        }
        return ok;
    }
}
