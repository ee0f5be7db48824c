// Stand-in for the Fennelin device catalog server, which cannot be had here (README: stubs/server).
// A small HttpListener program that answers the routes DalbeDex's ServerConnection calls, under
// http://127.0.0.1:<port>/api/, from the files of its data folder: the catalog (developers, devices,
// files), the users it registers (users.json), its log (server.log, also on stdout; confirmation
// codes are written there) and the statistics it receives (statistics.log).
using System;
using System.Net;

namespace DalbeDex.StubServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DalbeDex.StubServer.exe <port> <dataFolder> [cookieName]");
                return 1;
            }

            var server = new CatalogServer(args[1], args.Length > 2 ? args[2] : "dalbedex.sid");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            server.Log("listening on http://127.0.0.1:" + args[0] + CatalogServer.BASE);

            // One request at a time: the users file is read and written by no one else.
            while (true)
            {
                server.Handle(listener.GetContext());
            }
        }
    }
}
