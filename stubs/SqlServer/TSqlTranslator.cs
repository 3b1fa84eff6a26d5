// Stands in for SQL Server: turns the T-SQL the service sends into MariaDB SQL. Only what the
// queries in src/ need:
//   - table hints WITH (NOLOCK) are dropped;
//   - a select item  name = expr  becomes  expr AS `name`  (select lists in derived tables,
//     subqueries and unions alike; items split on commas outside parentheses and CASE...END);
//   - isnull(a, b) becomes ifnull(a, b);
//   - the dbo. schema prefix is dropped;
//   - table names are matched case-insensitively to the database's tables (MariaDB's are
//     case-sensitive on Linux, SQL Server's are not);
//   - [quoted] names become `quoted`, N'...' literals plain '...'.
// @parameters stay as they are; MySqlCommand binds them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal enum TokenKind { Space, Word, Quoted, String, Number, Param, Symbol }

    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;   // for String: the literal's content; for Quoted: the name

        public Token(TokenKind kind, string text) { Kind = kind; Text = text; }

        public bool Is(string word) { return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsSymbol(string s) { return Kind == TokenKind.Symbol && Text == s; }

        /// <summary>The token as MariaDB text.</summary>
        public string Sql()
        {
            switch (Kind)
            {
                case TokenKind.String: return "'" + Text.Replace("\\", "\\\\").Replace("'", "''") + "'";
                case TokenKind.Quoted: return "`" + Text.Replace("`", "``") + "`";
                default: return Text;
            }
        }
    }

    internal static class TSqlTranslator
    {
        private static readonly HashSet<string> SelectListEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "from", "where", "group", "having", "order", "union", "except", "intersect", "into", "for", "option",
            "select", "insert", "update", "delete", "set", "exec", "execute", "declare",
        };

        public static string Translate(string tsql, IList<string> tables)
        {
            var tokens = Tokenize(tsql);
            tokens = DropHintsAndSchema(tokens);
            var byLower = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var t in tables) byLower[t] = t;
            for (int i = 0; i < tokens.Count; i++)
            {
                var t = tokens[i];
                if (t.Kind != TokenKind.Word) continue;
                int next = NextSignificant(tokens, i + 1);
                bool call = next < tokens.Count && tokens[next].IsSymbol("(");
                if (call && t.Is("isnull")) tokens[i] = new Token(TokenKind.Word, "ifnull");
                else if (!call && byLower.ContainsKey(t.Text)) tokens[i] = new Token(TokenKind.Word, byLower[t.Text]);
            }
            var output = new StringBuilder();
            foreach (var t in RewriteSelectLists(tokens)) output.Append(t.Sql());
            return output.ToString();
        }

        // ---- Tokens -----------------------------------------------------------------------

        public static List<Token> Tokenize(string s)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    tokens.Add(new Token(TokenKind.Space, " "));
                }
                else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    tokens.Add(new Token(TokenKind.Space, " "));
                }
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                    tokens.Add(new Token(TokenKind.Space, " "));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    tokens.Add(new Token(TokenKind.String, ReadQuoted(s, ref i, '\'', '\'')));
                }
                else if (c == '[')
                    tokens.Add(new Token(TokenKind.Quoted, ReadQuoted(s, ref i, '[', ']')));
                else if (c == '"')
                    tokens.Add(new Token(TokenKind.Quoted, ReadQuoted(s, ref i, '"', '"')));
                else if (c == '@')
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    tokens.Add(new Token(TokenKind.Param, s.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    tokens.Add(new Token(TokenKind.Word, s.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
                    tokens.Add(new Token(TokenKind.Number, s.Substring(start, i - start)));
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>") i += 2; else i++;
                    tokens.Add(new Token(TokenKind.Symbol, s.Substring(start, i - start)));
                }
            }
            return tokens;
        }

        /// <summary>Reads a quoted run starting at s[i] == open; a doubled close quote stands for itself.</summary>
        private static string ReadQuoted(string s, ref int i, char open, char close)
        {
            var text = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                if (s[i] == close)
                {
                    if (i + 1 < s.Length && s[i + 1] == close) { text.Append(close); i += 2; continue; }
                    i++;
                    return text.ToString();
                }
                text.Append(s[i++]);
            }
            throw new FormatException("Unclosed " + open + " in the SQL text");
        }

        private static int NextSignificant(List<Token> tokens, int i)
        {
            while (i < tokens.Count && tokens[i].Kind == TokenKind.Space) i++;
            return i;
        }

        // ---- WITH (NOLOCK), dbo. -----------------------------------------------------------

        private static List<Token> DropHintsAndSchema(List<Token> tokens)
        {
            var result = new List<Token>();
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Is("with"))
                {
                    int open = NextSignificant(tokens, i + 1);
                    int hint = NextSignificant(tokens, open + 1);
                    int close = NextSignificant(tokens, hint + 1);
                    if (close < tokens.Count && tokens[open].IsSymbol("(") && tokens[hint].Is("nolock") && tokens[close].IsSymbol(")"))
                    {
                        i = close;
                        result.Add(new Token(TokenKind.Space, " "));
                        continue;
                    }
                }
                if (tokens[i].Is("dbo") && i + 1 < tokens.Count && tokens[i + 1].IsSymbol("."))
                {
                    i++;
                    continue;
                }
                result.Add(tokens[i]);
            }
            return result;
        }

        // ---- name = expr  ->  expr AS `name` ----------------------------------------------

        /// <summary>Copies the tokens, rewriting every select list found, however deep.</summary>
        private static List<Token> RewriteSelectLists(List<Token> tokens)
        {
            var result = new List<Token>();
            int i = 0;
            while (i < tokens.Count)
            {
                result.Add(tokens[i]);
                if (!tokens[i].Is("select")) { i++; continue; }
                i++;

                // The list runs to the first clause keyword, or to the ')' closing what encloses
                // the SELECT, outside parentheses and CASE...END.
                int end = i, depth = 0, caseDepth = 0;
                var items = new List<List<Token>> { new List<Token>() };
                for (; end < tokens.Count; end++)
                {
                    var t = tokens[end];
                    if (depth == 0 && caseDepth == 0)
                    {
                        if (t.IsSymbol(")") || t.IsSymbol(";")) break;
                        if (t.Kind == TokenKind.Word && SelectListEnd.Contains(t.Text)) break;
                        if (t.IsSymbol(",")) { items.Add(new List<Token>()); continue; }
                    }
                    if (t.IsSymbol("(")) depth++;
                    else if (t.IsSymbol(")")) depth--;
                    else if (t.Is("case")) caseDepth++;
                    else if (t.Is("end") && caseDepth > 0) caseDepth--;
                    items[items.Count - 1].Add(t);
                }

                for (int k = 0; k < items.Count; k++)
                {
                    if (k > 0) result.Add(new Token(TokenKind.Symbol, ","));
                    result.AddRange(RewriteItem(RewriteSelectLists(items[k])));
                }
                i = end;
            }
            return result;
        }

        /// <summary>name = expr (name a word, [name] or 'name') becomes expr AS `name`.</summary>
        private static List<Token> RewriteItem(List<Token> item)
        {
            var prefix = new List<Token>();
            int at = NextSignificant(item, 0);
            // SELECT DISTINCT / ALL: the alias test applies after the keyword.
            if (at < item.Count && (item[at].Is("distinct") || item[at].Is("all")))
            {
                prefix.AddRange(item.Take(at + 1));
                at = NextSignificant(item, at + 1);
            }
            int eq = NextSignificant(item, at + 1);
            if (at >= item.Count || eq >= item.Count || !item[eq].IsSymbol("=")) return item;
            var name = item[at];
            if (name.Kind != TokenKind.Word && name.Kind != TokenKind.Quoted && name.Kind != TokenKind.String) return item;

            var expr = item.Skip(eq + 1).ToList();
            while (expr.Count > 0 && expr[expr.Count - 1].Kind == TokenKind.Space) expr.RemoveAt(expr.Count - 1);
            var result = new List<Token>(prefix) { new Token(TokenKind.Space, " ") };
            result.AddRange(expr);
            result.Add(new Token(TokenKind.Word, " AS "));
            result.Add(new Token(TokenKind.Quoted, name.Text));
            result.Add(new Token(TokenKind.Space, " "));
            return result;
        }
    }
}
