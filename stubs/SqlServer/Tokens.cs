// Stands in for SQL Server: the response tokens (DONE, ERROR, ENVCHANGE) and result sets
// (COLMETADATA + ROW) built from MariaDB's result columns.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using MySql.Data.MySqlClient;

namespace SqlServerStandIn
{
    internal static class Tokens
    {
        public const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;

        // Latin1_General_CI_AS: LCID 0x0409, case-insensitive, sort id 52.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public static void Done(TdsWriter w, ushort status, long rowCount, byte token)
        {
            w.Byte(token);
            w.UShort(status);
            // This is always SELECT, whatever the statement was, unlike SQL Server, which reports
            // each statement's own command.
            w.UShort(0xC1); // current command: SELECT
            w.Long(rowCount);
        }

        public static void Error(TdsWriter w, int number, string message)
        {
            w.LengthPrefixedToken(0xAA, t =>
            {
                t.Int(number);
                t.Byte(1);  // state
                t.Byte(16); // class: 11-16 is a user error, raised as SqlException
                t.UsVarchar(message);
                t.BVarchar("MariaDB");
                t.BVarchar("");
                t.Int(1);   // line
            });
        }

        public static void EnvChange(TdsWriter w, byte type, string newValue, string oldValue)
        {
            w.LengthPrefixedToken(0xE3, t => { t.Byte(type); t.BVarchar(newValue); t.BVarchar(oldValue); });
        }

        public static void EnvChangeCollation(TdsWriter w)
        {
            // The collation is always Latin1_General_CI_AS, whatever the MariaDB database uses,
            // unlike SQL Server, which reports the database's own collation.
            w.LengthPrefixedToken(0xE3, t => { t.Byte(7); t.Byte((byte)Collation.Length); t.Bytes(Collation); t.Byte(0); });
        }
    }

    /// <summary>One MariaDB result, read whole, and its TDS form.</summary>
    internal sealed class ResultSet
    {
        private enum Kind { Int4, Int8, Decimal, Float, DateTime, String }

        private sealed class Column
        {
            public string Name;
            public Kind Kind;
            public byte Scale; // decimals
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
                    if (v is decimal) c.Scale = Math.Max(c.Scale, (byte)((decimal.GetBits((decimal)v)[3] >> 16) & 0xFF));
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
            if (t == typeof(decimal)) return Kind.Decimal;
            if (t == typeof(float) || t == typeof(double)) return Kind.Float;
            if (t == typeof(DateTime)) return Kind.DateTime;
            return Kind.String;
        }

        public void Write(TdsWriter w)
        {
            w.Byte(0x81); // COLMETADATA
            w.UShort(columns.Count);
            foreach (var c in columns)
            {
                w.Int(0);                  // user type
                w.UShort(0x0001 | 0x0008); // nullable, read/write unknown
                switch (c.Kind)
                {
                    case Kind.Int4: w.Byte(0x26); w.Byte(4); break;      // INTN
                    case Kind.Int8: w.Byte(0x26); w.Byte(8); break;
                    // Precision is always 38, and scale is the largest found among this result's
                    // values, so a column with no non-null decimals reports scale 0. SQL Server
                    // reports the column's declared type instead.
                    case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(c.Scale); break; // DECIMALN
                    case Kind.Float: w.Byte(0x6D); w.Byte(8); break;     // FLTN
                    case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;  // DATETIMN
                    case Kind.String: w.Byte(0xE7); w.UShort(8000); w.Bytes(Tokens.Collation); break; // NVARCHAR(4000)
                }
                w.BVarchar(c.Name);
            }

            foreach (var row in Rows)
            {
                w.Byte(0xD1); // ROW
                for (int i = 0; i < columns.Count; i++) WriteValue(w, columns[i], row[i]);
            }
        }

        private static void WriteValue(TdsWriter w, Column c, object v)
        {
            switch (c.Kind)
            {
                case Kind.Int4:
                    if (v == null) w.Byte(0); else { w.Byte(4); w.Int(Convert.ToInt32(v)); }
                    break;
                case Kind.Int8:
                    if (v == null) w.Byte(0); else { w.Byte(8); w.Long(Convert.ToInt64(v)); }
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
                    if (v == null) { w.UShort(0xFFFF); break; }
                    var b = Encoding.Unicode.GetBytes((string)v);
                    w.UShort(b.Length);
                    w.Bytes(b);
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
    }
}
