// Stands in for SQL Server: TDS packet framing, a reader for request bodies and a writer for
// response tokens (layout as in the MS-TDS specification).
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    internal static class PacketType
    {
        public const byte SqlBatch = 0x01;
        public const byte Rpc = 0x03;
        public const byte TabularResult = 0x04;
        public const byte Login7 = 0x10;
        public const byte PreLogin = 0x12;
    }

    /// <summary>One request: the packets of a message joined, with the first packet's type.</summary>
    internal sealed class TdsMessage
    {
        public byte Type;
        public byte[] Data;

        public const byte StatusEndOfMessage = 0x01;
    }

    /// <summary>Reads and writes whole messages as TDS packets over a stream.</summary>
    internal sealed class TdsChannel
    {
        private readonly Stream stream;
        public int PacketSize = 4096;

        public TdsChannel(Stream stream) { this.stream = stream; }

        /// <summary>Returns the next message, or null when the client has closed the connection.</summary>
        public TdsMessage Read()
        {
            var header = new byte[8];
            var body = new MemoryStream();
            TdsMessage message = null;
            while (true)
            {
                if (!ReadExactly(header, 8)) return null;
                int length = (header[2] << 8) | header[3];
                var data = new byte[length - 8];
                if (!ReadExactly(data, data.Length)) return null;
                if (message == null) message = new TdsMessage { Type = header[0] };
                body.Write(data, 0, data.Length);
                if ((header[1] & TdsMessage.StatusEndOfMessage) != 0) break;
            }
            message.Data = body.ToArray();
            return message;
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0) return false;
                done += n;
            }
            return true;
        }

        /// <summary>Sends a message, split into packets of the negotiated size.</summary>
        public void Write(byte type, byte[] payload)
        {
            int room = PacketSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(room, payload.Length - offset);
                bool last = offset + chunk >= payload.Length;
                int length = chunk + 8;
                var packet = new byte[length];
                packet[0] = type;
                packet[1] = last ? TdsMessage.StatusEndOfMessage : (byte)0;
                packet[2] = (byte)(length >> 8);
                packet[3] = (byte)length;
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < payload.Length);
            stream.Flush();
        }
    }

    /// <summary>Little-endian reader over a request body.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] data;
        public int Position;

        public TdsReader(byte[] data, int position = 0) { this.data = data; Position = position; }

        public bool AtEnd { get { return Position >= data.Length; } }
        public byte Byte() { return data[Position++]; }
        public ushort UShort() { var v = BitConverter.ToUInt16(data, Position); Position += 2; return v; }
        public int Int() { var v = BitConverter.ToInt32(data, Position); Position += 4; return v; }
        public uint UInt() { var v = BitConverter.ToUInt32(data, Position); Position += 4; return v; }
        public void Skip(int n) { Position += n; }

        public string Unicode(int chars) { var v = Encoding.Unicode.GetString(data, Position, chars * 2); Position += chars * 2; return v; }
        public string BVarchar() { return Unicode(Byte()); }
    }

    /// <summary>Little-endian writer for response tokens.</summary>
    internal sealed class TdsWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray() { return buffer.ToArray(); }
        public int Length { get { return (int)buffer.Length; } }

        public void Byte(byte v) { buffer.WriteByte(v); }
        public void Bytes(byte[] v) { buffer.Write(v, 0, v.Length); }
        public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void UInt(uint v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void Double(double v) { Bytes(BitConverter.GetBytes(v)); }

        /// <summary>Length in characters as one byte, then UCS-2.</summary>
        public void BVarchar(string s)
        {
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>Length in characters as two bytes, then UCS-2.</summary>
        public void UsVarchar(string s)
        {
            UShort(s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>A token whose body starts with its two-byte length (LOGINACK, ENVCHANGE, ERROR ...).</summary>
        public void LengthPrefixedToken(byte token, Action<TdsWriter> body)
        {
            var inner = new TdsWriter();
            body(inner);
            Byte(token);
            UShort(inner.Length);
            Bytes(inner.ToArray());
        }
    }
}
