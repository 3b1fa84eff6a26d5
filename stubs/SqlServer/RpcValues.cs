// Stands in for SQL Server: reads an RPC parameter's TYPE_INFO and value (as MS-TDS lays them
// out) into a .NET value for a MySqlCommand parameter.
using System;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    internal static class RpcValues
    {
        public static object Read(TdsReader r, bool tds72)
        {
            byte type = r.Byte();
            switch (type)
            {
                // Fixed-length types.
                case 0x1F: return null;                                   // NULL
                case 0x30: return r.Byte();                               // TINYINT
                case 0x32: return r.Byte() != 0;                          // BIT
                case 0x34: return (short)r.UShort();                      // SMALLINT
                case 0x38: return r.Int();                                // INT
                case 0x7F: return r.Long();                               // BIGINT
                case 0x3B: return BitConverter.ToSingle(r.Bytes(4), 0);   // REAL
                case 0x3E: return BitConverter.ToDouble(r.Bytes(8), 0);   // FLOAT
                case 0x3D: return DateTimeValue(r, 8);                    // DATETIME
                case 0x3A: return DateTimeValue(r, 4);                    // SMALLDATETIME
                case 0x3C: return MoneyValue(r, 8);                       // MONEY
                case 0x7A: return MoneyValue(r, 4);                       // SMALLMONEY

                // One-byte length types.
                case 0x26:                                                // INTN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    if (len == 1) return r.Byte();
                    if (len == 2) return (short)r.UShort();
                    if (len == 4) return r.Int();
                    return r.Long();
                }
                case 0x68: { r.Byte(); int len = r.Byte(); return len == 0 ? (object)null : r.Byte() != 0; }  // BITN
                case 0x6D:                                                // FLTN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    return len == 4 ? (object)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                }
                case 0x6E: { r.Byte(); int len = r.Byte(); return len == 0 ? (object)null : MoneyValue(r, len); }    // MONEYN
                case 0x6F: { r.Byte(); int len = r.Byte(); return len == 0 ? (object)null : DateTimeValue(r, len); } // DATETIMN
                case 0x6A:                                                // DECIMALN
                case 0x6C:                                                // NUMERICN
                {
                    r.Byte();
                    r.Byte(); // precision
                    byte scale = r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    bool positive = r.Byte() == 1;
                    var magnitude = new BigInteger(Concat(r.Bytes(len - 1), new byte[] { 0 }));
                    decimal d = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                    return positive ? d : -d;
                }
                case 0x24:                                                // GUID
                {
                    r.Byte();
                    int len = r.Byte();
                    return len == 0 ? (object)null : new Guid(r.Bytes(16));
                }
                case 0x28:                                                // DATE
                {
                    int len = r.Byte();
                    return len == 0 ? (object)null : new DateTime(1, 1, 1).AddDays(Days3(r));
                }
                case 0x29: case 0x2A: case 0x2B:                          // TIME, DATETIME2, DATETIMEOFFSET
                {
                    byte scale = r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    byte[] tb = Concat(r.Bytes(timeLen), new byte[8 - timeLen]);
                    var time = TimeSpan.FromTicks(BitConverter.ToInt64(tb, 0) * (long)Math.Pow(10, 7 - scale));
                    if (type == 0x29) return time;
                    DateTime value = new DateTime(1, 1, 1).AddDays(Days3(r)).Add(time);
                    if (type == 0x2B) { short offset = (short)r.UShort(); return new DateTimeOffset(value, TimeSpan.Zero).ToOffset(TimeSpan.FromMinutes(offset)).DateTime; }
                    return value;
                }
                case 0x27: case 0x2F:                                     // legacy VARCHAR / CHAR
                {
                    r.Byte();
                    int len = r.Byte();
                    return len == 0 ? null : Encoding.UTF8.GetString(r.Bytes(len));
                }
                case 0x25: case 0x2D:                                     // legacy VARBINARY / BINARY
                {
                    r.Byte();
                    int len = r.Byte();
                    return len == 0 ? null : r.Bytes(len);
                }

                // Two-byte length types (0xFFFF maximum length = PLP).
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    bool unicode = type == 0xE7 || type == 0xEF;
                    bool text = unicode || type == 0xA7 || type == 0xAF;
                    ushort maxLength = r.UShort();
                    if (text) r.Skip(5); // collation
                    byte[] bytes;
                    if (maxLength == 0xFFFF) bytes = ReadPlp(r);
                    else
                    {
                        ushort len = r.UShort();
                        bytes = len == 0xFFFF ? null : r.Bytes(len);
                    }
                    if (bytes == null) return null;
                    if (!text) return bytes;
                    return unicode ? Encoding.Unicode.GetString(bytes) : Encoding.UTF8.GetString(bytes);
                }

                // Four-byte length types: NTEXT, TEXT, IMAGE.
                case 0x63: case 0x23: case 0x22:
                {
                    r.Int(); // maximum length
                    if (type != 0x22) r.Skip(5); // collation
                    int len = r.Int();
                    if (len < 0) return null;
                    byte[] bytes = r.Bytes(len);
                    if (type == 0x22) return bytes;
                    return type == 0x63 ? Encoding.Unicode.GetString(bytes) : Encoding.UTF8.GetString(bytes);
                }
            }
            throw new NotSupportedException("RPC parameter of TDS type 0x" + type.ToString("X2") + " is not handled by the SQL Server stand-in");
        }

        private static byte[] ReadPlp(TdsReader r)
        {
            ulong total = r.ULong();
            if (total == ulong.MaxValue) return null;
            var buffer = new MemoryStream();
            while (true)
            {
                int chunk = r.Int();
                if (chunk == 0) break;
                buffer.Write(r.Bytes(chunk), 0, chunk);
            }
            return buffer.ToArray();
        }

        private static DateTime DateTimeValue(TdsReader r, int len)
        {
            var epoch = new DateTime(1900, 1, 1);
            if (len == 4)
            {
                ushort days = r.UShort(), minutes = r.UShort();
                return epoch.AddDays(days).AddMinutes(minutes);
            }
            int d = r.Int();
            uint ticks = r.UInt();
            return epoch.AddDays(d).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300.0));
        }

        private static decimal MoneyValue(TdsReader r, int len)
        {
            long raw = len == 4 ? r.Int() : ((long)r.Int() << 32) | r.UInt();
            return raw / 10000m;
        }

        private static int Days3(TdsReader r)
        {
            byte[] b = r.Bytes(3);
            return b[0] | (b[1] << 8) | (b[2] << 16);
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }
    }
}
