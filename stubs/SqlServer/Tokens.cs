// Stands in for SQL Server: the response tokens (DONE, ERROR, ENVCHANGE) and result sets
// (COLMETADATA + ROW) built from MariaDB's result columns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;
using MySql.Data.MySqlClient;

namespace SqlServerStandIn
{
    internal static class Tokens
    {
        public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        // Latin1_General_CI_AS: LCID 0x0409, case-insensitive, sort id 52.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public static void Done(TdsWriter w, ushort status, long rowCount, bool tds72, byte token)
        {
            w.Byte(token);
            w.UShort(status);
            w.UShort(0xC1); // current command: SELECT
            if (tds72) w.Long(rowCount); else w.Int((int)rowCount);
        }

        public static void Error(TdsWriter w, int number, string message, bool tds72, byte severity = 16)
        {
            w.LengthPrefixedToken(0xAA, t =>
            {
                t.Int(number);
                t.Byte(1);        // state
                t.Byte(severity); // class: 11-16 is a user error, raised as SqlException
                t.UsVarchar(message);
                t.BVarchar("MariaDB");
                t.BVarchar("");
                if (tds72) t.Int(1); else t.UShort(1);
            });
        }

        public static void EnvChange(TdsWriter w, byte type, string newValue, string oldValue)
        {
            w.LengthPrefixedToken(0xE3, t => { t.Byte(type); t.BVarchar(newValue); t.BVarchar(oldValue); });
        }

        public static void EnvChangeCollation(TdsWriter w)
        {
            w.LengthPrefixedToken(0xE3, t => { t.Byte(7); t.Byte((byte)Collation.Length); t.Bytes(Collation); t.Byte(0); });
        }
    }

    /// <summary>One MariaDB result, read whole, and its TDS form.</summary>
    internal sealed class ResultSet
    {
        private enum Kind { Int4, Int8, Bit, Decimal, Float, DateTime, String, Binary }

        private sealed class Column
        {
            public string Name;
            public Kind Kind;
            public byte Scale;    // decimals
            public bool Long;     // strings over 4000 characters, binaries over 8000 bytes
        }

        private readonly List<Column> columns = new List<Column>();
        public readonly List<object[]> Rows = new List<object[]>();

        public static ResultSet Read(MySqlDataReader reader)
        {
            var rs = new ResultSet();
            for (int i = 0; i < reader.FieldCount; i++)
                rs.columns.Add(new Column { Name = reader.GetName(i), Kind = KindOf(reader.GetFieldType(i)) });
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    var c = rs.columns[i];
                    if (v != null && c.Kind == Kind.String && !(v is string))
                        v = Convert.ToString(v, CultureInfo.InvariantCulture);
                    if (v is decimal) c.Scale = Math.Max(c.Scale, (byte)((decimal.GetBits((decimal)v)[3] >> 16) & 0xFF));
                    if (v is string && ((string)v).Length > 4000) c.Long = true;
                    if (v is byte[] && ((byte[])v).Length > 8000) c.Long = true;
                    row[i] = v;
                }
                rs.Rows.Add(row);
            }
            return rs;
        }

        private static Kind KindOf(Type t)
        {
            if (t == typeof(sbyte) || t == typeof(byte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int)) return Kind.Int4;
            if (t == typeof(uint) || t == typeof(long) || t == typeof(ulong)) return Kind.Int8;
            if (t == typeof(bool)) return Kind.Bit;
            if (t == typeof(decimal)) return Kind.Decimal;
            if (t == typeof(float) || t == typeof(double)) return Kind.Float;
            if (t == typeof(DateTime)) return Kind.DateTime;
            if (t == typeof(byte[])) return Kind.Binary;
            return Kind.String; // strings, and anything else (times, guids) as text
        }

        public void Write(TdsWriter w, bool tds72)
        {
            w.Byte(0x81); // COLMETADATA
            w.UShort(columns.Count);
            foreach (var c in columns)
            {
                if (tds72) w.Int(0); else w.UShort(0); // user type
                w.UShort(0x0001 | 0x0008);             // nullable, read/write unknown
                switch (c.Kind)
                {
                    case Kind.Int4: w.Byte(0x26); w.Byte(4); break;      // INTN
                    case Kind.Int8: w.Byte(0x26); w.Byte(8); break;
                    case Kind.Bit: w.Byte(0x68); w.Byte(1); break;       // BITN
                    case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(c.Scale); break; // DECIMALN
                    case Kind.Float: w.Byte(0x6D); w.Byte(8); break;     // FLTN
                    case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;  // DATETIMN
                    case Kind.String:
                        if (!c.Long) { w.Byte(0xE7); w.UShort(8000); w.Bytes(Tokens.Collation); }           // NVARCHAR(4000)
                        else if (tds72) { w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(Tokens.Collation); }      // NVARCHAR(MAX)
                        else { w.Byte(0x63); w.Int(int.MaxValue); w.Bytes(Tokens.Collation); w.UsVarchar(""); } // NTEXT
                        break;
                    case Kind.Binary:
                        if (!c.Long) { w.Byte(0xA5); w.UShort(8000); }         // VARBINARY(8000)
                        else if (tds72) { w.Byte(0xA5); w.UShort(0xFFFF); }    // VARBINARY(MAX)
                        else { w.Byte(0x22); w.Int(int.MaxValue); w.UsVarchar(""); } // IMAGE
                        break;
                }
                w.BVarchar(c.Name);
            }

            foreach (var row in Rows)
            {
                w.Byte(0xD1); // ROW
                for (int i = 0; i < columns.Count; i++) WriteValue(w, columns[i], row[i], tds72);
            }
        }

        private static void WriteValue(TdsWriter w, Column c, object v, bool tds72)
        {
            switch (c.Kind)
            {
                case Kind.Int4:
                    if (v == null) w.Byte(0); else { w.Byte(4); w.Int(Convert.ToInt32(v)); }
                    break;
                case Kind.Int8:
                    if (v == null) w.Byte(0); else { w.Byte(8); w.Long(Convert.ToInt64(v)); }
                    break;
                case Kind.Bit:
                    if (v == null) w.Byte(0); else { w.Byte(1); w.Byte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); }
                    break;
                case Kind.Float:
                    if (v == null) w.Byte(0); else { w.Byte(8); w.Double(Convert.ToDouble(v)); }
                    break;
                case Kind.Decimal:
                    if (v == null) { w.Byte(0); break; }
                    WriteDecimal(w, (decimal)v, c.Scale);
                    break;
                case Kind.DateTime:
                    if (v == null) { w.Byte(0); break; }
                    WriteDateTime(w, (DateTime)v);
                    break;
                case Kind.String:
                    WriteBytes(w, v == null ? null : Encoding.Unicode.GetBytes((string)v), c.Long, tds72);
                    break;
                case Kind.Binary:
                    WriteBytes(w, (byte[])v, c.Long, tds72);
                    break;
            }
        }

        /// <summary>DECIMALN: length 17, sign (1 = positive), 16-byte little-endian magnitude scaled by 10^scale.</summary>
        private static void WriteDecimal(TdsWriter w, decimal d, byte scale)
        {
            int[] bits = decimal.GetBits(d);
            int valueScale = (bits[3] >> 16) & 0xFF;
            var magnitude = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
            magnitude *= BigInteger.Pow(10, scale - valueScale);
            byte[] le = magnitude.ToByteArray();
            w.Byte(17);
            w.Byte(d < 0 ? (byte)0 : (byte)1);
            var body = new byte[16];
            Buffer.BlockCopy(le, 0, body, 0, Math.Min(le.Length, 16));
            w.Bytes(body);
        }

        /// <summary>DATETIME: days since 1900-01-01, then 1/300 seconds since midnight.</summary>
        private static void WriteDateTime(TdsWriter w, DateTime t)
        {
            var epoch = new DateTime(1900, 1, 1);
            int days = (int)Math.Floor((t.Date - epoch).TotalDays);
            long ticks = (long)Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
            if (ticks >= 300L * 86400) { days++; ticks = 0; }
            w.Byte(8);
            w.Int(days);
            w.UInt((uint)ticks);
        }

        private static void WriteBytes(TdsWriter w, byte[] b, bool isLong, bool tds72)
        {
            if (!isLong)
            {
                if (b == null) w.UShort(0xFFFF); else { w.UShort(b.Length); w.Bytes(b); }
            }
            else if (tds72)
            {
                // PLP: total length, then chunks, then a zero-length terminator.
                if (b == null) { w.Long(-1); return; }
                w.Long(b.Length);
                if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
                w.Int(0);
            }
            else
            {
                // TEXT/NTEXT/IMAGE: text pointer (16 bytes), timestamp (8), 4-byte length, data.
                if (b == null) { w.Byte(0); return; }
                w.Byte(16); w.Bytes(new byte[16]); w.Bytes(new byte[8]);
                w.Int(b.Length); w.Bytes(b);
            }
        }
    }
}
