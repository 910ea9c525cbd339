// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
namespace SqlServerStandIn;

public enum StatementKind { Skip, Query, Insert, Update, Delete, Ddl }

// One T-SQL statement turned into PostgreSQL.
public sealed class Translation
{
    public StatementKind Kind;
    public List<string> Sql = new List<string>();          // more than one only for DDL
    public string InsertTable;                              // PG name of the INSERT's table
    public bool ReturnsIdentity;                            // the INSERT was given RETURNING <identity>
    public List<string> Variables = new List<string>();    // @names in $1..$n order
    public Dictionary<string, string> Names = new Dictionary<string, string>(); // lower-case name -> spelling used
}

// What the translator needs to know about the database.
public interface ICatalog
{
    // Columns an INSERT without a column list fills (no identity, no rowversion), in order.
    List<string> InsertableColumns(string table);
    string IdentityColumn(string table);
}

public sealed class Translator
{
    private const string RowVersionSequence = "tsql_rowversion";
    private readonly ICatalog catalog;

    public Translator(ICatalog catalog) { this.catalog = catalog; }

    // ---- splitting a batch into statements ----

    private static readonly HashSet<string> StatementStarts = new(StringComparer.OrdinalIgnoreCase)
    { "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "CREATE", "DROP", "ALTER", "DECLARE", "EXEC", "EXECUTE",
      "TRUNCATE", "USE", "PRINT", "BEGIN", "COMMIT", "ROLLBACK", "IF", "GRANT" };

    public static List<List<Token>> Split(List<Token> tokens)
    {
        var statements = new List<List<Token>>();
        if (tokens.Count > 1 && tokens[0].IsWord("CREATE") && (tokens[1].IsWord("TRIGGER") || tokens[1].IsWord("FUNCTION") || tokens[1].IsWord("PROCEDURE")))
        {
            statements.Add(tokens);
            return statements;
        }
        var current = new List<Token>();
        int depth = 0;
        foreach (var token in tokens)
        {
            if (token.IsSymbol("(")) depth++;
            if (token.IsSymbol(")")) depth--;
            if (depth == 0 && token.IsSymbol(";"))
            {
                if (current.Count > 0) statements.Add(current);
                current = new List<Token>();
                continue;
            }
            if (depth == 0 && current.Count > 0 && StartsNewStatement(current, token))
            {
                statements.Add(current);
                current = new List<Token>();
            }
            current.Add(token);
        }
        if (current.Count > 0) statements.Add(current);
        return statements;
    }

    // T-SQL needs no separator between statements; guess where one begins.
    private static bool StartsNewStatement(List<Token> current, Token token)
    {
        if (token.Kind != TokenKind.Word || !StatementStarts.Contains(token.Text)) return false;
        var previous = current[^1];
        string first = current[0].Text.ToUpperInvariant();
        if (previous.IsWord("ON") || previous.IsWord("FOR") || previous.IsWord("AFTER") || previous.IsWord("OF")
            || previous.IsWord("UNION") || previous.IsWord("ALL") || previous.IsWord("EXCEPT") || previous.IsWord("INTERSECT")
            || previous.IsWord("AS") || previous.IsSymbol(",") || previous.IsWord("BEGIN") && token.IsWord("TRAN"))
            return false;
        switch (token.Text.ToUpperInvariant())
        {
            case "SET":
                return first != "UPDATE";
            case "SELECT":
                if (first == "INSERT") return current.Any(t => t.IsWord("VALUES")) || current.Any(t => t.IsWord("SELECT"));
                if (first == "CREATE" || first == "DECLARE" || first == "IF") return false;
                return true;
            default:
                return true;
        }
    }

    // ---- translating one statement ----

    public Translation Translate(List<Token> tokens, decimal? scopeIdentity)
    {
        var result = new Translation();
        foreach (var token in tokens)
            if (token.IsName && !result.Names.ContainsKey(token.PgName))
                result.Names[token.PgName] = token.Text;

        tokens = RemoveSchemaPrefix(tokens);
        string first = tokens[0].Text.ToUpperInvariant();
        string second = tokens.Count > 1 ? tokens[1].Text.ToUpperInvariant() : "";

        // SET, USE and PRINT produce no PostgreSQL statement at all, so here session options, a
        // database switch or a message have no effect, unlike SQL Server, where each of these
        // statements acts.
        if (tokens[0].Kind != TokenKind.Word || first is "SET" or "USE" or "PRINT" or "GO")
        {
            result.Kind = StatementKind.Skip;
            return result;
        }
        if (first == "CREATE" && second == "TABLE")
        {
            result.Kind = StatementKind.Ddl;
            result.Sql.AddRange(CreateTable(tokens));
            return result;
        }
        if (first == "CREATE" && second == "TRIGGER")
        {
            result.Kind = StatementKind.Ddl;
            result.Sql.AddRange(CreateTrigger(tokens, scopeIdentity));
            return result;
        }

        switch (first)
        {
            case "INSERT":
                result.Kind = StatementKind.Insert;
                tokens = Insert(tokens, result);
                break;
            case "DELETE":
                result.Kind = StatementKind.Delete;
                if (!tokens[1].IsWord("FROM")) tokens.Insert(1, Token.Word("FROM"));
                break;
            case "UPDATE":
                result.Kind = StatementKind.Update;
                tokens = UpdateFrom(tokens);
                break;
            case "SELECT":
            case "WITH":
                result.Kind = StatementKind.Query;
                break;
            default:
                result.Kind = StatementKind.Ddl;
                break;
        }

        tokens = ForXmlPath(tokens);
        tokens = Top(tokens);
        tokens = OrderByNulls(tokens);
        tokens = Expressions(tokens, scopeIdentity);
        tokens = NumberVariables(tokens, result.Variables);
        string sql = Tokenizer.Render(tokens);
        if (result.InsertTable != null && !tokens.Any(t => t.IsWord("RETURNING")))
        {
            string identity = catalog.IdentityColumn(result.InsertTable);
            if (identity != null)
            {
                sql += " RETURNING " + Quote(identity);
                result.ReturnsIdentity = true;
            }
        }
        result.Sql.Add(sql);
        return result;
    }

    private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    private static List<Token> RemoveSchemaPrefix(List<Token> tokens)
    {
        var output = new List<Token>();
        for (int i = 0; i < tokens.Count; i++)
        {
            if (tokens[i].IsName && tokens[i].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase)
                && i + 1 < tokens.Count && tokens[i + 1].IsSymbol(".")
                && (i == 0 || !tokens[i - 1].IsSymbol(".")))
            {
                i++;
                continue;
            }
            output.Add(tokens[i]);
        }
        return output;
    }

    private static int MatchingParen(List<Token> tokens, int open)
    {
        int depth = 0;
        for (int i = open; i < tokens.Count; i++)
        {
            if (tokens[i].IsSymbol("(")) depth++;
            else if (tokens[i].IsSymbol(")") && --depth == 0) return i;
        }
        return tokens.Count - 1;
    }

    // Comma-separated arguments between open and close (exclusive), at the top level.
    private static List<List<Token>> Arguments(List<Token> tokens, int open, int close)
    {
        var arguments = new List<List<Token>> { new List<Token>() };
        int depth = 0;
        for (int i = open + 1; i < close; i++)
        {
            var token = tokens[i];
            if (token.IsSymbol("(")) depth++;
            if (token.IsSymbol(")")) depth--;
            if (depth == 0 && token.IsSymbol(",")) { arguments.Add(new List<Token>()); continue; }
            arguments[^1].Add(token);
        }
        return arguments;
    }

    // INSERT t (...) -> INSERT INTO t (...); INSERT INTO t VALUES -> with the column list.
    private List<Token> Insert(List<Token> tokens, Translation result)
    {
        if (!tokens[1].IsWord("INTO")) tokens.Insert(1, Token.Word("INTO"));
        if (tokens.Count < 3 || !tokens[2].IsName) return tokens;
        result.InsertTable = tokens[2].PgName;
        if (tokens.Count > 3 && (tokens[3].IsWord("VALUES") || tokens[3].IsWord("SELECT")))
        {
            var columns = catalog.InsertableColumns(result.InsertTable);
            if (columns.Count > 0)
            {
                var list = new List<Token> { Token.Symbol("(") };
                foreach (var column in columns)
                {
                    if (list.Count > 1) list.Add(Token.Symbol(","));
                    list.Add(new Token(TokenKind.Quoted, column));
                }
                list.Add(Token.Symbol(")"));
                tokens.InsertRange(3, list);
            }
        }
        return tokens;
    }

    // UPDATE t SET ... FROM t JOIN u ... WHERE c -> UPDATE t SET ... WHERE ctid IN (SELECT t.ctid FROM t JOIN u ... WHERE c)
    private static List<Token> UpdateFrom(List<Token> tokens)
    {
        int from = -1, depth = 0;
        for (int i = 1; i < tokens.Count; i++)
        {
            if (tokens[i].IsSymbol("(")) depth++;
            if (tokens[i].IsSymbol(")")) depth--;
            if (depth == 0 && tokens[i].IsWord("FROM")) { from = i; break; }
        }
        if (from < 0 || !tokens[1].IsName) return tokens;
        string target = tokens[1].PgName;
        string reference = null, table = null;
        for (int i = from + 1; i < tokens.Count && !tokens[i].IsWord("WHERE"); i++)
        {
            if (!tokens[i].IsName || IsJoinKeyword(tokens[i]) || tokens[i - 1].IsSymbol(".") || (i + 1 < tokens.Count && tokens[i + 1].IsSymbol("."))) continue;
            var next = i + 1 < tokens.Count ? tokens[i + 1] : null;
            bool nextIsAlias = next != null && next.IsName && !IsJoinKeyword(next);
            if (tokens[i].PgName == target && (tokens[i - 1].IsWord("FROM") || tokens[i - 1].IsWord("JOIN") || tokens[i - 1].IsSymbol(",")))
            {
                reference = nextIsAlias ? next.PgName : target;
                table = target;
                break;
            }
            if (nextIsAlias && next.PgName == target)
            {
                reference = target;
                table = tokens[i].PgName;
                break;
            }
        }
        if (reference == null) return tokens;
        var output = new List<Token> { tokens[0], Token.Word(Quote(table)) };
        output.AddRange(tokens.GetRange(2, from - 2));
        output.Add(Token.Word("WHERE"));
        output.Add(Token.Word("ctid"));
        output.Add(Token.Word("IN"));
        output.Add(Token.Symbol("("));
        output.Add(Token.Word("SELECT"));
        output.Add(Token.Word(Quote(reference) + ".ctid"));
        output.AddRange(tokens.GetRange(from, tokens.Count - from));
        output.Add(Token.Symbol(")"));
        return output;
    }

    private static bool IsJoinKeyword(Token token) =>
        token.Kind == TokenKind.Word && new[] { "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "WHERE", "AS" }
            .Any(token.IsWord);

    // (SELECT x FROM ... [ORDER BY o] FOR XML PATH('')) -> (SELECT string_agg(x::text, '' ORDER BY o) FROM ...)
    private static List<Token> ForXmlPath(List<Token> tokens)
    {
        for (int f = 0; f + 2 < tokens.Count; f++)
        {
            if (!(tokens[f].IsWord("FOR") && tokens[f + 1].IsWord("XML"))) continue;
            int open = -1, depth = 0;
            for (int i = f - 1; i >= 0; i--)
            {
                if (tokens[i].IsSymbol(")")) depth++;
                if (tokens[i].IsSymbol("(") && depth-- == 0) { open = i; break; }
            }
            if (open < 0 || !tokens[open + 1].IsWord("SELECT")) continue;
            int close = MatchingParen(tokens, open);
            int from = -1, order = -1;
            depth = 0;
            for (int i = open + 1; i < f; i++)
            {
                if (tokens[i].IsSymbol("(")) depth++;
                if (tokens[i].IsSymbol(")")) depth--;
                if (depth != 0) continue;
                if (from < 0 && tokens[i].IsWord("FROM")) from = i;
                if (tokens[i].IsWord("ORDER")) order = i;
            }
            if (from < 0) continue;
            int fromEnd = order >= 0 ? order : f;
            var rewritten = new List<Token> { Token.Symbol("("), Token.Word("SELECT"), Token.Word("string_agg"), Token.Symbol("("), Token.Word("CAST"), Token.Symbol("(") };
            rewritten.AddRange(tokens.GetRange(open + 2, from - open - 2));
            rewritten.AddRange(new[] { Token.Word("AS"), Token.Word("text"), Token.Symbol(")"), Token.Symbol(","), Token.Str("") });
            if (order >= 0) rewritten.AddRange(tokens.GetRange(order, f - order));
            rewritten.Add(Token.Symbol(")"));
            rewritten.AddRange(tokens.GetRange(from, fromEnd - from));
            rewritten.Add(Token.Symbol(")"));
            var output = tokens.GetRange(0, open);
            output.AddRange(rewritten);
            output.AddRange(tokens.GetRange(close + 1, tokens.Count - close - 1));
            return ForXmlPath(output);
        }
        return tokens;
    }

    // SELECT TOP n ... -> SELECT ... LIMIT n (at the end of that query level)
    private static List<Token> Top(List<Token> tokens)
    {
        for (int t = 1; t + 1 < tokens.Count; t++)
        {
            if (!tokens[t].IsWord("TOP")) continue;
            int select = tokens[t - 1].IsWord("SELECT") ? t - 1 : tokens[t - 1].IsWord("DISTINCT") ? t - 2 : -1;
            if (select < 0) continue;
            int countEnd = t + 1;
            List<Token> count;
            if (tokens[t + 1].IsSymbol("("))
            {
                countEnd = MatchingParen(tokens, t + 1);
                count = tokens.GetRange(t + 1, countEnd - t);
            }
            else count = new List<Token> { tokens[t + 1] };
            int end = tokens.Count, depth = 0;
            for (int i = countEnd + 1; i < tokens.Count; i++)
            {
                if (tokens[i].IsSymbol("(")) depth++;
                if (tokens[i].IsSymbol(")") && depth-- == 0) { end = i; break; }
                if (depth == 0 && (tokens[i].IsWord("UNION") || tokens[i].IsWord("EXCEPT") || tokens[i].IsWord("INTERSECT"))) { end = i; break; }
            }
            var output = tokens.GetRange(0, t);
            output.AddRange(tokens.GetRange(countEnd + 1, end - countEnd - 1));
            output.Add(Token.Word("LIMIT"));
            output.AddRange(count);
            output.AddRange(tokens.GetRange(end, tokens.Count - end));
            return Top(output);
        }
        return tokens;
    }

    private static readonly string[] OrderByEnds = { "LIMIT", "OFFSET", "FETCH", "FOR", "UNION", "EXCEPT", "INTERSECT", "OPTION", "ROWS", "RANGE" };

    // ORDER BY a, b DESC -> ORDER BY a NULLS FIRST, b DESC NULLS LAST: SQL Server sorts NULL as the lowest value.
    private static List<Token> OrderByNulls(List<Token> tokens)
    {
        var output = new List<Token>();
        var clauses = new Stack<int>(); // the depth of each open ORDER BY list
        int depth = 0;
        void EndItem() => output.Add(Token.Word(output[^1].IsWord("DESC") ? "NULLS LAST" : "NULLS FIRST"));
        foreach (var token in tokens)
        {
            if (clauses.Count > 0 && clauses.Peek() == depth
                && (token.IsSymbol(")") || token.IsSymbol(",") || token.IsSymbol(";") || OrderByEnds.Any(token.IsWord)))
            {
                EndItem();
                if (!token.IsSymbol(",")) clauses.Pop();
            }
            if (token.IsSymbol("(")) depth++;
            if (token.IsSymbol(")")) depth--;
            if (token.IsWord("BY") && output.Count > 0 && output[^1].IsWord("ORDER")) clauses.Push(depth);
            output.Add(token);
        }
        if (clauses.Count > 0)
            EndItem();
        return output;
    }

    private static readonly Dictionary<int, string> DateStyles = new()
    {
        [101] = "MM/DD/YYYY", [103] = "DD/MM/YYYY", [104] = "DD.MM.YYYY", [105] = "DD-MM-YYYY",
        [108] = "HH24:MI:SS", [110] = "MM-DD-YYYY", [111] = "YYYY/MM/DD", [112] = "YYYYMMDD",
        [120] = "YYYY-MM-DD HH24:MI:SS", [121] = "YYYY-MM-DD HH24:MI:SS.MS", [126] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS",
    };

    // Function-level rewrites, applied at every depth.
    private List<Token> Expressions(List<Token> tokens, decimal? scopeIdentity)
    {
        var output = new List<Token>();
        for (int i = 0; i < tokens.Count; i++)
        {
            var token = tokens[i];
            bool call = i + 1 < tokens.Count && tokens[i + 1].IsSymbol("(") && token.Kind == TokenKind.Word;
            if (call && token.IsWord("CONVERT"))
            {
                int close = MatchingParen(tokens, i + 1);
                var args = Arguments(tokens, i + 1, close);
                var value = Expressions(args.Count > 1 ? args[1] : new List<Token>(), scopeIdentity);
                // Only the styles in DateStyles change the output, and the target type in args[0]
                // is then ignored: CONVERT(varchar(10), d, 120) gives the full date and time here,
                // while SQL Server cuts it to ten characters. Any other style number, such as 102,
                // is dropped and the value is only cast, whereas SQL Server formats by that style.
                if (args.Count > 2 && args[2].Count == 1 && int.TryParse(args[2][0].Text, out int style) && DateStyles.ContainsKey(style))
                {
                    output.Add(Token.Word("to_char"));
                    output.Add(Token.Symbol("("));
                    output.AddRange(value);
                    output.Add(Token.Symbol(","));
                    output.Add(Token.Str(DateStyles[style]));
                    output.Add(Token.Symbol(")"));
                }
                else
                    output.AddRange(Cast(value, MapType(args[0], true)));
                i = close;
                continue;
            }
            if (call && token.IsWord("CAST"))
            {
                int close = MatchingParen(tokens, i + 1);
                int asIndex = -1, depth = 0;
                for (int j = i + 2; j < close; j++)
                {
                    if (tokens[j].IsSymbol("(")) depth++;
                    if (tokens[j].IsSymbol(")")) depth--;
                    if (depth == 0 && tokens[j].IsWord("AS")) asIndex = j;
                }
                if (asIndex > 0)
                {
                    var value = Expressions(tokens.GetRange(i + 2, asIndex - i - 2), scopeIdentity);
                    output.AddRange(Cast(value, MapType(tokens.GetRange(asIndex + 1, close - asIndex - 1), true)));
                    i = close;
                    continue;
                }
            }
            if (call && token.IsWord("COUNT"))
            {
                int close = MatchingParen(tokens, i + 1);
                var inner = new List<Token> { token };
                inner.AddRange(Expressions(tokens.GetRange(i + 1, close - i), scopeIdentity));
                output.AddRange(Cast(inner, "int"));
                i = close;
                continue;
            }
            if (call && (token.IsWord("DATEADD") || token.IsWord("DATEDIFF") || token.IsWord("DATEPART") || token.IsWord("DATENAME"))
                && i + 2 < tokens.Count && tokens[i + 2].Kind == TokenKind.Word)
            {
                output.Add(Token.Word(token.Text.ToLowerInvariant()));
                output.Add(Token.Symbol("("));
                output.Add(Token.Str(tokens[i + 2].Text.ToLowerInvariant()));
                i += 2;
                continue;
            }
            if (call && token.IsWord("ISNULL"))
            {
                output.Add(Token.Word("COALESCE"));
                continue;
            }
            if (call && (token.IsWord("CHAR") || token.IsWord("NCHAR")) && (output.Count == 0 || !output[^1].IsName || IsExpressionKeyword(output[^1])))
            {
                output.Add(Token.Word("chr"));
                continue;
            }
            if ((call && token.IsWord("SCOPE_IDENTITY")) || token.IsWord("@@IDENTITY"))
            {
                var literal = new List<Token> { scopeIdentity.HasValue ? new Token(TokenKind.Number, scopeIdentity.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)) : Token.Word("NULL") };
                output.AddRange(Cast(literal, "numeric(38,0)"));
                if (call) i += 2;
                continue;
            }
            output.Add(token);
        }
        return output;
    }

    private static bool IsExpressionKeyword(Token token) =>
        new[] { "SELECT", "THEN", "ELSE", "WHEN", "AND", "OR", "VALUES", "SET", "WHERE", "ON", "RETURN", "LIKE", "IN", "NOT" }.Any(token.IsWord);

    private static List<Token> Cast(List<Token> value, string type)
    {
        var output = new List<Token> { Token.Word("CAST"), Token.Symbol("("), Token.Symbol("(") };
        output.AddRange(value);
        output.Add(Token.Symbol(")"));
        output.Add(Token.Word("AS"));
        output.Add(Token.Word(type));
        output.Add(Token.Symbol(")"));
        return output;
    }

    // A T-SQL type (name and optional size) as a PostgreSQL type.
    private static string MapType(List<Token> type, bool inExpression)
    {
        string name = type.Count > 0 ? type[0].Text.ToLowerInvariant() : "";
        string size = type.Count > 1 ? Tokenizer.Render(type.Skip(1)) : "";
        switch (name)
        {
            case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext": case "sysname":
                // The declared length is not kept, so a value longer than varchar(n) is stored
                // here, while SQL Server rejects it with a truncation error under its default
                // settings.
                return "citext";
            case "bit": return "boolean";
            // SQL Server tinyint holds only 0 to 255; smallint also accepts negatives and values
            // up to 32767, so values SQL Server refuses are stored here.
            case "tinyint": return "smallint";
            case "int": case "integer": return "int";
            case "bigint": return "bigint";
            case "smallint": return "smallint";
            case "decimal": case "numeric": return "numeric" + size;
            case "money": case "smallmoney": return "numeric(19,4)";
            case "float": return "double precision";
            case "real": return "real";
            // SQL Server datetime rounds to steps of about 3 ms and smalldatetime to the minute,
            // while PostgreSQL timestamp keeps microseconds, so stored and compared values can
            // differ.
            case "datetime": case "smalldatetime": case "datetime2": return "timestamp";
            // PostgreSQL timestamptz keeps only the instant and drops the offset, which SQL Server
            // datetimeoffset stores with each value.
            case "datetimeoffset": return "timestamptz";
            case "date": return "date";
            case "time": return "time";
            case "varbinary": case "binary": case "image": return "bytea";
            case "uniqueidentifier": return "uuid";
            // The row version here is a bigint drawn from a sequence rather than SQL Server's
            // 8-byte binary value.
            case "timestamp": case "rowversion": return inExpression ? "bigint" : "bigint DEFAULT nextval('" + RowVersionSequence + "')";
            default: return Tokenizer.Render(type);
        }
    }

    // @name -> $n, numbered in first-use order.
    private static List<Token> NumberVariables(List<Token> tokens, List<string> variables)
    {
        var output = new List<Token>();
        foreach (var token in tokens)
        {
            if (token.Kind != TokenKind.Variable) { output.Add(token); continue; }
            int index = variables.FindIndex(v => v.Equals(token.Text, StringComparison.OrdinalIgnoreCase));
            if (index < 0) { variables.Add(token.Text); index = variables.Count - 1; }
            output.Add(Token.Word("$" + (index + 1)));
        }
        return output;
    }

    // ---- DDL ----

    private IEnumerable<string> CreateTable(List<Token> tokens)
    {
        var table = tokens[2];
        int open = 3;
        int close = MatchingParen(tokens, open);
        var definitions = Arguments(tokens, open, close);
        var columns = new List<string>();
        string rowVersionColumn = null;
        foreach (var definition in definitions)
        {
            if (definition.Count == 0) continue;
            var head = definition[0];
            if (head.Kind == TokenKind.Word && new[] { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX" }.Any(head.IsWord))
            {
                columns.Add(Tokenizer.Render(Expressions(definition.Where(t => !t.IsWord("CLUSTERED") && !t.IsWord("NONCLUSTERED")).ToList(), null)));
                continue;
            }
            int typeEnd = 2;
            if (definition.Count > 2 && definition[2].IsSymbol("(")) typeEnd = MatchingParen(definition, 2) + 1;
            var type = definition.GetRange(1, Math.Min(typeEnd, definition.Count) - 1);
            string typeName = type.Count > 0 ? type[0].Text.ToLowerInvariant() : "";
            if (typeName is "timestamp" or "rowversion") rowVersionColumn = head.PgName;
            var rest = new List<Token>();
            for (int i = typeEnd; i < definition.Count; i++)
            {
                var token = definition[i];
                if (token.IsWord("CLUSTERED") || token.IsWord("NONCLUSTERED")) continue;
                if (token.IsWord("IDENTITY"))
                {
                    string start = "1", step = "1";
                    if (i + 1 < definition.Count && definition[i + 1].IsSymbol("("))
                    {
                        int end = MatchingParen(definition, i + 1);
                        var args = Arguments(definition, i + 1, end);
                        if (args.Count == 2) { start = Tokenizer.Render(args[0]); step = Tokenizer.Render(args[1]); }
                        i = end;
                    }
                    rest.Add(Token.Word("GENERATED BY DEFAULT AS IDENTITY (START WITH " + start + " INCREMENT BY " + step + ")"));
                    continue;
                }
                rest.Add(token);
            }
            columns.Add(head.ToPg() + " " + MapType(type, false) + (rest.Count > 0 ? " " + Tokenizer.Render(Expressions(rest, null)) : ""));
        }
        yield return "CREATE TABLE " + table.ToPg() + " (" + string.Join(", ", columns) + ")";
        if (rowVersionColumn != null)
            yield return "CREATE TRIGGER " + Quote(table.PgName + "_rowversion") + " BEFORE UPDATE ON " + table.ToPg()
                + " FOR EACH ROW EXECUTE FUNCTION tsql_bump_rowversion('" + rowVersionColumn + "')";
    }

    // CREATE TRIGGER t ON table AFTER|FOR INSERT, UPDATE, DELETE AS [BEGIN] body [END]
    // -> a plpgsql function and one statement-level trigger per event, with inserted/deleted transition tables.
    private IEnumerable<string> CreateTrigger(List<Token> tokens, decimal? scopeIdentity)
    {
        string name = tokens[2].PgName;
        var table = tokens[4];
        int asIndex = tokens.FindIndex(5, t => t.IsWord("AS"));
        var events = tokens.GetRange(5, asIndex - 5).Where(t => t.IsWord("INSERT") || t.IsWord("UPDATE") || t.IsWord("DELETE"))
            .Select(t => t.Text.ToUpperInvariant()).ToList();
        var body = tokens.GetRange(asIndex + 1, tokens.Count - asIndex - 1);
        if (body.Count > 0 && body[0].IsWord("BEGIN") && body[^1].IsWord("END"))
            body = body.GetRange(1, body.Count - 2);
        var statements = new List<string>();
        foreach (var statement in Split(body))
        {
            var translated = Translate(statement, scopeIdentity);
            if (translated.Kind == StatementKind.Skip) continue;
            statements.AddRange(translated.Sql.Select(s => translated.ReturnsIdentity ? StripReturning(s) : s));
        }
        string function = Quote(name + "_fn");
        yield return "CREATE OR REPLACE FUNCTION " + function + "() RETURNS trigger LANGUAGE plpgsql AS $tsql$ BEGIN "
            + string.Join("; ", statements) + "; RETURN NULL; END $tsql$";
        foreach (var e in events)
        {
            string referencing = e switch
            {
                "INSERT" => "REFERENCING NEW TABLE AS inserted",
                "DELETE" => "REFERENCING OLD TABLE AS deleted",
                _ => "REFERENCING OLD TABLE AS deleted NEW TABLE AS inserted"
            };
            yield return "CREATE TRIGGER " + Quote(name + "_" + e.ToLowerInvariant()) + " AFTER " + e + " ON " + table.ToPg()
                + " " + referencing + " FOR EACH STATEMENT EXECUTE FUNCTION " + function + "()";
        }
    }

    private static string StripReturning(string sql)
    {
        int index = sql.LastIndexOf(" RETURNING ", StringComparison.Ordinal);
        return index < 0 ? sql : sql.Substring(0, index);
    }
}
