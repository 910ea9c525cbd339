// SQL Server stand-in: speaks TDS and hands T-SQL to PostgreSQL (a replacement for a server that can't be had here).
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

// One client connection: reads TDS messages, answers pre-login and login, and passes
// SQL batches and sp_executesql calls to the executor.
public sealed class TdsSession
{
    private const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    private const byte StatusEndOfMessage = 0x01, StatusResetConnection = 0x08, StatusResetSkipTran = 0x10;

    private readonly NetworkStream stream;
    private readonly Executor executor;
    private int packetSize = 4096;

    public TdsSession(TcpClient client, Executor executor)
    {
        stream = client.GetStream();
        this.executor = executor;
    }

    public void Run()
    {
        while (true)
        {
            var (type, status, data) = ReadMessage();
            if (data == null) return;
            if ((status & (StatusResetConnection | StatusResetSkipTran)) != 0)
                executor.Reset();
            var response = new TdsWriter();
            if ((status & (StatusResetConnection | StatusResetSkipTran)) != 0)
                response.EnvChangeBinary(18, Array.Empty<byte>());
            switch (type)
            {
                case PreLogin: WritePreLogin(response); break;
                case Login7: DoLogin(data, response); break;
                case SqlBatch: executor.RunBatch(ReadBatchText(data), null, response, false); break;
                case Rpc: DoRpc(data, response); break;
                case Attention: response.Done(TdsWriter.DoneAttention, 0, 0); break;
                default:
                    // Other message types, such as the transaction manager requests that SqlClient
                    // sends for BeginTransaction, get this error here, while SQL Server handles
                    // them.
                    response.Error(50000, 16, "Unsupported TDS message type " + type);
                    response.Done(TdsWriter.DoneError, 0, 0);
                    break;
            }
            Send(response.ToArray());
        }
    }

    // Reads packets until the end-of-message flag; returns null data when the client has gone.
    private (byte type, byte status, byte[] data) ReadMessage()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        byte type = 0, firstStatus = 0;
        bool first = true;
        while (true)
        {
            if (!ReadExactly(header, 8)) return (0, 0, null);
            int length = (header[2] << 8) | header[3];
            var body = new byte[length - 8];
            if (!ReadExactly(body, body.Length)) return (0, 0, null);
            if (first) { type = header[0]; firstStatus = header[1]; first = false; }
            message.Write(body, 0, body.Length);
            if ((header[1] & StatusEndOfMessage) != 0) return (type, firstStatus, message.ToArray());
        }
    }

    private bool ReadExactly(byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0) return false;
            read += n;
        }
        return true;
    }

    // Sends a tabular response, cut into packets of the negotiated size.
    private void Send(byte[] data)
    {
        int chunk = packetSize - 8;
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(chunk, data.Length - offset);
            bool last = offset + length >= data.Length;
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = last ? StatusEndOfMessage : (byte)0;
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet, 0, packet.Length);
            offset += length;
        } while (offset < data.Length);
        stream.Flush();
    }

    private static void WritePreLogin(TdsWriter response)
    {
        // Options: VERSION(6 bytes), ENCRYPTION(1: not supported), INSTOPT(1), THREADID(0), MARS(1).
        var options = new (byte token, byte[] value)[]
        {
            (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x03, Array.Empty<byte>()),
            (0x04, new byte[] { 0x00 }),
        };
        int offset = options.Length * 5 + 1;
        foreach (var (token, value) in options)
        {
            response.Byte(token);
            response.Byte((byte)(offset >> 8)); response.Byte((byte)offset);
            response.Byte((byte)(value.Length >> 8)); response.Byte((byte)value.Length);
            offset += value.Length;
        }
        response.Byte(0xFF);
        foreach (var (_, value) in options) response.Bytes(value);
    }

    private void DoLogin(byte[] data, TdsWriter response)
    {
        int requested = BitConverter.ToInt32(data, 8);
        string database = LoginString(data, 68);
        // No login name or password from the LOGIN7 record is checked, only whether the executor
        // opens, unlike SQL Server, which authenticates the login.
        string error = executor.Open();
        if (error != null)
        {
            response.Error(18456, 14, "Login failed: " + error);
            response.Done(TdsWriter.DoneError, 0, 0);
            return;
        }
        if (string.IsNullOrEmpty(database)) database = "irrigation";
        response.EnvChange(1, database, "master");
        response.EnvChangeBinary(7, TdsWriter.Collation);
        response.LoginAck();
        if (requested >= 512 && requested <= 32767)
        {
            response.EnvChange(4, requested.ToString(), packetSize.ToString());
            packetSize = requested;
        }
        response.Done(0, 0, 0);
    }

    private static string LoginString(byte[] data, int position)
    {
        int offset = BitConverter.ToUInt16(data, position);
        int length = BitConverter.ToUInt16(data, position + 2);
        return Encoding.Unicode.GetString(data, offset, length * 2);
    }

    private static int SkipAllHeaders(byte[] data)
    {
        if (data.Length < 4) return 0;
        int total = BitConverter.ToInt32(data, 0);
        return total >= 4 && total <= data.Length ? total : 0;
    }

    private static string ReadBatchText(byte[] data)
    {
        int start = SkipAllHeaders(data);
        return Encoding.Unicode.GetString(data, start, data.Length - start);
    }

    private void DoRpc(byte[] data, TdsWriter response)
    {
        var reader = new RpcReader(data, SkipAllHeaders(data));
        string procedure;
        int nameLength = reader.UInt16();
        if (nameLength == 0xFFFF)
            procedure = reader.UInt16() == 10 ? "sp_executesql" : "unknown";
        else
            procedure = reader.Text(nameLength);
        reader.UInt16(); // option flags

        var parameters = new List<RpcParameter>();
        while (!reader.AtEnd && reader.Peek() != 0x80 && reader.Peek() != 0xFF)
            parameters.Add(reader.Parameter());

        // Only sp_executesql, by name or by ProcID 10, is run; other procedures and ProcIDs, such
        // as sp_prepare and sp_execute, get error 2812 here, though SQL Server runs them.
        if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || parameters.Count == 0)
        {
            response.Error(2812, 16, "Could not find stored procedure '" + procedure + "'.");
            response.DoneProc(TdsWriter.DoneError);
            return;
        }
        string statement = Convert.ToString(parameters[0].Value);
        // The second parameter, the declaration list, is skipped unread, while SQL Server parses
        // it to type and check the values that follow.
        var values = parameters.Skip(2).Where(p => !string.IsNullOrEmpty(p.Name)).ToList();
        executor.RunBatch(statement, values, response, true);
    }
}
