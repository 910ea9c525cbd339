// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

// Builds the tokens of one TDS response in memory; TdsSession cuts it into packets.
public sealed class TdsWriter
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS

    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

    private readonly MemoryStream buffer = new MemoryStream();

    public byte[] ToArray() => buffer.ToArray();
    public bool IsEmpty => buffer.Length == 0;

    public void Byte(byte value) => buffer.WriteByte(value);
    public void Bytes(byte[] value) => buffer.Write(value, 0, value.Length);
    public void UInt16(int value) => Bytes(BitConverter.GetBytes((ushort)value));
    public void Int32(int value) => Bytes(BitConverter.GetBytes(value));
    public void UInt32(uint value) => Bytes(BitConverter.GetBytes(value));
    public void Int64(long value) => Bytes(BitConverter.GetBytes(value));

    // Length-prefixed (one byte, in characters) UCS-2 text.
    public void BVarChar(string value)
    {
        if (value.Length > 255) value = value.Substring(0, 255);
        Byte((byte)value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    // Length-prefixed (two bytes, in characters) UCS-2 text.
    public void UsVarChar(string value)
    {
        UInt16(value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    // A token whose body is prefixed by its two-byte length.
    private void Token(byte type, Action<TdsWriter> body)
    {
        var inner = new TdsWriter();
        body(inner);
        var bytes = inner.ToArray();
        Byte(type);
        UInt16(bytes.Length);
        Bytes(bytes);
    }

    public void EnvChange(byte type, string newValue, string oldValue) => Token(0xE3, t =>
    {
        t.Byte(type);
        t.BVarChar(newValue);
        t.BVarChar(oldValue);
    });

    public void EnvChangeBinary(byte type, byte[] newValue) => Token(0xE3, t =>
    {
        t.Byte(type);
        t.Byte((byte)newValue.Length);
        t.Bytes(newValue);
        t.Byte(0);
    });

    public void LoginAck() => Token(0xAD, t =>
    {
        t.Byte(1); // SQL interface
        // The TDS version and server version are fixed, whatever TDS version the client asked for
        // in LOGIN7, while SQL Server answers with the version it negotiates.
        t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
        t.BVarChar("Microsoft SQL Server");
        t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 }); // 15.0.2000
    });

    public void Info(int number, string message) => Message(0xAB, number, 0, message);

    public void Error(int number, byte severity, string message) => Message(0xAA, number, severity, message);

    private void Message(byte type, int number, byte severity, string message) => Token(type, t =>
    {
        t.Int32(number);
        t.Byte(1); // state
        t.Byte(severity);
        t.UsVarChar(message);
        // The server name, empty procedure name and line number 1 are the same for every message,
        // while SQL Server reports its own name and the procedure and line where the message
        // arose.
        t.BVarChar("localhost");
        t.BVarChar("");
        t.Int32(1); // line number
    });

    public void Done(ushort status, ushort command, long rowCount) => DoneToken(0xFD, status, command, rowCount);
    public void DoneInProc(ushort status, ushort command, long rowCount) => DoneToken(0xFF, status, command, rowCount);
    public void DoneProc(ushort status) => DoneToken(0xFE, status, 0, 0);

    private void DoneToken(byte type, ushort status, ushort command, long rowCount)
    {
        Byte(type);
        UInt16(status);
        UInt16(command);
        Int64(rowCount);
    }

    public void ReturnStatus(int value)
    {
        Byte(0x79);
        Int32(value);
    }

    public void ColumnMetadata(IList<ResultColumn> columns)
    {
        Byte(0x81);
        UInt16(columns.Count);
        foreach (var column in columns)
        {
            UInt32(0);       // user type
            // Every column is declared nullable, text as NVARCHAR(MAX), binary as VARBINARY(MAX)
            // and decimals with precision 38, rather than with the column's real type and
            // nullability as SQL Server sends them.
            UInt16(0x0001);  // nullable
            switch (column.Kind)
            {
                case ColumnKind.Int: Byte(0x26); Byte(4); break;
                case ColumnKind.BigInt: Byte(0x26); Byte(8); break;
                case ColumnKind.Bit: Byte(0x68); Byte(1); break;
                case ColumnKind.Float: Byte(0x6D); Byte(8); break;
                case ColumnKind.DateTime: Byte(0x6F); Byte(8); break;
                case ColumnKind.Decimal: Byte(0x6A); Byte(17); Byte(38); Byte((byte)column.Scale); break;
                case ColumnKind.Binary: Byte(0xA5); UInt16(0xFFFF); break;
                default: Byte(0xE7); UInt16(0xFFFF); Bytes(Collation); break;
            }
            BVarChar(column.Name);
        }
    }

    public void Row(IList<ResultColumn> columns, object[] values)
    {
        Byte(0xD1);
        for (int i = 0; i < columns.Count; i++)
            Value(columns[i], values[i]);
    }

    private void Value(ResultColumn column, object value)
    {
        bool isNull = value == null || value is DBNull;
        switch (column.Kind)
        {
            case ColumnKind.Int:
                if (isNull) Byte(0); else { Byte(4); Int32(Convert.ToInt32(value)); }
                break;
            case ColumnKind.BigInt:
                if (isNull) Byte(0); else { Byte(8); Int64(Convert.ToInt64(value)); }
                break;
            case ColumnKind.Bit:
                if (isNull) Byte(0); else { Byte(1); Byte((bool)value ? (byte)1 : (byte)0); }
                break;
            case ColumnKind.Float:
                if (isNull) Byte(0); else { Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); }
                break;
            case ColumnKind.DateTime:
                if (isNull) Byte(0); else { Byte(8); DateTimeValue((DateTime)value); }
                break;
            case ColumnKind.Decimal:
                if (isNull) Byte(0); else { Byte(17); DecimalValue((decimal)value, column.Scale); }
                break;
            case ColumnKind.Binary:
                Plp(isNull ? null : (byte[])value);
                break;
            default:
                Plp(isNull ? null : Encoding.Unicode.GetBytes(ToText(value)));
                break;
        }
    }

    private static string ToText(object value) => value switch
    {
        string s => s,
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => value.ToString()
    };

    // Partially length-prefixed value, as (n)varchar(max)/varbinary(max) use.
    private void Plp(byte[] data)
    {
        if (data == null) { Int64(-1); return; }
        Int64(data.Length);
        if (data.Length > 0) { Int32(data.Length); Bytes(data); }
        Int32(0);
    }

    private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

    private void DateTimeValue(DateTime value)
    {
        int days = (int)(value.Date - BaseDate).TotalDays;
        long ticks = (long)Math.Round(value.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
        if (ticks >= 300L * 86400) { days++; ticks = 0; }
        Int32(days);
        UInt32((uint)ticks);
    }

    private void DecimalValue(decimal value, int scale)
    {
        value = Math.Round(value, scale, MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(value);
        int valueScale = (bits[3] >> 16) & 0xFF;
        var magnitude = new BigInteger((uint)bits[0])
                      | (new BigInteger((uint)bits[1]) << 32)
                      | (new BigInteger((uint)bits[2]) << 64);
        magnitude *= BigInteger.Pow(10, scale - valueScale);
        Byte(value < 0 ? (byte)0 : (byte)1);
        var bytes = magnitude.ToByteArray(isUnsigned: true, isBigEndian: false);
        var field = new byte[16];
        Array.Copy(bytes, field, Math.Min(bytes.Length, 16));
        Bytes(field);
    }
}

public enum ColumnKind { Int, BigInt, Bit, Float, DateTime, Decimal, Binary, Text }

public sealed class ResultColumn
{
    public string Name;
    public ColumnKind Kind;
    public int Scale;
}
