// Stand-in for Microsoft SQL Server: the SQL side. Each catalog is the SQLite file
// <datafolder>/<catalog>.db; "master" always exists (its file is made on first use).
//
// Batches: split into statements at ';' outside quotes ('..', "..", [..]); comments are dropped.
// A failing statement ends the batch with an ERROR token carrying SQLite's message.
// Translated from T-SQL, outside string literals, and nothing else:
//   select top N ...        -> select ... limit N       (top of the statement's own select only)
//   isnull(                 -> ifnull(
//   column = 0101           -> column = '0101'          (a bare number compared with '=' to a column
//                                                        is passed as text, as SQL Server converts the
//                                                        code column; numeric columns still match)
//   @Name                   -> @name                    (parameter names are case-insensitive)
//   sys.tables              -> the catalog's user tables (a subquery with one column "name"), so
//                              "select name from sys.tables" lists what a book holds
//   create database X       -> makes X.db (error 1801 when X exists)
//   use X                   -> switches catalog, with its ENVCHANGE (error 911 when X is unknown)
//   set ...                 -> accepted and ignored (to the end of its line)
// "use", "create database" and "set" may also end at a line end instead of ';'.
//
// Procedures (a batch of its own, as in T-SQL):
//   create procedure name @a varchar(20), @b nvarchar(30) = 'x', @c int output as
//       <SQLite statements separated by ';', using the parameters as @a, @b, @c>
//   "create procedure" fails (error 2714) when the name exists; "create or alter procedure" and
//   "alter procedure" create or replace it. They are kept in the catalog's table sysprocedures
//   (name, params, body), which "sys.tables" leaves out.
//   A call (RPC, by name, "dbo." and brackets allowed) binds every parameter by name: those sent,
//   then the declared ones not sent with their default (or NULL). The statements run in one
//   transaction; no result sets are sent. The columns of the last statement's first row set the
//   output parameters of the same names (a column "billno" or "@billno" sets @billno; outputs
//   not set keep what was sent); a column "return_value" sets the return status, otherwise it
//   is 0. A failing statement rolls back and answers with an ERROR token.
//   sp_executesql (what SqlClient sends for text with parameters) runs its text with its
//   parameters and sends the result sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    partial class Session
    {
        const RegexOptions CI = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        static readonly Regex Head = new Regex(@"^\s*(?:use\s+\[?(\w+)\]?|create\s+database\s+\[?(\w+)\]?|set\s[^\n]*)(?:\s*$|\s*\n)", CI);
        static readonly Regex ProcDef = new Regex(@"^(?:\s|--[^\n]*|/\*.*?\*/)*(create(?:\s+or\s+alter)?|alter)\s+proc(?:edure)?\s+([\w.\[\]]+)(.*?)\bas\b(.*)$", CI);
        const string Tables = "(select name from sqlite_master where type = 'table' and name not like 'sqlite%' and name <> 'sysprocedures')";
        SqliteConnection db;
        string catalog;

        /// <summary>Finds a catalog's file name (case-insensitive); null when there is none.</summary>
        static string FindCatalog(string name)
        {
            foreach (string f in Directory.GetFiles(Program.DataDir, "*.db"))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    return Path.GetFileNameWithoutExtension(f);
            if (!string.Equals(name, "master", StringComparison.OrdinalIgnoreCase))
                return null;
            File.Open(Path.Combine(Program.DataDir, "master.db"), FileMode.OpenOrCreate).Close();
            return "master";
        }

        void Use(string name)
        {
            string found = FindCatalog(name);
            if (found == null)
                throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            var c = new SqliteConnection("Data Source=" + Path.Combine(Program.DataDir, found + ".db"));
            c.Open();
            if (db != null)
                db.Dispose();
            db = c;
            catalog = found;
            Exec("pragma busy_timeout = 30000");
        }

        void Exec(string sql)
        {
            using (var cmd = new SqliteCommand(sql, db))
                cmd.ExecuteNonQuery();
        }

        /// <summary>Splits a batch into statements at ';' outside quotes, dropping comments.</summary>
        static List<string> Split(string sql)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            for (int i = 0; i <= sql.Length; i++)
            {
                char c = i < sql.Length ? sql[i] : ';';
                char next = i + 1 < sql.Length ? sql[i + 1] : ' ';
                if (c == '\'' || c == '"' || c == '[')
                {
                    int j = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                    j = j < 0 ? sql.Length - 1 : j;
                    sb.Append(sql, i, j - i + 1);
                    i = j;
                }
                else if (c == '-' && next == '-')
                {
                    int j = sql.IndexOf('\n', i);
                    i = (j < 0 ? sql.Length : j) - 1;
                }
                else if (c == '/' && next == '*')
                {
                    int j = sql.IndexOf("*/", i + 2);
                    i = j < 0 ? sql.Length - 1 : j + 1;
                    sb.Append(' ');
                }
                else if (c == ';')
                {
                    if (sb.ToString().Trim().Length > 0)
                        list.Add(sb.ToString());
                    sb.Clear();
                }
                else
                    sb.Append(c);
            }
            return list;
        }

        static string Translate(string s)
        {
            Match top = Regex.Match(s, @"^\s*select\s+top\s+(\d+)\s", CI);
            if (top.Success)
                s = "select " + s.Substring(top.Length) + " limit " + top.Groups[1].Value;
            string[] parts = Regex.Split(s, "('(?:[^']|'')*'|\"[^\"]*\"|\\[[^\\]]*\\])");
            for (int i = 0; i < parts.Length; i += 2)
            {
                string p = Regex.Replace(parts[i], @"\bisnull\s*\(", "ifnull(", CI);
                p = Regex.Replace(p, @"(?<![\w@.])((?:\w+\.)?[A-Za-z_]\w*\s*=\s*)(\d+(?:\.\d+)?)(?![\w.])", "$1'$2'");
                p = Regex.Replace(p, @"@\w+", m => m.Value.ToLowerInvariant());
                parts[i] = Regex.Replace(p, @"\bsys\.tables\b", Tables, CI);
            }
            return string.Join("", parts);
        }

        /// <summary>
        /// Runs the statements of a batch or a procedure body with the given parameters. When
        /// 'send', each statement's result set or row count goes to the client with 'token' (DONE
        /// or DONEINPROC). Returns the first row of the last statement, by column name.
        /// </summary>
        Dictionary<string, object> Run(string text, Dictionary<string, object> prms, byte token, bool send)
        {
            Dictionary<string, object> last = null;
            foreach (string stmt in Split(text))
            {
                string s = stmt;
                last = null;
                for (Match m; (m = Head.Match(s)).Success; s = s.Substring(m.Length))
                {
                    if (m.Groups[1].Success)
                    {
                        string old = catalog;
                        Use(m.Groups[1].Value);
                        EnvChange(1, catalog, old);
                    }
                    else if (m.Groups[2].Success)
                    {
                        if (FindCatalog(m.Groups[2].Value) != null)
                            throw new SqlError(1801, "Database '" + m.Groups[2].Value + "' already exists. Choose a different database name.");
                        File.Create(Path.Combine(Program.DataDir, m.Groups[2].Value + ".db")).Close();
                    }
                    if (send)
                        Done(token, 0x01, 0);
                }
                if (s.Trim().Length == 0)
                    continue;
                using (var cmd = new SqliteCommand(Translate(s), db))
                {
                    foreach (var p in prms)
                        cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
                    using (SqliteDataReader r = cmd.ExecuteReader())
                    {
                        if (r.FieldCount > 0 && send)
                            SendRows(r, token);
                        else if (r.FieldCount > 0 && r.Read())
                        {
                            last = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                            for (int i = 0; i < r.FieldCount; i++)
                                last[r.GetName(i).TrimStart('@')] = r.GetValue(i);
                        }
                        else if (send && Regex.IsMatch(s, @"^\s*(insert|update|delete|replace)\b", CI))
                            Done(token, 0x11, Math.Max(0, r.RecordsAffected));
                        else if (send)
                            Done(token, 0x01, 0);
                    }
                }
            }
            return last;
        }

        static string ProcName(string name)
        {
            name = name.Replace("[", "").Replace("]", "");
            return name.Substring(name.LastIndexOf('.') + 1);
        }

        /// <summary>Keeps a "create/alter procedure" batch in sysprocedures; false for other batches.</summary>
        bool DefineProc(string text)
        {
            Match m = ProcDef.Match(text);
            if (!m.Success)
                return false;
            string name = ProcName(m.Groups[2].Value);
            Exec("create table if not exists sysprocedures (name varchar(128) primary key collate nocase, params text, body text)");
            if (m.Groups[1].Value.ToLowerInvariant() == "create" && FindProc(name) != null)
                throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            using (var cmd = new SqliteCommand("insert or replace into sysprocedures values (@n, @p, @b)", db))
            {
                cmd.Parameters.Add(new SqliteParameter("@n", name));
                cmd.Parameters.Add(new SqliteParameter("@p", m.Groups[3].Value.Trim()));
                cmd.Parameters.Add(new SqliteParameter("@b", m.Groups[4].Value));
                cmd.ExecuteNonQuery();
            }
            Done(0xFD, 0, 0);
            return true;
        }

        /// <summary>A procedure's declared parameters and body; null when it is not defined.</summary>
        string[] FindProc(string name)
        {
            try
            {
                using (var cmd = new SqliteCommand("select params, body from sysprocedures where name = @n", db))
                {
                    cmd.Parameters.Add(new SqliteParameter("@n", name));
                    using (SqliteDataReader r = cmd.ExecuteReader())
                        return r.Read() ? new[] { r.GetString(0), r.GetString(1) } : null;
                }
            }
            catch (SqliteException)
            {
                return null;
            }
        }

        static object Literal(string s)
        {
            long l;
            double d;
            if (s.StartsWith("'"))
                return s.Substring(1, s.Length - 2).Replace("''", "'");
            if (long.TryParse(s, out l))
                return l;
            if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                return d;
            return null;
        }

        void Call(string name, List<Param> sent)
        {
            var prms = new Dictionary<string, object>();
            if (name == "sp_executesql")
            {
                for (int i = 2; i < sent.Count; i++)
                    prms[sent[i].Name.ToLowerInvariant()] = sent[i].Value;
                Run(sent.Count > 0 ? (string)sent[0].Value : "", prms, 0xFF, true);
                SendOutputs(0, sent, null);
                return;
            }
            name = ProcName(name);
            string[] proc = FindProc(name);
            if (proc == null)
                throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            foreach (Match d in Regex.Matches(proc[0], @"(@\w+)\s+\w+(?:\s*\([^)]*\))?(?:\s*=\s*('(?:[^']|'')*'|[-\w.]+))?", CI))
                prms[d.Groups[1].Value.ToLowerInvariant()] = d.Groups[2].Success ? Literal(d.Groups[2].Value) : null;
            foreach (Param p in sent)
                prms[p.Name.ToLowerInvariant()] = p.Value;
            Dictionary<string, object> row;
            Exec("begin immediate");
            try
            {
                row = Run(proc[1], prms, 0xFF, false);
                Exec("commit");
            }
            catch
            {
                Exec("rollback");
                throw;
            }
            object status;
            SendOutputs(row != null && row.TryGetValue("return_value", out status) ? Convert.ToInt32(status) : 0, sent, row);
        }
    }
}
