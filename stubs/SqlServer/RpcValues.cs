// Stands in for SQL Server: reads an RPC parameter's TYPE_INFO and value (as MS-TDS lays them
// out). The service's parameters are all strings: NVARCHAR, and NTEXT for a statement text over
// 4000 characters.
using System;

namespace SqlServerStandIn
{
    internal static class RpcValues
    {
        public static string Read(TdsReader r)
        {
            byte type = r.Byte();
            switch (type)
            {
                case 0xE7: // NVARCHAR: maximum length, collation, length in bytes, UCS-2
                    r.Skip(2 + 5);
                    return r.Unicode(r.UShort() / 2);
                case 0x63: // NTEXT: maximum length, collation, length in bytes, UCS-2
                    r.Skip(4 + 5);
                    return r.Unicode(r.Int() / 2);
            }
            throw new NotSupportedException("RPC parameter of TDS type 0x" + type.ToString("X2") + " is not handled by the SQL Server stand-in");
        }
    }
}
