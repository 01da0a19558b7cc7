// Stand-in for Microsoft SQL Server: a TDS 7.4 server on 127.0.0.1 that keeps each catalog in a
// SQLite file and runs the SQL there (see Sql.cs for the SQL translation and the procedures).
// Usage: mono SqlServer.exe <port> <datafolder> <user> <password>
// Port 0 takes a free port; the port in use is printed as "listening on <port>" once ready.
// This file holds the wire protocol: PRELOGIN (no encryption), LOGIN7 (the one SQL login, needed
// before anything else), SQL batches, RPC calls, attention and the reply tokens; each connection
// runs on its own thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    static class Program
    {
        public static string DataDir, User, Password;

        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe <port> <datafolder> <user> <password>");
                return 2;
            }
            DataDir = Path.GetFullPath(args[1]);
            User = args[2];
            Password = args[3];
            Directory.CreateDirectory(DataDir);
            // Listens only on the loopback address, so only clients on the same machine can
            // connect, unlike SQL Server, which can accept connections on any configured
            // interface.
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on " + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var thread = new Thread(() => new Session(client).Run());
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }

    /// <summary>An error sent to the client as an ERROR token.</summary>
    class SqlError : Exception
    {
        public int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>A parameter of an RPC call: its name, status, raw TYPE_INFO and value.</summary>
    class Param
    {
        public string Name;
        public byte Status;
        public byte[] TypeInfo;
        public object Value;
    }

    partial class Session
    {
        // Latin1_General (LCID 0x0409, code page 1252), case-insensitive, accent-sensitive
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        // VARCHAR text: one byte per character, '?' for characters above 255
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        TcpClient client;
        NetworkStream net;
        int packetSize = 4096;
        MemoryStream reply = new MemoryStream();
        BinaryWriter w;
        long donePos = -1;
        string login;

        public Session(TcpClient c)
        {
            client = c;
            w = new BinaryWriter(reply);
        }

        public void Run()
        {
            try
            {
                net = client.GetStream();
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null)
                        break;
                    // RESETCONNECTION: a pooled connection taken again goes back to its login catalog
                    if ((status & 0x08) != 0 && login != null)
                        Use(login);
                    // Requests are answered one at a time on this thread, so an attention only
                    // gets a DONE with the attention flag and cancels nothing, where SQL Server
                    // stops the running request. A reset connection here only returns to the login
                    // catalog, while SQL Server also resets the rest of the session state.
                    if (type == 0x12)
                        PreLogin();
                    else if (type == 0x10)
                    {
                        if (!Login(msg))
                            break;
                    }
                    else if (login == null)
                        break;
                    else if (type == 0x01)
                        Batch(msg);
                    else if (type == 0x03)
                        Rpc(msg);
                    else if (type == 0x06)
                        Done(0xFD, 0x20, 0);
                    else
                    {
                        // Other request types, such as bulk load or transaction manager requests,
                        // get error 50000 here, whereas SQL Server handles them.
                        Error(50000, 16, "Request type " + type + " is not supported.", "");
                        Done(0xFD, 0x02, 0);
                    }
                    Flush();
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                if (db != null)
                    db.Dispose();
                client.Close();
            }
        }

        bool ReadFull(byte[] buf)
        {
            for (int got = 0, n; got < buf.Length; got += n)
                if ((n = net.Read(buf, got, buf.Length - got)) <= 0)
                    return false;
            return true;
        }

        /// <summary>Reads one message, joining its packets; null when the client has gone.</summary>
        byte[] ReadMessage(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            var head = new byte[8];
            type = status = 0;
            while (true)
            {
                if (!ReadFull(head))
                    return null;
                type = head[0];
                status |= head[1];
                var body = new byte[((head[2] << 8) | head[3]) - 8];
                if (!ReadFull(body))
                    return null;
                ms.Write(body, 0, body.Length);
                if ((head[1] & 0x01) != 0)
                    return ms.ToArray();
            }
        }

        /// <summary>Sends the reply tokens gathered so far, split into packets of the packet size.</summary>
        void Flush()
        {
            byte[] data = reply.ToArray();
            int max = packetSize - 8, id = 1;
            for (int off = 0; off < data.Length || off == 0; off += max, id++)
            {
                int len = Math.Min(max, data.Length - off);
                bool last = off + len >= data.Length;
                var packet = new byte[len + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((len + 8) >> 8);
                packet[3] = (byte)(len + 8);
                // Only the packet number is filled in; the SPID bytes stay zero, where SQL Server
                // puts the session id there.
                packet[6] = (byte)id;
                Array.Copy(data, off, packet, 8, len);
                net.Write(packet, 0, packet.Length);
                if (last)
                    break;
            }
            reply.SetLength(0);
            donePos = -1;
        }

        /// <summary>
        /// ENCRYPTION is always answered as not supported, so no TLS is set up, while SQL Server
        /// can negotiate or require encryption.
        /// </summary>
        void PreLogin()
        {
            // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS = off
            byte[] data = { 15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0, 0, 0, 0, 0x00 };
            int[] lens = { 6, 1, 1, 4, 1 };
            int off = lens.Length * 5 + 1;
            for (int i = 0; i < lens.Length; i++)
            {
                reply.Write(new byte[] { (byte)i, (byte)(off >> 8), (byte)off, 0, (byte)lens[i] }, 0, 5);
                off += lens[i];
            }
            reply.WriteByte(0xFF);
            reply.Write(data, 0, data.Length);
        }

        static int U16(byte[] m, int p)
        {
            return m[p] | (m[p + 1] << 8);
        }

        static string LoginText(byte[] m, int at)
        {
            return Encoding.Unicode.GetString(m, U16(m, at), U16(m, at + 2) * 2);
        }

        bool Login(byte[] m)
        {
            int size = BitConverter.ToInt32(m, 8);
            packetSize = size >= 512 && size <= 32767 ? size : 4096;
            string user = LoginText(m, 40), cat = LoginText(m, 68);
            var pass = new byte[U16(m, 46) * 2];
            for (int i = 0; i < pass.Length; i++)
            {
                int b = m[U16(m, 44) + i] ^ 0xA5;
                pass[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            string error = null;
            int number = 18456;
            // Only the single login given on the command line is accepted, the user name compared
            // without case and the password exactly; SQL Server checks against its own logins and
            // can also use Windows authentication.
            if (!string.Equals(user, Program.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pass) != Program.Password)
                error = "Login failed for user '" + user + "'.";
            else
            {
                if (cat == "")
                    cat = "master";
                try
                {
                    Use(cat);
                }
                catch (SqlError)
                {
                    number = 4060;
                    error = "Cannot open database \"" + cat + "\" requested by the login. The login failed.";
                }
            }
            if (error != null)
            {
                Error(number, 14, error, "");
                Done(0xFD, 0x02, 0);
                Flush();
                return false;
            }
            login = catalog;
            Token(0xE3, b =>
            {
                b.Write((byte)7);
                b.Write((byte)5);
                b.Write(Collation);
                b.Write((byte)0);
            });
            EnvChange(4, packetSize.ToString(), "4096");
            Token(0xAD, b =>
            {
                b.Write((byte)1);
                b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(b, "SqlServer stand-in");
                b.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            Done(0xFD, 0, 0);
            return true;
        }

        /// <summary>A B_VARCHAR: null is empty, names are cut to 128 characters (the identifier limit).</summary>
        static void BVarChar(BinaryWriter b, string s)
        {
            s = s ?? "";
            s = s.Length > 128 ? s.Substring(0, 128) : s;
            b.Write((byte)s.Length);
            b.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>Writes a token whose body is preceded by its two-byte length.</summary>
        void Token(byte token, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            body(new BinaryWriter(ms));
            w.Write(token);
            w.Write((ushort)ms.Length);
            w.Write(ms.ToArray());
        }

        void EnvChange(byte type, string now, string old)
        {
            Token(0xE3, b =>
            {
                b.Write(type);
                BVarChar(b, now);
                BVarChar(b, old);
            });
        }

        void Error(int number, byte cls, string message, string proc)
        {
            Token(0xAA, b =>
            {
                b.Write(number);
                b.Write((byte)1);
                b.Write(cls);
                b.Write((ushort)message.Length);
                b.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(b, "SqlServer");
                BVarChar(b, proc);
                // The line number is always 1 and the server name is fixed, whereas SQL Server
                // reports the line of the failing statement and its own instance name.
                b.Write(1);
            });
        }

        /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); remembers where its status is.</summary>
        void Done(byte token, int status, long count, int cmd = 0)
        {
            w.Write(token);
            donePos = reply.Position;
            w.Write((ushort)status);
            w.Write((ushort)cmd);
            w.Write(count);
        }

        /// <summary>Clears DONE_MORE in the last DONE written, which ends the reply.</summary>
        void EndReply()
        {
            if (donePos >= 0)
                reply.GetBuffer()[donePos] &= 0xFE;
        }

        /// <summary>Skips the ALL_HEADERS block that starts every batch and RPC.</summary>
        static int Headers(byte[] m)
        {
            int len = BitConverter.ToInt32(m, 0);
            return len >= 4 && len < m.Length ? len : 0;
        }

        void Batch(byte[] m)
        {
            int p = Headers(m);
            string text = Encoding.Unicode.GetString(m, p, m.Length - p);
            try
            {
                if (!DefineProc(text))
                    Run(text, new Dictionary<string, object>(), 0xFD, true);
            }
            catch (Exception ex)
            {
                Fail(ex, 0xFD, "");
            }
            if (donePos < 0)
                Done(0xFD, 0, 0);
            EndReply();
        }

        void Fail(Exception ex, byte token, string proc)
        {
            var se = ex as SqlError;
            string msg = ex.Message;
            if (ex is SqliteException)
                msg = msg.Substring(msg.IndexOf('\n') + 1).Trim();
            Error(se != null ? se.Number : 50000, 16, msg, proc);
            Done(token, 0x02, 0);
        }

        void Rpc(byte[] m)
        {
            int p = Headers(m), len = U16(m, p);
            string name;
            p += 2;
            if (len == 0xFFFF)
            {
                // Procedure ids other than 10 become names such as "#12", which Call then looks up
                // in sysprocedures and does not find, so they fail with error 2812, while SQL
                // Server runs them as built-in procedures.
                name = U16(m, p) == 10 ? "sp_executesql" : "#" + U16(m, p);
                p += 2;
            }
            else
            {
                name = Encoding.Unicode.GetString(m, p, len * 2);
                p += len * 2;
            }
            p += 2;
            var prms = new List<Param>();
            try
            {
                while (p < m.Length && m[p] != 0xFF)
                    prms.Add(ReadParam(m, ref p));
                Call(name, prms);
            }
            catch (Exception ex)
            {
                Fail(ex, 0xFE, name);
            }
            EndReply();
        }

        /// <summary>Reads one parameter: INTN, or VARCHAR/NVARCHAR of up to 8000 bytes.</summary>
        Param ReadParam(byte[] m, ref int p)
        {
            var prm = new Param();
            prm.Name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
            p += 1 + m[p] * 2;
            prm.Status = m[p++];
            byte type = m[p];
            if (type == 0x26)
            {
                prm.TypeInfo = Slice(m, p, 2);
                int n = m[p + 2];
                p += 3;
                if (n > 0)
                    prm.Value = n == 4 ? BitConverter.ToInt32(m, p) : BitConverter.ToInt64(m, p);
                p += n;
                return prm;
            }
            // Only INTN, VARCHAR and NVARCHAR parameters are read. Any other type, or a max-length
            // type (0xFFFF), fails the whole call with error 8016, where SQL Server accepts every
            // parameter type.
            if ((type != 0xA7 && type != 0xE7) || U16(m, p + 1) == 0xFFFF)
                throw new SqlError(8016, "Parameter " + prm.Name + " has a type (0x" + type.ToString("X2") + ") this server does not take.");
            prm.TypeInfo = Slice(m, p, 8);
            int len = U16(m, p + 8);
            p += 10;
            if (len != 0xFFFF)
            {
                prm.Value = (type == 0xE7 ? Encoding.Unicode : Latin1).GetString(m, p, len);
                p += len;
            }
            return prm;
        }

        static byte[] Slice(byte[] m, int p, int n)
        {
            var b = new byte[n];
            Array.Copy(m, p, b, 0, n);
            return b;
        }

        /// <summary>RETURNSTATUS, one RETURNVALUE per output parameter (echoing its type), DONEPROC.</summary>
        void SendOutputs(int status, List<Param> prms, Dictionary<string, object> row)
        {
            w.Write((byte)0x79);
            w.Write(status);
            for (int i = 0; i < prms.Count; i++)
            {
                Param prm = prms[i];
                if ((prm.Status & 0x01) == 0)
                    continue;
                object v = prm.Value;
                if (row != null && row.ContainsKey(prm.Name.TrimStart('@')))
                    v = row[prm.Name.TrimStart('@')];
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                BVarChar(w, prm.Name);
                w.Write((byte)0x01);
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(prm.TypeInfo);
                WriteValue(prm.TypeInfo[0], prm.TypeInfo.Length == 2 ? prm.TypeInfo[1] : U16(prm.TypeInfo, 1), v);
            }
            Done(0xFE, 0, 0);
        }

        /// <summary>
        /// Sends a result set: COLMETADATA, ROWs, DONE with the row count. Each column's type follows
        /// its values: integers INTN (4 or 8), any real FLTN 8, any text NVARCHAR; a column of NULLs
        /// only takes its declared type.
        /// </summary>
        void SendRows(SqliteDataReader r, byte token)
        {
            int n = r.FieldCount;
            var rows = new List<object[]>();
            while (r.Read())
            {
                var v = new object[n];
                r.GetValues(v);
                rows.Add(v);
            }
            var types = new byte[n];
            var sizes = new int[n];
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                int kind = 0;
                sizes[i] = 4;
                foreach (object[] row in rows)
                {
                    object v = row[i];
                    int k = v == null || v is DBNull ? 0 : v is long || v is int || v is short || v is byte || v is bool ? 1 : v is double || v is float || v is decimal ? 2 : 3;
                    kind = Math.Max(kind, k);
                    if (k == 1 && (Convert.ToInt64(v) > int.MaxValue || Convert.ToInt64(v) < int.MinValue))
                        sizes[i] = 8;
                    if (k == 3 && Text(v).Length > 4000)
                        sizes[i] = 0xFFFF;
                }
                if (kind == 0)
                {
                    string t = r.GetDataTypeName(i).ToUpperInvariant();
                    kind = t.Contains("INT") ? 1 : t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB") || t.Contains("NUM") || t.Contains("DEC") || t.Contains("MONEY") ? 2 : 3;
                }
                types[i] = kind == 1 ? (byte)0x26 : kind == 2 ? (byte)0x6D : (byte)0xE7;
                sizes[i] = kind == 2 ? 8 : kind == 3 && sizes[i] != 0xFFFF ? 8000 : sizes[i];
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(types[i]);
                if (kind == 3)
                {
                    w.Write((ushort)sizes[i]);
                    w.Write(Collation);
                }
                else
                    w.Write((byte)sizes[i]);
                BVarChar(w, r.GetName(i));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                    WriteValue(types[i], sizes[i], row[i]);
            }
            Done(token, 0x11, rows.Count, 0xC1);
        }

        /// <summary>
        /// One value of a type: INTN (4 or 8) or FLTN 8 as its length (0 for NULL) and bytes; VARCHAR or
        /// NVARCHAR as PLP when max is 0xFFFF, else a two-byte length (0xFFFF for NULL) and bytes.
        /// </summary>
        void WriteValue(byte type, int max, object v)
        {
            v = v is DBNull ? null : v;
            if (type < 0xA0)
            {
                w.Write((byte)(v == null ? 0 : max));
                if (v != null)
                    w.Write(type == 0x6D ? BitConverter.GetBytes(Convert.ToDouble(v)) : max == 4 ? BitConverter.GetBytes(Convert.ToInt32(v)) : BitConverter.GetBytes(Convert.ToInt64(v)));
                return;
            }
            byte[] data = v == null ? null : (type == 0xE7 ? Encoding.Unicode : Latin1).GetBytes(Text(v));
            if (max == 0xFFFF)
            {
                w.Write(data == null ? -1L : data.Length);
                if (data != null && data.Length > 0)
                {
                    w.Write(data.Length);
                    w.Write(data);
                }
                if (data != null)
                    w.Write(0);
            }
            else if (data == null)
                w.Write((ushort)0xFFFF);
            else
            {
                int n = Math.Min(data.Length, max);
                w.Write((ushort)n);
                w.Write(data, 0, n);
            }
        }

        static string Text(object v)
        {
            if (v is DateTime)
                return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
            if (v is byte[])
                return Encoding.UTF8.GetString((byte[])v);
            if (v is double)
                return ((double)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
