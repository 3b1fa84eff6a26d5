// Stands in for SQL Server: one client connection. PRELOGIN, LOGIN7, SQL batches and RPC calls of
// sp_executesql; every statement goes, translated, to a MariaDB connection opened with the
// login's database, user and password.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using MySql.Data.MySqlClient;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        private readonly TcpClient client;
        private readonly int id;
        private TdsChannel channel;
        private MySqlConnection maria;

        public TdsSession(TcpClient client, int id)
        {
            this.client = client;
            this.id = id;
        }

        public void Run()
        {
            try
            {
                client.NoDelay = true;
                channel = new TdsChannel(client.GetStream());
                while (true)
                {
                    TdsMessage message = channel.Read();
                    if (message == null) break;
                    Handle(message);
                }
            }
            catch (Exception e)
            {
                Program.Log("connection " + id + ": " + e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                if (maria != null) maria.Dispose();
                client.Close();
            }
        }

        private void Handle(TdsMessage message)
        {
            switch (message.Type)
            {
                case PacketType.PreLogin: PreLogin(); break;
                case PacketType.Login7: Login(message.Data); break;
                case PacketType.SqlBatch: SqlBatch(message.Data); break;
                case PacketType.Rpc: Rpc(message.Data); break;
                // Attention (cancel) and transaction-manager requests end up here and close the
                // connection, unlike SQL Server, which handles both.
                default: throw new NotSupportedException("TDS packet type 0x" + message.Type.ToString("X2") + " is not handled by the SQL Server stand-in");
            }
        }

        private void Reply(TdsWriter w)
        {
            channel.Write(PacketType.TabularResult, w.ToArray());
        }

        // ---- PRELOGIN and LOGIN7 ----------------------------------------------------------

        private void PreLogin()
        {
            // Options: VERSION, ENCRYPTION = NOT_SUP (no TLS), INSTOPT, THREADID, MARS = off.
            var options = new List<KeyValuePair<byte, byte[]>>
            {
                new KeyValuePair<byte, byte[]>(0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
                new KeyValuePair<byte, byte[]>(0x01, new byte[] { 0x02 }),
                new KeyValuePair<byte, byte[]>(0x02, new byte[] { 0x00 }),
                new KeyValuePair<byte, byte[]>(0x03, BitConverter.GetBytes(id)),
                new KeyValuePair<byte, byte[]>(0x04, new byte[] { 0x00 }),
            };
            var w = new TdsWriter();
            int offset = options.Count * 5 + 1;
            foreach (var o in options)
            {
                w.Byte(o.Key);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte((byte)(o.Value.Length >> 8)); w.Byte((byte)o.Value.Length);
                offset += o.Value.Length;
            }
            w.Byte(0xFF);
            foreach (var o in options) w.Bytes(o.Value);
            Reply(w);
        }

        private void Login(byte[] data)
        {
            var r = new TdsReader(data);
            r.Skip(4);
            uint tdsVersion = r.UInt(); // read little-endian, e.g. 0x74000004
            channel.PacketSize = r.Int();
            Func<int, string> field = at =>
            {
                var f = new TdsReader(data, at);
                int offset = f.UShort(), length = f.UShort();
                return length == 0 ? "" : new TdsReader(data, offset).Unicode(length);
            };
            string user = field(40);
            string password = DecodePassword(field(44));
            string database = field(68);

            var cs = new MySqlConnectionStringBuilder
            {
                Server = "127.0.0.1",
                Port = 3306,
                Database = database,
                UserID = user,
                Password = password,
                SslMode = MySqlSslMode.Disabled,
                ConvertZeroDateTime = true,
                DefaultCommandTimeout = 0,
                Pooling = false,
            };
            maria = new MySqlConnection(cs.ConnectionString);
            // If the MariaDB login fails, the exception leaves Run and the connection is dropped
            // with no ERROR token, unlike SQL Server, which answers a bad login with a
            // login-failed error.
            maria.Open();

            var w = new TdsWriter();
            Tokens.EnvChange(w, 1, database, "master");
            Tokens.EnvChangeCollation(w);
            Tokens.EnvChange(w, 4, channel.PacketSize.ToString(), "4096");
            w.LengthPrefixedToken(0xAD, t =>
            {
                t.Byte(1); // SQL interface
                // The version the client asked for, written high byte first.
                t.Byte((byte)(tdsVersion >> 24)); t.Byte((byte)(tdsVersion >> 16));
                t.Byte((byte)(tdsVersion >> 8)); t.Byte((byte)tdsVersion);
                t.BVarchar("Microsoft SQL Server");
                t.Byte(15); t.Byte(0); t.Byte(0x07); t.Byte(0xD0);
            });
            Tokens.Done(w, 0, 0, Tokens.TokDone);
            Reply(w);
            if (Program.Trace) Program.Log("connection " + id + ": login '" + user + "' db '" + database + "' TDS 0x" + tdsVersion.ToString("X8"));
        }

        /// <summary>LOGIN7 passwords have each byte's nibbles swapped and then XORed with 0xA5.</summary>
        private static string DecodePassword(string scrambled)
        {
            var bytes = Encoding.Unicode.GetBytes(scrambled);
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i] ^ 0xA5;
                bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            return Encoding.Unicode.GetString(bytes);
        }

        // ---- Requests ---------------------------------------------------------------------

        /// <summary>Skips ALL_HEADERS, which leads every request body.</summary>
        private static void SkipAllHeaders(TdsReader r)
        {
            r.Skip(r.Int() - 4);
        }

        private void SqlBatch(byte[] data)
        {
            var r = new TdsReader(data);
            SkipAllHeaders(r);
            string text = Encoding.Unicode.GetString(data, r.Position, data.Length - r.Position);
            Execute(text, new Dictionary<string, string>(), false);
        }

        /// <summary>sp_executesql, the one procedure the service calls: the statement, the parameter
        /// declarations, then the parameters by name.</summary>
        private void Rpc(byte[] data)
        {
            var r = new TdsReader(data);
            SkipAllHeaders(r);
            // The procedure number is never checked, so every RPC runs as sp_executesql, unlike
            // SQL Server, which runs the procedure the request names.
            r.Skip(2 + 2); // 0xFFFF, then the procedure's number: 10, sp_executesql
            r.Skip(2);     // option flags

            var values = new List<KeyValuePair<string, string>>();
            while (!r.AtEnd)
            {
                string name = r.BVarchar();
                r.Skip(1); // status flags
                values.Add(new KeyValuePair<string, string>(name, RpcValues.Read(r)));
            }
            var parameters = new Dictionary<string, string>();
            // The declarations at index 1 are skipped, so each parameter binds as a string
            // whatever type it was declared with, and output parameters get no value back, unlike
            // SQL Server.
            for (int i = 2; i < values.Count; i++) parameters[values[i].Key] = values[i].Value;
            Execute(values[0].Value, parameters, true);
        }

        /// <summary>Runs one statement text on MariaDB and writes its result as TDS tokens.</summary>
        private void Execute(string tsql, IDictionary<string, string> parameters, bool inProc)
        {
            var w = new TdsWriter();
            byte lastToken = inProc ? Tokens.TokDoneProc : Tokens.TokDone;
            try
            {
                string sql = TSqlTranslator.Translate(tsql, TableNames());
                if (Program.Trace) Program.Log("connection " + id + ": " + sql);
                using (var cmd = new MySqlCommand(sql, maria))
                {
                    foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Key, TSqlTranslator.DayFirstDate(p.Value));
                    // The whole result is read before anything is sent, so a MariaDB error met
                    // half-way still reaches the client as one clean ERROR.
                    ResultSet rs;
                    // Only the first result is read, so a batch of several statements returns one
                    // result set, where SQL Server returns one per statement.
                    using (var reader = cmd.ExecuteReader()) rs = ResultSet.Read(reader);
                    rs.Write(w);
                    // The DONE count is the number of rows returned, so an UPDATE or INSERT
                    // reports 0 rather than the rows it changed, as SQL Server would.
                    Tokens.Done(w, (ushort)(Tokens.DoneMore | Tokens.DoneCount), rs.Rows.Count, inProc ? Tokens.TokDoneInProc : Tokens.TokDone);
                    if (inProc)
                    {
                        w.Byte(0x79); w.Int(0); // RETURNSTATUS 0
                    }
                    Tokens.Done(w, 0, 0, lastToken);
                }
            }
            catch (Exception e)
            {
                var my = e as MySqlException;
                int number = my != null && my.Number > 0 ? my.Number : 50000;
                if (Program.Trace || my == null) Program.Log("connection " + id + ": error " + number + ": " + e.Message);
                w = new TdsWriter();
                Tokens.Error(w, number, e.Message);
                Tokens.Done(w, Tokens.DoneError, 0, lastToken);
            }
            Reply(w);
        }

        /// <summary>The database's table names, for matching the queries' names case-insensitively.</summary>
        private IList<string> TableNames()
        {
            var names = new List<string>();
            using (var cmd = new MySqlCommand("select table_name from information_schema.tables where table_schema = database()", maria))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) names.Add(reader.GetString(0));
            return names;
        }
    }
}
