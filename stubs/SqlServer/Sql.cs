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
//                                                        code column; numeric columns still match).
//                                                        Limit: every such number is quoted, so on an
//                                                        untyped expression column (computed in a view or
//                                                        subquery) "mnlamt = 0" never matches; write
//                                                        "mnlamt = +0" or "0 = mnlamt" there.
//   sys.tables              -> the catalog's user tables (a subquery with one column "name"), so
//                              "select name from sys.tables" lists what a book holds
//   create database X       -> makes X.db (error 1801 when X exists)
//   use X                   -> switches catalog, with its ENVCHANGE (error 911 when X is unknown)
//   set ...                 -> accepted and ignored (to the end of its line)
// "use", "create database" and "set" may also end at a line end instead of ';'.
//
// Procedures (a batch of its own, as in T-SQL):
//   create [or alter] procedure name @a varchar(20), @b nvarchar(30) output as
//       <SQLite statements separated by ';', using the parameters as @a, @b>
//   "create procedure" fails (error 2714) when the name exists; "create or alter" replaces it.
//   They are kept in the catalog's table sysprocedures (name, params, body), which "sys.tables"
//   leaves out; the declared parameters are kept as text only.
//   A call (RPC by the plain name) binds the parameters sent (int, varchar, nvarchar up to 8000
//   bytes), by the names sent; a parameter the body uses must be sent. The statements run in one
//   transaction; no result sets are sent. The columns of the last statement's first row set the
//   output parameters of the same names (a column "billno" sets @billno; outputs not set keep
//   what was sent); the return status is 0. A failing statement rolls back and answers with an
//   ERROR token.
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
        static readonly Regex ProcDef = new Regex(@"^(?:\s|--[^\n]*|/\*.*?\*/)*create(\s+or\s+alter)?\s+proc(?:edure)?\s+(\w+)(.*?)\bas\b(.*)$", CI);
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

        /// <summary>Switches to a catalog and tells the client with an ENVCHANGE.</summary>
        void Use(string name)
        {
            string found = FindCatalog(name);
            if (found == null)
                throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            var c = new SqliteConnection("Data Source=" + Path.Combine(Program.DataDir, found + ".db"));
            try
            {
                c.Open();
            }
            catch
            {
                c.Dispose();
                throw;
            }
            if (db != null)
                db.Dispose();
            db = c;
            EnvChange(1, found, catalog);
            catalog = found;
            Exec("pragma busy_timeout = 30000");
        }

        SqliteCommand Command(string sql, Dictionary<string, object> prms = null)
        {
            var cmd = new SqliteCommand(sql, db);
            foreach (var p in prms ?? new Dictionary<string, object>())
                cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
            return cmd;
        }

        void Exec(string sql, Dictionary<string, object> prms = null)
        {
            using (var cmd = Command(sql, prms))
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
                        Use(m.Groups[1].Value);
                    else if (m.Groups[2].Success)
                    {
                        try
                        {
                            // CreateNew fails when the file exists, so of two sessions only one succeeds
                            if (FindCatalog(m.Groups[2].Value) != null)
                                throw new IOException();
                            new FileStream(Path.Combine(Program.DataDir, m.Groups[2].Value + ".db"), FileMode.CreateNew).Close();
                        }
                        catch (IOException)
                        {
                            throw new SqlError(1801, "Database '" + m.Groups[2].Value + "' already exists. Choose a different database name.");
                        }
                    }
                    if (send)
                        Done(token, 0x01, 0);
                }
                if (s.Trim().Length == 0)
                    continue;
                using (SqliteCommand cmd = Command(Translate(s), prms))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    if (r.FieldCount > 0 && send)
                        SendRows(r, token);
                    else if (r.FieldCount > 0 && r.Read())
                    {
                        last = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < r.FieldCount; i++)
                            last[r.GetName(i)] = r.GetValue(i);
                    }
                    else if (send && Regex.IsMatch(s, @"^\s*(insert|update|delete|replace)\b", CI))
                        Done(token, 0x11, Math.Max(0, r.RecordsAffected));
                    else if (send)
                        Done(token, 0x01, 0);
                }
            }
            return last;
        }

        /// <summary>Keeps a "create [or alter] procedure" batch in sysprocedures; false for other batches.</summary>
        bool DefineProc(string text)
        {
            Match m = ProcDef.Match(text);
            if (!m.Success)
                return false;
            string name = m.Groups[2].Value;
            Exec("create table if not exists sysprocedures (name varchar(128) primary key collate nocase, params text, body text)");
            if (!m.Groups[1].Success && FindProc(name) != null)
                throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            Exec("insert or replace into sysprocedures values (@n, @p, @b)", new Dictionary<string, object> { { "@n", name }, { "@p", m.Groups[3].Value.Trim() }, { "@b", m.Groups[4].Value } });
            Done(0xFD, 0, 0);
            return true;
        }

        /// <summary>A procedure's body; null when it is not defined.</summary>
        string FindProc(string name)
        {
            try
            {
                using (SqliteCommand cmd = Command("select body from sysprocedures where name = @n", new Dictionary<string, object> { { "@n", name } }))
                    return cmd.ExecuteScalar() as string;
            }
            catch (SqliteException)
            {
                return null;
            }
        }

        void Call(string name, List<Param> sent)
        {
            var prms = new Dictionary<string, object>();
            bool text = name == "sp_executesql";
            for (int i = text ? 2 : 0; i < sent.Count; i++)
                prms[sent[i].Name] = sent[i].Value;
            if (text)
            {
                Run(sent.Count > 0 ? (string)sent[0].Value : "", prms, 0xFF, true);
                SendOutputs(0, sent, null);
                return;
            }
            string body = FindProc(name);
            if (body == null)
                throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            Dictionary<string, object> row;
            Exec("begin immediate");
            try
            {
                row = Run(body, prms, 0xFF, false);
                Exec("commit");
            }
            catch
            {
                Exec("rollback");
                throw;
            }
            SendOutputs(0, sent, row);
        }
    }
}
