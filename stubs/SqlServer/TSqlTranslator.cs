// Stands in for SQL Server: turns the T-SQL the service sends into MariaDB SQL. Only what the
// queries in src/ need:
//   - table hints WITH (NOLOCK) are dropped;
//   - a select item  name = expr  becomes  expr AS `name`  (select lists in derived tables,
//     subqueries and unions alike; items split on commas outside parentheses);
//   - isnull(a, b) becomes ifnull(a, b);
//   - the dbo. schema prefix is dropped;
//   - table names are matched case-insensitively to the database's tables (MariaDB's are
//     case-sensitive on Linux, SQL Server's are not);
//   - a date written day first, 'dd-MM-yyyy' or 'dd/MM/yyyy', becomes 'yyyy-MM-dd', as the back
//     office's SQL Server reads it (DATEFORMAT dmy); 'yyyy-MM-dd' stays as it is.
// @parameters stay as they are; MySqlCommand binds them, their values' day-first dates turned the
// same way (DayFirstDate).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal enum TokenKind { Space, Word, String, Symbol }

    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;

        public Token(TokenKind kind, string text) { Kind = kind; Text = text; }

        public bool Is(string word) { return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsSymbol(string s) { return Kind == TokenKind.Symbol && Text == s; }
    }

    internal static class TSqlTranslator
    {
        public static string Translate(string tsql, IList<string> tables)
        {
            var tokens = Tokenize(tsql);
            tokens = DropHintsAndSchema(tokens);
            var byLower = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var t in tables) byLower[t] = t;
            for (int i = 0; i < tokens.Count; i++)
            {
                var t = tokens[i];
                if (t.Is("isnull")) tokens[i] = new Token(TokenKind.Word, "ifnull");
                else if (t.Kind == TokenKind.Word && byLower.ContainsKey(t.Text)) tokens[i] = new Token(TokenKind.Word, byLower[t.Text]);
                else if (t.Kind == TokenKind.String) tokens[i] = new Token(TokenKind.String, DayFirstDate(t.Text));
            }
            var output = new StringBuilder();
            foreach (var t in RewriteSelectLists(tokens)) output.Append(t.Text);
            return output.ToString();
        }

        /// <summary>dd-MM-yyyy or dd/MM/yyyy, alone or in quotes, as yyyy-MM-dd; any other text as it is.</summary>
        public static string DayFirstDate(string text)
        {
            return Regex.Replace(text, @"^('?)(\d{2})[-/](\d{2})[-/](\d{4})('?)$", "$1$4-$3-$2$5");
        }

        // ---- Tokens -----------------------------------------------------------------------

        /// <summary>Runs of white space, words (names, numbers, @parameters), 'strings' and single symbols.</summary>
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
                else if (c == '\'')
                {
                    // Kept as written: MariaDB reads 'it''s' as T-SQL does (here as two strings side by side).
                    int close = s.IndexOf('\'', i + 1);
                    i = close < 0 ? s.Length : close + 1;
                    tokens.Add(new Token(TokenKind.String, s.Substring(start, i - start)));
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@')
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    tokens.Add(new Token(TokenKind.Word, s.Substring(start, i - start)));
                }
                else
                {
                    i++;
                    tokens.Add(new Token(TokenKind.Symbol, s.Substring(start, 1)));
                }
            }
            return tokens;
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

                // Every select list of the service's queries runs to its FROM; items are split on
                // commas outside parentheses.
                int end = i, depth = 0;
                var items = new List<List<Token>> { new List<Token>() };
                for (; end < tokens.Count; end++)
                {
                    var t = tokens[end];
                    if (depth == 0)
                    {
                        if (t.Is("from")) break;
                        if (t.IsSymbol(",")) { items.Add(new List<Token>()); continue; }
                    }
                    if (t.IsSymbol("(")) depth++;
                    else if (t.IsSymbol(")")) depth--;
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

        /// <summary>name = expr becomes expr AS `name`.</summary>
        private static List<Token> RewriteItem(List<Token> item)
        {
            int at = NextSignificant(item, 0);
            int eq = NextSignificant(item, at + 1);
            if (eq >= item.Count || item[at].Kind != TokenKind.Word || !item[eq].IsSymbol("=")) return item;

            var expr = item.Skip(eq + 1).ToList();
            while (expr.Count > 0 && expr[expr.Count - 1].Kind == TokenKind.Space) expr.RemoveAt(expr.Count - 1);
            var result = new List<Token> { new Token(TokenKind.Space, " ") };
            result.AddRange(expr);
            result.Add(new Token(TokenKind.Word, " AS `" + item[at].Text + "` "));
            return result;
        }
    }
}
