// Stands in for SQL Server: one client connection. PRELOGIN, LOGIN7, SQL batches, RPC calls of
// sp_executesql and attention; every statement goes, translated, to a MariaDB connection opened
// with the login's database, user and password.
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
        private readonly string mariaHost;
        private readonly int mariaPort;
        private TdsChannel channel;
        private MySqlConnection maria;
        private string database = "";
        private uint tdsVersion; // as the LOGIN7 field reads little-endian, e.g. 0x74000004
        private bool resetRequested;

        public TdsSession(TcpClient client, int id, string mariaHost, int mariaPort)
        {
            this.client = client;
            this.id = id;
            this.mariaHost = mariaHost;
            this.mariaPort = mariaPort;
        }

        /// <summary>TDS 7.2 and later prefix requests with ALL_HEADERS and widen some fields.</summary>
        private bool Tds72 { get { return (tdsVersion >> 24) >= 0x72; } }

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
            // A pooled connection handed out again flags its next request "reset connection".
            // There is no session state worth resetting here; acknowledge it as SQL Server does.
            if ((message.Status & (TdsMessage.StatusResetConnection | TdsMessage.StatusResetConnectionSkipTran)) != 0)
                resetRequested = true;
            switch (message.Type)
            {
                case PacketType.PreLogin: PreLogin(); break;
                case PacketType.Login7: Login(message.Data); break;
                case PacketType.SqlBatch: SqlBatch(message.Data); break;
                case PacketType.Rpc: Rpc(message.Data); break;
                case PacketType.Attention:
                    if (Program.Trace) Program.Log("connection " + id + ": attention acknowledged");
                    // Requests run to completion before the next one is read, so there is nothing
                    // left to cancel: acknowledge.
                    var ack = new TdsWriter();
                    Tokens.Done(ack, Tokens.DoneAttention, 0, Tds72, Tokens.TokDone);
                    Reply(ack);
                    break;
                default:
                    var w = new TdsWriter();
                    Tokens.Error(w, 50000, "The SQL Server stand-in does not handle TDS packet type 0x" + message.Type.ToString("X2") + ".", Tds72);
                    Tokens.Done(w, Tokens.DoneError, 0, Tds72, Tokens.TokDone);
                    Reply(w);
                    break;
            }
        }

        /// <summary>Sends a response, led by the reset acknowledgement (ENVCHANGE 18) when one is due.</summary>
        private void Reply(TdsWriter tokens)
        {
            var w = new TdsWriter();
            if (resetRequested && Tds72) w.LengthPrefixedToken(0xE3, t => { t.Byte(18); t.Byte(0); t.Byte(0); });
            resetRequested = false;
            w.Bytes(tokens.ToArray());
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
            tdsVersion = r.UInt();
            int packetSize = r.Int();
            Func<int, string> field = at =>
            {
                var f = new TdsReader(data, at);
                int offset = f.UShort(), length = f.UShort();
                return length == 0 ? "" : new TdsReader(data, offset).Unicode(length);
            };
            string user = field(40);
            string password = DecodePassword(field(44));
            database = field(68);

            if (packetSize >= 512 && packetSize <= 32767) channel.PacketSize = packetSize;

            var w = new TdsWriter();
            try
            {
                var cs = new MySqlConnectionStringBuilder
                {
                    Server = mariaHost,
                    Port = (uint)mariaPort,
                    Database = database,
                    UserID = user,
                    Password = password,
                    SslMode = MySqlSslMode.Disabled,
                    ConvertZeroDateTime = true,
                    DefaultCommandTimeout = 0,
                    Pooling = false,
                };
                maria = new MySqlConnection(cs.ConnectionString);
                maria.Open();
            }
            catch (Exception e)
            {
                Program.Log("connection " + id + ": login of '" + user + "' to '" + database + "' failed: " + e.Message);
                Tokens.Error(w, 18456, "Login failed for user '" + user + "'. " + e.Message, Tds72, 14);
                Tokens.Done(w, Tokens.DoneError, 0, Tds72, Tokens.TokDone);
                Reply(w);
                return;
            }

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
            Tokens.Done(w, 0, 0, Tds72, Tokens.TokDone);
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

        private void SkipAllHeaders(TdsReader r)
        {
            if (!Tds72) return;
            int total = r.Int();
            r.Skip(total - 4);
        }

        private void SqlBatch(byte[] data)
        {
            var r = new TdsReader(data);
            SkipAllHeaders(r);
            string text = Encoding.Unicode.GetString(data, r.Position, data.Length - r.Position);
            Execute(text, new Dictionary<string, object>(), false);
        }

        private void Rpc(byte[] data)
        {
            var r = new TdsReader(data);
            SkipAllHeaders(r);
            ushort nameLength = r.UShort();
            string procedure;
            if (nameLength == 0xFFFF)
            {
                ushort procId = r.UShort();
                procedure = procId == 10 ? "sp_executesql" : "#" + procId;
            }
            else procedure = r.Unicode(nameLength);
            r.Skip(2); // option flags

            var positional = new List<object>();
            var named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            while (!r.AtEnd)
            {
                byte next = data[r.Position];
                if (next == 0x80 || next == 0xFF || next == 0xFE) break; // another RPC follows: not used here
                string name = r.BVarchar();
                r.Skip(1); // status flags
                object value;
                try { value = RpcValues.Read(r, Tds72); }
                catch (NotSupportedException e)
                {
                    var w = new TdsWriter();
                    Tokens.Error(w, 8016, e.Message, Tds72);
                    Tokens.Done(w, Tokens.DoneError, 0, Tds72, Tokens.TokDoneProc);
                    Reply(w);
                    return;
                }
                if (name.Length == 0) positional.Add(value);
                else named[name] = value;
            }

            if (procedure.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase))
            {
                var w = new TdsWriter();
                Tokens.Done(w, 0, 0, Tds72, Tokens.TokDoneProc);
                Reply(w);
                return;
            }
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var w = new TdsWriter();
                Tokens.Error(w, 2812, "Could not find stored procedure '" + procedure + "' (the SQL Server stand-in runs only sp_executesql).", Tds72);
                Tokens.Done(w, Tokens.DoneError, 0, Tds72, Tokens.TokDoneProc);
                Reply(w);
                return;
            }

            object stmt = named.ContainsKey("@stmt") ? named["@stmt"] : positional.Count > 0 ? positional[0] : null;
            named.Remove("@stmt");
            named.Remove("@params");
            Execute(Convert.ToString(stmt), named, true);
        }

        /// <summary>Runs one statement text on MariaDB and writes the results as TDS tokens.</summary>
        private void Execute(string tsql, IDictionary<string, object> parameters, bool inProc)
        {
            var w = new TdsWriter();
            byte midToken = inProc ? Tokens.TokDoneInProc : Tokens.TokDone;
            byte lastToken = inProc ? Tokens.TokDoneProc : Tokens.TokDone;
            try
            {
                string sql = TSqlTranslator.Translate(tsql, TableNames());
                if (Program.Trace) Program.Log("connection " + id + ": " + sql);
                using (var cmd = new MySqlCommand(sql, maria))
                {
                    cmd.CommandTimeout = 0;
                    foreach (var p in parameters)
                    {
                        string name = p.Key.StartsWith("@") ? p.Key : "@" + p.Key;
                        cmd.Parameters.AddWithValue(name, p.Value ?? DBNull.Value);
                    }
                    // Whole results are read before anything is sent, so a MariaDB error met
                    // half-way still reaches the client as one clean ERROR.
                    var results = new List<ResultSet>();
                    int affected;
                    // TDS is half-duplex: anything the client sends while a statement runs is an
                    // attention (cancel or timeout). Then the statement is killed in MariaDB; the
                    // attention itself is read and acknowledged after this reply.
                    int cancelled = 0;
                    using (new System.Threading.Timer(_ =>
                    {
                        if (client.Available > 0 && System.Threading.Interlocked.Exchange(ref cancelled, 1) == 0)
                            try { if (Program.Trace) Program.Log("connection " + id + ": attention: cancelling the statement"); cmd.Cancel(); } catch (Exception ce) { Program.Log("connection " + id + ": cancel failed: " + ce.Message); }
                    }, null, 100, 100))
                    using (var reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0) results.Add(ResultSet.Read(reader));
                        } while (reader.NextResult());
                        affected = reader.RecordsAffected;
                    }
                    foreach (var rs in results)
                    {
                        rs.Write(w, Tds72);
                        Tokens.Done(w, (ushort)(Tokens.DoneMore | Tokens.DoneCount), rs.Rows.Count, Tds72, midToken);
                    }
                    if (inProc)
                    {
                        w.Byte(0x79); w.Int(0); // RETURNSTATUS 0
                        Tokens.Done(w, 0, 0, Tds72, lastToken);
                    }
                    else if (results.Count == 0)
                        Tokens.Done(w, affected >= 0 ? Tokens.DoneCount : (ushort)0, Math.Max(affected, 0), Tds72, lastToken);
                    else
                        Tokens.Done(w, 0, 0, Tds72, lastToken);
                }
            }
            catch (Exception e)
            {
                var my = e as MySqlException;
                int number = my != null && my.Number > 0 ? my.Number : 50000;
                if (Program.Trace || my == null) Program.Log("connection " + id + ": error " + number + ": " + e.Message);
                w = new TdsWriter();
                Tokens.Error(w, number, e.Message, Tds72);
                Tokens.Done(w, Tokens.DoneError, 0, Tds72, lastToken);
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
