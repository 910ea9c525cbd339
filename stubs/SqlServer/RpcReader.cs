// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
using System.Text;
using NpgsqlTypes;

namespace SqlServerStandIn;

public sealed class RpcParameter
{
    public string Name;         // without the leading @
    public NpgsqlDbType Type;
    public object Value;        // DBNull.Value for NULL
}

// Reads the parameters of an RPC request (name, status, TYPE_INFO, value).
public sealed class RpcReader
{
    private readonly byte[] data;
    private int position;

    public RpcReader(byte[] data, int position)
    {
        this.data = data;
        this.position = position;
    }

    public bool AtEnd => position >= data.Length;
    public byte Peek() => data[position];
    public byte Byte() => data[position++];

    public int UInt16()
    {
        int value = BitConverter.ToUInt16(data, position);
        position += 2;
        return value;
    }

    private int Int32() { int v = BitConverter.ToInt32(data, position); position += 4; return v; }
    private long Int64() { long v = BitConverter.ToInt64(data, position); position += 8; return v; }

    private byte[] Take(int count)
    {
        var bytes = new byte[count];
        Array.Copy(data, position, bytes, 0, count);
        position += count;
        return bytes;
    }

    public string Text(int characters) => Encoding.Unicode.GetString(Take(characters * 2));

    public RpcParameter Parameter()
    {
        var parameter = new RpcParameter();
        parameter.Name = Text(Byte()).TrimStart('@');
        Byte(); // status flags (output parameters are not used by the site)
        byte type = Byte();
        switch (type)
        {
            case 0x26: // INTN
            {
                int size = Byte();
                int length = Byte();
                parameter.Type = size == 8 ? NpgsqlDbType.Bigint : size == 2 || size == 1 ? NpgsqlDbType.Smallint : NpgsqlDbType.Integer;
                if (length == 0) parameter.Value = DBNull.Value;
                else if (length == 8) parameter.Value = Int64();
                else if (length == 4) parameter.Value = Int32();
                else if (length == 2) { parameter.Value = (short)BitConverter.ToInt16(data, position); position += 2; }
                else parameter.Value = (short)Byte();
                break;
            }
            case 0x38: parameter.Type = NpgsqlDbType.Integer; parameter.Value = Int32(); break;
            case 0x7F: parameter.Type = NpgsqlDbType.Bigint; parameter.Value = Int64(); break;
            case 0x32: parameter.Type = NpgsqlDbType.Boolean; parameter.Value = Byte() != 0; break;
            case 0x68: // BITN
            {
                Byte();
                int length = Byte();
                parameter.Type = NpgsqlDbType.Boolean;
                parameter.Value = length == 0 ? DBNull.Value : Byte() != 0;
                break;
            }
            case 0x6D: // FLTN
            {
                Byte();
                int length = Byte();
                parameter.Type = NpgsqlDbType.Double;
                if (length == 0) parameter.Value = DBNull.Value;
                else if (length == 4) { parameter.Value = (double)BitConverter.ToSingle(data, position); position += 4; }
                else { parameter.Value = BitConverter.ToDouble(data, position); position += 8; }
                break;
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                Byte(); Byte(); // size, precision
                int scale = Byte();
                int length = Byte();
                parameter.Type = NpgsqlDbType.Numeric;
                if (length == 0) { parameter.Value = DBNull.Value; break; }
                bool positive = Byte() == 1;
                var magnitude = new byte[16];
                Array.Copy(data, position, magnitude, 0, length - 1);
                position += length - 1;
                parameter.Value = new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4),
                    BitConverter.ToInt32(magnitude, 8), !positive, (byte)scale);
                break;
            }
            case 0x6F: // DATETIMN
            {
                Byte();
                int length = Byte();
                parameter.Type = NpgsqlDbType.Timestamp;
                if (length == 0) parameter.Value = DBNull.Value;
                else if (length == 4)
                {
                    int days = UInt16(), minutes = UInt16();
                    parameter.Value = new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
                }
                else
                {
                    int days = Int32();
                    uint ticks = (uint)Int32();
                    parameter.Value = new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
                }
                break;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
            {
                int maxLength = UInt16();
                // The collation is skipped, so VARCHAR and CHAR bytes always decode as ISO Latin1
                // below, while SQL Server decodes them by the code page of the collation they were
                // sent with.
                Take(5); // collation
                var bytes = maxLength == 0xFFFF ? Plp() : ShortBytes();
                parameter.Type = NpgsqlDbType.Unknown;
                if (bytes == null) parameter.Value = DBNull.Value;
                else if (type == 0xE7 || type == 0xEF) parameter.Value = Encoding.Unicode.GetString(bytes);
                else parameter.Value = Encoding.Latin1.GetString(bytes);
                break;
            }
            case 0xA5: case 0xAD: // VARBINARY, BINARY
            {
                int maxLength = UInt16();
                var bytes = maxLength == 0xFFFF ? Plp() : ShortBytes();
                parameter.Type = NpgsqlDbType.Bytea;
                parameter.Value = bytes == null ? DBNull.Value : bytes;
                break;
            }
            default:
                // Only the TYPE_INFO codes above are read here; any other, such as
                // uniqueidentifier or datetime2, ends in NotSupportedException, while SQL Server
                // accepts such parameters.
                throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2") + " for @" + parameter.Name);
        }
        return parameter;
    }

    private byte[] ShortBytes()
    {
        int length = UInt16();
        return length == 0xFFFF ? null : Take(length);
    }

    private byte[] Plp()
    {
        long total = Int64();
        if (total == -1) return null;
        var result = new MemoryStream();
        while (true)
        {
            int chunk = Int32();
            if (chunk == 0) break;
            result.Write(Take(chunk), 0, chunk);
        }
        return result.ToArray();
    }
}
