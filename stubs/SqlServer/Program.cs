// Stands in for SQL Server: listens for TDS clients (System.Data.SqlClient) and hands each
// statement, translated from T-SQL, to MariaDB.
//
//   mono SqlServer.exe [address:port] [mariadb-address:port]
//
// Defaults: 127.0.0.1:1433 and MariaDB at 127.0.0.1:3306. The MariaDB database, user and
// password are the ones the client logs in with (Initial Catalog, User ID, Password).
// Set SQLSTUB_TRACE=1 to log each statement as it goes to MariaDB.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        internal static bool Trace = Environment.GetEnvironmentVariable("SQLSTUB_TRACE") == "1";

        private static int Main(string[] args)
        {
            IPEndPoint listenAt;
            string mariaHost;
            int mariaPort;
            try
            {
                listenAt = ParseEndPoint(args.Length > 0 ? args[0] : "127.0.0.1:1433", 1433);
                var maria = ParseEndPoint(args.Length > 1 ? args[1] : "127.0.0.1:3306", 3306);
                mariaHost = maria.Address.ToString();
                mariaPort = maria.Port;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("usage: SqlServer.exe [address:port] [mariadb-address:port] (" + e.Message + ")");
                return 2;
            }

            var listener = new TcpListener(listenAt);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on " + listenAt + ", forwarding to MariaDB at " + mariaHost + ":" + mariaPort);

            int next = 0;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                int id = Interlocked.Increment(ref next);
                var session = new TdsSession(client, id, mariaHost, mariaPort);
                var thread = new Thread(session.Run) { IsBackground = true, Name = "tds-" + id };
                thread.Start();
            }
        }

        private static IPEndPoint ParseEndPoint(string text, int defaultPort)
        {
            string host = text;
            int port = defaultPort;
            int colon = text.LastIndexOf(':');
            if (colon >= 0)
            {
                host = text.Substring(0, colon);
                port = int.Parse(text.Substring(colon + 1));
            }
            if (host == "" || host == "localhost") host = "127.0.0.1";
            return new IPEndPoint(IPAddress.Parse(host), port);
        }

        internal static void Log(string line)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }
    }
}
