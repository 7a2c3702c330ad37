// Stand-in for SQL Server's T-SQL dialect: turns the T-SQL that the DACs send into MariaDB SQL
// (run with sql_mode MSSQL,NO_BACKSLASH_ESCAPES). Only the constructs that the DACs use are rewritten.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSqlRewriter
    {
        private static readonly string[] StatementWords = { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "ELSE", "OPEN", "EXEC" };
        private static readonly string[] DateFormats = { "M/d/yyyy H:mm:ss", "M/d/yyyy h:mm:ss tt" };

        public static string Rewrite(string sql)
        {
            // The symmetric key that the batch opens is the password of AES_DECRYPT.
            Match open = Regex.Match(sql, @"\bOPEN\s+SYMMETRIC\s+KEY\s+(\w+)", RegexOptions.IgnoreCase);
            string key = open.Success ? "'" + open.Groups[1].Value + "'" : null;
            List<string> parts = Split(sql);
            List<string> statements = new List<string>();
            for (int i = 0; i < parts.Count; i++)
            {
                string word = FirstWord(parts[i]);
                if (word == "OPEN")
                {
                    // SQL Server keeps an opened key until CLOSE or the session ends; here OPEN is
                    // dropped, and its key name applies only within the same batch.
                    continue;
                }
                if (word == "IF" && i + 1 < parts.Count)
                {
                    string block = "BEGIN NOT ATOMIC " + Expressions(parts[i], key) + " THEN " + Statement(parts[++i], key) + ";";
                    if (i + 2 < parts.Count && FirstWord(parts[i + 1]) == "ELSE")
                    {
                        block += " ELSE " + Statement(parts[i + 2], key) + ";";
                        i += 2;
                    }
                    statements.Add(block + " END IF; END");
                }
                else
                {
                    statements.Add(Statement(parts[i], key));
                }
            }
            string result = string.Join(";\n", statements);
            // NOLOCK hints are removed, so MariaDB reads at its own isolation level rather than
            // the uncommitted reads that NOLOCK gives on SQL Server.
            result = Regex.Replace(result, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            return Regex.Replace(result, @"\bCOLLATE\s+SQL_Latin1_General_CP1_CS_AS\b", "COLLATE utf8mb4_bin", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Cuts the batch where a statement begins: at a ';' or a statement keyword outside
        /// brackets, quotes and CASE...END, but not at a SELECT that follows UNION.
        /// </summary>
        private static List<string> Split(string sql)
        {
            List<string> parts = new List<string>();
            int depth = 0, cases = 0, start = 0;
            string previous = "";
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '[')
                {
                    i = End(sql, i);
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (c == ';' && depth == 0)
                {
                    AddPart(parts, sql.Substring(start, i - start));
                    start = i + 1;
                }
                else if (IsWordChar(sql[i]))
                {
                    int end = WordEnd(sql, i);
                    string word = sql.Substring(i, end - i).ToUpperInvariant();
                    if (depth == 0 && word == "CASE")
                    {
                        cases++;
                    }
                    else if (depth == 0 && word == "END" && cases > 0)
                    {
                        cases--;
                    }
                    else if (depth == 0 && Array.IndexOf(StatementWords, word) >= 0
                        && !(word == "SELECT" && (previous == "UNION" || previous == "ALL"))
                        && !(word == "ELSE" && cases > 0))
                    {
                        AddPart(parts, sql.Substring(start, i - start));
                        start = i;
                    }
                    previous = word;
                    i = end - 1;
                }
            }
            AddPart(parts, sql.Substring(start));
            return parts;
        }

        private static string Statement(string text, string key)
        {
            string sql = Expressions(text, key).Trim();
            Match top = Regex.Match(sql, @"^SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                // Only a TOP n right after the leading SELECT becomes LIMIT; TOP (n), or a TOP
                // inside a subquery, stays as written.
                return "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            Match exec = Regex.Match(sql, @"^EXEC\s+(\S+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (exec.Success)
            {
                // Arguments are copied into CALL as written, so named arguments such as @p = 1 are
                // not bound by name as SQL Server would bind them.
                return "CALL " + exec.Groups[1].Value + "(" + exec.Groups[2].Value + ")";
            }
            return sql;
        }

        /// <summary>
        /// Rewrites the functions, literals and names of one statement; the arguments of every
        /// call are rewritten first.
        /// </summary>
        private static string Expressions(string text, string key)
        {
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'' || c == '[')
                {
                    int end = End(text, i);
                    string token = text.Substring(i, end - i + 1);
                    if (c == '\'')
                    {
                        sql.Append(Literal(token));
                    }
                    else if (token.Equals("[dbo]", StringComparison.OrdinalIgnoreCase) && end + 1 < text.Length && text[end + 1] == '.')
                    {
                        end++;
                    }
                    else
                    {
                        sql.Append(token);
                    }
                    i = end;
                }
                else if (char.IsDigit(c))
                {
                    // SQL Server reads "5where" as 5 and where.
                    int end = i;
                    while (end < text.Length && (char.IsDigit(text[end]) || text[end] == '.'))
                    {
                        end++;
                    }
                    sql.Append(text, i, end - i);
                    if (end < text.Length && char.IsLetter(text[end]))
                    {
                        sql.Append(' ');
                    }
                    i = end - 1;
                }
                else if (IsWordChar(c))
                {
                    int end = WordEnd(text, i);
                    string word = text.Substring(i, end - i);
                    int open = end;
                    while (open < text.Length && char.IsWhiteSpace(text[open]))
                    {
                        open++;
                    }
                    if (word.Equals("N", StringComparison.OrdinalIgnoreCase) && end < text.Length && text[end] == '\'')
                    {
                        i = end - 1;
                    }
                    else if (word.Equals("dbo", StringComparison.OrdinalIgnoreCase) && end < text.Length && text[end] == '.')
                    {
                        i = end;
                    }
                    else if (open < text.Length && text[open] == '(')
                    {
                        int close = End(text, open);
                        List<string> args = Arguments(text.Substring(open + 1, close - open - 1), key);
                        sql.Append(Function(word.ToUpperInvariant(), args, key) ?? word + "(" + string.Join(",", args) + ")");
                        i = close;
                    }
                    else
                    {
                        sql.Append(word);
                        i = end - 1;
                    }
                }
                else
                {
                    sql.Append(c);
                }
            }
            return sql.ToString();
        }

        private static string Function(string name, List<string> args, string key)
        {
            switch (name)
            {
                case "GETDATE":
                    return "NOW()";
                case "SCOPE_IDENTITY":
                    return "LAST_INSERT_ID()";
                case "KEY_GUID":
                    return args[0].Trim();
                case "ENCRYPTBYKEY":
                    // EncryptByKey uses the opened key's material and a random IV, so equal texts
                    // encrypt differently; this AES_ENCRYPT is deterministic, and its password is
                    // the KEY_GUID argument, the quoted key name.
                    return "AES_ENCRYPT(" + args[1].Trim() + ", " + args[0].Trim() + ")";
                // SQL Server picks the key from the GUID stored in the ciphertext; here the key
                // name opened in this batch is always the password.
                case "DECRYPTBYKEY":
                    // Without an opened key SQL Server decrypts to NULL.
                    return key == null ? "NULL" : "AES_DECRYPT(" + args[0].Trim() + ", " + key + ")";
                case "CONVERT":
                    // Only varchar targets are rewritten, and only style 120 is honoured; other
                    // styles give a plain CAST. Unlike SQL Server, varchar without a length is not
                    // cut to 30 characters.
                    Match type = Regex.Match(args[0].Trim(), @"^varchar(\((\d+)\))?$", RegexOptions.IgnoreCase);
                    if (!type.Success)
                    {
                        return null;
                    }
                    string value = args.Count > 2 && args[2].Trim() == "120"
                        ? "DATE_FORMAT(" + args[1].Trim() + ", '%Y-%m-%d %H:%i:%s')"
                        : "CAST(" + args[1].Trim() + " AS CHAR)";
                    return type.Groups[2].Success ? "LEFT(" + value + ", " + type.Groups[2].Value + ")" : value;
                case "DATEDIFF":
                    // SQL Server counts the minute boundaries crossed.
                    if (!args[0].Trim().Equals("minute", StringComparison.OrdinalIgnoreCase))
                    {
                        // Other dateparts keep a three-argument DATEDIFF, which MariaDB's
                        // two-argument DATEDIFF rejects.
                        return null;
                    }
                    return "TIMESTAMPDIFF(MINUTE, DATE_FORMAT(" + args[1].Trim() + ", '%Y-%m-%d %H:%i:00'), DATE_FORMAT(" + args[2].Trim() + ", '%Y-%m-%d %H:%i:00'))";
                case "SPLIT":
                    return "JSON_TABLE(CONCAT('[\"', REPLACE(" + args[0].Trim() + ", " + args[1].Trim() + ", '\",\"'), '\"]'), '$[*]' COLUMNS(value VARCHAR(4000) PATH '$')) AS split_parts";
                default:
                    return null;
            }
        }

        private static List<string> Arguments(string text, string key)
        {
            List<string> args = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'' || text[i] == '[')
                {
                    i = End(text, i);
                }
                else if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')')
                {
                    depth--;
                }
                else if (text[i] == ',' && depth == 0)
                {
                    args.Add(Expressions(text.Substring(start, i - start), key));
                    start = i + 1;
                }
            }
            args.Add(Expressions(text.Substring(start), key));
            return args;
        }

        /// <summary>
        /// DateTime.Now as the invariant or en-US culture prints it becomes the text that MariaDB reads.
        /// 'True' and 'False', exactly as .NET prints a bool, become 1 and 0, as SQL Server
        /// converts them for a bit column.
        /// </summary>
        private static string Literal(string literal)
        {
            if (literal == "'True'")
            {
                // Any literal that is exactly 'True' or 'False' changes, even one meant for a text
                // column, where SQL Server keeps the string.
                return "1";
            }
            if (literal == "'False'")
            {
                return "0";
            }
            DateTime date;
            if (literal.Length > 1 && DateTime.TryParseExact(literal.Substring(1, literal.Length - 2), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            return literal;
        }

        /// <summary>
        /// The index of what closes the quote, bracket or parenthesis at i.
        /// </summary>
        private static int End(string text, int i)
        {
            char open = text[i];
            int depth = 0;
            for (int j = i + 1; j < text.Length; j++)
            {
                if (open == '\'' && text[j] == '\'')
                {
                    if (j + 1 < text.Length && text[j + 1] == '\'')
                    {
                        j++;
                    }
                    else
                    {
                        return j;
                    }
                }
                else if (open == '[' && text[j] == ']')
                {
                    return j;
                }
                else if (open == '(' && (text[j] == '\'' || text[j] == '['))
                {
                    j = End(text, j);
                }
                else if (open == '(' && text[j] == '(')
                {
                    depth++;
                }
                else if (open == '(' && text[j] == ')' && depth-- == 0)
                {
                    return j;
                }
            }
            return text.Length - 1;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#';
        }

        private static int WordEnd(string text, int i)
        {
            while (i < text.Length && IsWordChar(text[i]))
            {
                i++;
            }
            return i;
        }

        private static string FirstWord(string part)
        {
            string text = part.TrimStart();
            return text.Substring(0, WordEnd(text, 0)).ToUpperInvariant();
        }

        private static void AddPart(List<string> parts, string part)
        {
            if (part.Trim().Length > 0)
            {
                parts.Add(part);
            }
        }
    }
}
