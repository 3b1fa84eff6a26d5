// Stands in for SQL Server: listens for TDS clients (System.Data.SqlClient) and hands each
// statement, translated from T-SQL, to MariaDB.
//
//   mono SqlServer.exe [address:port]
//
// Default: 127.0.0.1:1433; MariaDB is at 127.0.0.1:3306. The MariaDB database, user and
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

        private static void Main(string[] args)
        {
            string at = args.Length > 0 ? args[0] : "127.0.0.1:1433";
            int colon = at.LastIndexOf(':');
            var listenAt = new IPEndPoint(IPAddress.Parse(at.Substring(0, colon)), int.Parse(at.Substring(colon + 1)));

            var listener = new TcpListener(listenAt);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on " + listenAt + ", forwarding to MariaDB at 127.0.0.1:3306");

            int next = 0;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                int id = Interlocked.Increment(ref next);
                var session = new TdsSession(client, id);
                var thread = new Thread(session.Run) { IsBackground = true, Name = "tds-" + id };
                thread.Start();
            }
        }

        internal static void Log(string line)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }
    }
}
