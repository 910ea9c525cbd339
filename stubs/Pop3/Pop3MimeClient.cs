// Stand-in for the outside Pop3 mail client library, which can't be had here: connects and logs in to a POP3 server.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace Pop3
{
    public enum Pop3ConnectionStateEnum
    {
        /// <summary>No connection.</summary>
        Disconnected,
        /// <summary>Connected and greeted, not logged in yet.</summary>
        Authorization,
        /// <summary>Logged in (USER and PASS accepted).</summary>
        Connected
    }

    public class Pop3Exception : Exception
    {
        public Pop3Exception(string message) : base(message) { }
    }

    /// <summary>
    /// A POP3 client that logs in with USER/PASS, over TLS from the first byte when useSsl is set
    /// (as on port 995). Connect throws a Pop3Exception or an IOException/SocketException when the
    /// server can't be reached or refuses the login; the state then stays Disconnected.
    /// </summary>
    public class Pop3MimeClient : IDisposable
    {
        readonly string server;
        readonly int port;
        readonly bool useSsl;
        readonly string user;
        readonly string password;
        TcpClient client;
        Stream stream;
        StreamReader reader;

        /// <param name="traceLevel">Kept for the callers' signature; no tracing is done.</param>
        /// <param name="name">A name for this client, used in error messages.</param>
        public Pop3MimeClient(int traceLevel, string name, string server, int port, bool useSsl, string user, string password)
        {
            TraceLevel = traceLevel;
            Name = name;
            this.server = server;
            this.port = port;
            this.useSsl = useSsl;
            this.user = user;
            this.password = password;
            Timeout = 15000;
            Pop3ConnectionState = Pop3ConnectionStateEnum.Disconnected;
        }

        public int TraceLevel { get; private set; }
        public string Name { get; private set; }

        /// <summary>Milliseconds allowed for the connection and for each server answer.</summary>
        public int Timeout { get; set; }

        public Pop3ConnectionStateEnum Pop3ConnectionState { get; private set; }

        public void Connect()
        {
            if (Pop3ConnectionState != Pop3ConnectionStateEnum.Disconnected)
                throw new Pop3Exception(Name + ": already connected.");
            try
            {
                client = new TcpClient();
                IAsyncResult pending = client.BeginConnect(server, port, null, null);
                if (!pending.AsyncWaitHandle.WaitOne(Timeout))
                    throw new Pop3Exception(Name + ": no answer from " + server + ":" + port + ".");
                client.EndConnect(pending);
                client.ReceiveTimeout = Timeout;
                client.SendTimeout = Timeout;
                stream = client.GetStream();
                if (useSsl)
                {
                    var ssl = new SslStream(stream, false);
                    ssl.AuthenticateAsClient(server);
                    stream = ssl;
                }
                reader = new StreamReader(stream, Encoding.ASCII);

                ReadOk("greeting");
                Pop3ConnectionState = Pop3ConnectionStateEnum.Authorization;
                Command("USER " + user);
                Command("PASS " + password);
                Pop3ConnectionState = Pop3ConnectionStateEnum.Connected;
            }
            catch
            {
                Close();
                throw;
            }
        }

        public void Disconnect()
        {
            if (Pop3ConnectionState == Pop3ConnectionStateEnum.Disconnected)
                return;
            try
            {
                Command("QUIT");
            }
            catch (IOException) { }
            catch (Pop3Exception) { }
            finally
            {
                Close();
            }
        }

        public void Dispose()
        {
            Disconnect();
            Close();
        }

        void Command(string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            string verb = line.Split(' ')[0];
            ReadOk(verb);
        }

        string ReadOk(string what)
        {
            string answer = reader.ReadLine();
            if (answer == null)
                throw new Pop3Exception(Name + ": the server closed the connection after " + what + ".");
            if (!answer.StartsWith("+OK", StringComparison.Ordinal))
                throw new Pop3Exception(Name + ": " + what + " refused: " + answer);
            return answer;
        }

        void Close()
        {
            Pop3ConnectionState = Pop3ConnectionStateEnum.Disconnected;
            if (reader != null) { reader.Dispose(); reader = null; }
            if (stream != null) { stream.Dispose(); stream = null; }
            if (client != null) { client.Close(); client = null; }
        }
    }
}
