// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
using System.Text;

namespace SqlServerStandIn;

public enum TokenKind { Word, Quoted, String, Number, Symbol, Variable }

// One T-SQL token. Word: a bare name or keyword; Quoted: [name] or "name" (Text is the name);
// String: '...' or N'...' (Text is the value); Variable: @name (Text without @).
public sealed class Token
{
    public TokenKind Kind;
    public string Text;

    public Token(TokenKind kind, string text) { Kind = kind; Text = text; }

    public static Token Word(string text) => new Token(TokenKind.Word, text);
    public static Token Symbol(string text) => new Token(TokenKind.Symbol, text);
    public static Token Str(string text) => new Token(TokenKind.String, text);

    public bool IsWord(string word) => Kind == TokenKind.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    public bool IsSymbol(string symbol) => Kind == TokenKind.Symbol && Text == symbol;
    public bool IsName => Kind == TokenKind.Word || Kind == TokenKind.Quoted;

    // The name as PostgreSQL knows it: bare names fold to lower case, and so do bracketed ones
    // (identifiers are case-insensitive in the site's database).
    public string PgName => Text.ToLowerInvariant();

    public string ToPg() => Kind switch
    {
        TokenKind.Quoted => "\"" + Text.ToLowerInvariant().Replace("\"", "\"\"") + "\"",
        TokenKind.String => "'" + Text.Replace("'", "''") + "'",
        TokenKind.Variable => "@" + Text,
        _ => Text
    };

    public override string ToString() => ToPg();
}

public static class Tokenizer
{
    private static readonly string[] TwoCharSymbols = { "<>", "<=", ">=", "!=", "!<", "!>", "||", "::" };

    // Splits T-SQL text into tokens; whitespace and comments are dropped.
    public static List<Token> Tokenize(string sql)
    {
        var tokens = new List<Token>();
        int i = 0, n = sql.Length;
        while (i < n)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && sql[i + 1] == '-')
            {
                while (i < n && sql[i] != '\n') i++;
                continue;
            }
            if (c == '/' && i + 1 < n && sql[i + 1] == '*')
            {
                int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? n : end + 2;
                continue;
            }
            if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
            {
                i++;
                c = '\'';
            }
            if (c == '\'')
            {
                tokens.Add(new Token(TokenKind.String, ReadQuoted(sql, ref i, '\'')));
                continue;
            }
            if (c == '"')
            {
                tokens.Add(new Token(TokenKind.Quoted, ReadQuoted(sql, ref i, '"')));
                continue;
            }
            if (c == '[')
            {
                // SQL Server drops trailing spaces of a bracketed name: [Soil Type ] is "Soil Type".
                tokens.Add(new Token(TokenKind.Quoted, ReadQuoted(sql, ref i, ']').TrimEnd(' ')));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
            {
                int start = i;
                while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n &&
                    (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                {
                    i += 2;
                    while (i < n && char.IsDigit(sql[i])) i++;
                }
                tokens.Add(new Token(TokenKind.Number, sql.Substring(start, i - start)));
                continue;
            }
            if (c == '@')
            {
                int start = i;
                i++;
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                string name = sql.Substring(start, i - start);
                tokens.Add(name.StartsWith("@@") ? Token.Word(name) : new Token(TokenKind.Variable, name.Substring(1)));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int start = i;
                while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
                tokens.Add(Token.Word(sql.Substring(start, i - start)));
                continue;
            }
            if (i + 1 < n && Array.IndexOf(TwoCharSymbols, sql.Substring(i, 2)) >= 0)
            {
                tokens.Add(Token.Symbol(sql.Substring(i, 2)));
                i += 2;
                continue;
            }
            tokens.Add(Token.Symbol(c.ToString()));
            i++;
        }
        return tokens;
    }

    // Reads a quoted run starting at sql[i]; a doubled closing quote stands for itself.
    private static string ReadQuoted(string sql, ref int i, char close)
    {
        var text = new StringBuilder();
        i++;
        while (i < sql.Length)
        {
            if (sql[i] == close)
            {
                if (i + 1 < sql.Length && sql[i + 1] == close) { text.Append(close); i += 2; continue; }
                i++;
                return text.ToString();
            }
            text.Append(sql[i++]);
        }
        return text.ToString();
    }

    // Joins tokens back into PostgreSQL text.
    public static string Render(IEnumerable<Token> tokens)
    {
        var text = new StringBuilder();
        Token previous = null;
        foreach (var token in tokens)
        {
            bool tight = previous != null && (previous.IsSymbol(".") || token.IsSymbol(".") || token.IsSymbol(",")
                || previous.IsSymbol("(") || token.IsSymbol(")") || previous.IsSymbol("::") || token.IsSymbol("::"));
            if (previous != null && !tight) text.Append(' ');
            text.Append(token.ToPg());
            previous = token;
        }
        return text.ToString();
    }
}
