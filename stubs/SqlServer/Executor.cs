// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

// Runs translated statements on one PostgreSQL connection and writes their results as TDS tokens.
public sealed class Executor : IDisposable
{
    private readonly NpgsqlDataSource dataSource;
    private readonly Catalog catalog;
    private readonly Translator translator;
    private readonly Dictionary<string, string> schemaNames;
    private NpgsqlConnection connection;
    private decimal? scopeIdentity;

    public Executor(NpgsqlDataSource dataSource, Catalog catalog, Dictionary<string, string> schemaNames)
    {
        this.dataSource = dataSource;
        this.catalog = catalog;
        this.schemaNames = schemaNames;
        translator = new Translator(catalog);
    }

    public string Open()
    {
        try
        {
            connection ??= dataSource.OpenConnection();
            return null;
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }

    public void Reset() => scopeIdentity = null;

    public void Dispose() => connection?.Dispose();

    // Runs a T-SQL batch (or the @stmt of sp_executesql) and writes each statement's results.
    public bool RunBatch(string text, List<RpcParameter> parameters, TdsWriter response, bool rpc)
    {
        List<List<Token>> statements;
        try
        {
            statements = Translator.Split(Tokenizer.Tokenize(text));
        }
        catch (Exception e)
        {
            WriteError(response, e.Message, rpc);
            return false;
        }
        for (int i = 0; i < statements.Count; i++)
        {
            bool last = i == statements.Count - 1 && !rpc;
            ushort more = last ? (ushort)0 : TdsWriter.DoneMore;
            try
            {
                var translation = translator.Translate(statements[i], scopeIdentity);
                if (translation.Kind == StatementKind.Skip)
                {
                    Done(response, rpc, more, 0, -1);
                    continue;
                }
                if (translation.Kind == StatementKind.Ddl) catalog.Clear();
                long count = -1;
                bool resultSet = false;
                foreach (var sql in translation.Sql)
                    (count, resultSet) = Execute(sql, translation, parameters, response);
                if (translation.Kind == StatementKind.Ddl) catalog.Clear();
                ushort command = resultSet ? TdsWriter.CmdSelect : translation.Kind switch
                {
                    StatementKind.Insert => TdsWriter.CmdInsert,
                    StatementKind.Update => TdsWriter.CmdUpdate,
                    StatementKind.Delete => TdsWriter.CmdDelete,
                    _ => (ushort)0
                };
                Done(response, rpc, more, command, count);
            }
            catch (Exception e)
            {
                string message = e is PostgresException pg ? pg.MessageText : e.Message;
                Console.Error.WriteLine("error: " + message + "\n  in: " + Tokenizer.Render(statements[i]));
                WriteError(response, message, rpc);
                // The first failing statement ends the whole batch. SQL Server goes on to the next
                // statement after most run-time errors, such as a constraint violation, unless
                // XACT_ABORT is on.
                return false;
            }
        }
        if (rpc)
        {
            response.ReturnStatus(0);
            response.DoneProc(0);
        }
        else if (statements.Count == 0)
            response.Done(0, 0, 0);
        return true;
    }

    private static void Done(TdsWriter response, bool rpc, ushort status, ushort command, long count)
    {
        if (count >= 0) status |= TdsWriter.DoneCount;
        if (rpc) response.DoneInProc(status, command, Math.Max(count, 0));
        else response.Done(status, command, Math.Max(count, 0));
    }

    private static void WriteError(TdsWriter response, string message, bool rpc)
    {
        // Every error goes out as number 50000, severity 16, with the PostgreSQL message text,
        // whatever the cause. SQL Server sends its own number for each kind of error, such as 2627
        // for a duplicate primary key.
        response.Error(50000, 16, message);
        if (rpc)
        {
            response.DoneInProc(TdsWriter.DoneError | TdsWriter.DoneMore, 0, 0);
            response.ReturnStatus(0);
            response.DoneProc(TdsWriter.DoneError);
        }
        else
            response.Done(TdsWriter.DoneError, 0, 0);
    }

    // Runs one PostgreSQL statement; returns its row count and whether it sent a result set.
    private (long count, bool resultSet) Execute(string sql, Translation translation, List<RpcParameter> parameters, TdsWriter response)
    {
        if (connection.State != System.Data.ConnectionState.Open)
        {
            connection.Dispose();
            connection = dataSource.OpenConnection();
        }
        using var command = new NpgsqlCommand(sql, connection);
        foreach (string name in translation.Variables)
        {
            var parameter = parameters?.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (parameter == null) throw new InvalidOperationException("Must declare the scalar variable \"@" + name + "\".");
            command.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = parameter.Type, Value = parameter.Value });
        }
        using var reader = command.ExecuteReader();
        if (translation.ReturnsIdentity)
        {
            long inserted = 0;
            while (reader.Read())
            {
                inserted++;
                if (!reader.IsDBNull(0)) scopeIdentity = Convert.ToDecimal(reader.GetValue(0));
            }
            return (inserted, false);
        }
        if (reader.FieldCount == 0)
            return (reader.RecordsAffected, false);

        var columns = new List<ResultColumn>();
        var schema = reader.GetColumnSchema();
        for (int i = 0; i < reader.FieldCount; i++)
        {
            var type = reader.GetFieldType(i);
            var column = new ResultColumn { Name = ColumnName(reader.GetName(i), translation), Kind = KindOf(type) };
            if (column.Kind == ColumnKind.Decimal)
                column.Scale = schema[i].NumericScale is int scale and >= 0 && schema[i].NumericPrecision != null ? scale : -1;
            columns.Add(column);
        }
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var values = new object[reader.FieldCount];
            for (int i = 0; i < values.Length; i++)
            {
                object value = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                if (value is DateOnly date) value = date.ToDateTime(TimeOnly.MinValue);
                if (value is DateTimeOffset offset) value = offset.UtcDateTime;
                values[i] = value;
            }
            rows.Add(values);
        }
        for (int i = 0; i < columns.Count; i++)
        {
            if (columns[i].Kind != ColumnKind.Decimal || columns[i].Scale >= 0) continue;
            int scale = 0;
            foreach (var row in rows)
                if (row[i] is decimal d) scale = Math.Max(scale, (decimal.GetBits(d)[3] >> 16) & 0xFF);
            // A numeric column without a declared scale gets the largest scale found in the rows,
            // capped at 28. For example, values 1.5 and 2.125 give scale 3. SQL Server always
            // reports the column's declared scale instead.
            columns[i].Scale = Math.Min(scale, 28);
        }
        response.ColumnMetadata(columns);
        foreach (var row in rows) response.Row(columns, row);
        return (rows.Count, true);
    }

    private string ColumnName(string pgName, Translation translation)
    {
        if (pgName == "?column?") return "";
        if (translation.Names.TryGetValue(pgName, out var spelled)) return spelled;
        if (schemaNames.TryGetValue(pgName, out spelled)) return spelled;
        return pgName;
    }

    private static ColumnKind KindOf(Type type)
    {
        if (type == typeof(int) || type == typeof(short) || type == typeof(byte)) return ColumnKind.Int;
        if (type == typeof(long)) return ColumnKind.BigInt;
        if (type == typeof(bool)) return ColumnKind.Bit;
        if (type == typeof(double) || type == typeof(float)) return ColumnKind.Float;
        if (type == typeof(decimal)) return ColumnKind.Decimal;
        if (type == typeof(DateTime) || type == typeof(DateOnly) || type == typeof(DateTimeOffset)) return ColumnKind.DateTime;
        if (type == typeof(byte[])) return ColumnKind.Binary;
        return ColumnKind.Text;
    }

    // Runs one batch of a db/ script; errors go to the console.
    public bool RunScript(string batch) => RunBatch(batch, null, new TdsWriter(), false);
}

// Column facts of the PostgreSQL tables, cached until DDL runs.
public sealed class Catalog : ICatalog
{
    private readonly NpgsqlDataSource dataSource;
    private readonly Dictionary<string, (string identity, List<string> insertable)> tables = new();

    public Catalog(NpgsqlDataSource dataSource) { this.dataSource = dataSource; }

    public void Clear()
    {
        lock (tables) tables.Clear();
    }

    public string IdentityColumn(string table) => Lookup(table).identity;
    public List<string> InsertableColumns(string table) => Lookup(table).insertable;

    private (string identity, List<string> insertable) Lookup(string table)
    {
        lock (tables)
        {
            if (tables.TryGetValue(table, out var known)) return known;
        }
        string identity = null;
        var insertable = new List<string>();
        using (var command = dataSource.CreateCommand(
            "SELECT a.attname, a.attidentity <> '' AS is_identity, " +
            "coalesce(pg_get_expr(d.adbin, d.adrelid) LIKE '%tsql_rowversion%', false) AS is_rowversion " +
            "FROM pg_attribute a LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum " +
            "WHERE a.attrelid = to_regclass($1) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum"))
        {
            command.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Text, Value = "\"" + table.Replace("\"", "\"\"") + "\"" });
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (reader.GetBoolean(1)) identity = reader.GetString(0);
                else if (!reader.GetBoolean(2)) insertable.Add(reader.GetString(0));
            }
        }
        lock (tables) tables[table] = (identity, insertable);
        return (identity, insertable);
    }
}
