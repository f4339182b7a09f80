// Scene "server": the LAN party server on UNITY_NETWORK_IP (default 127.0.0.1), TCP port 43495 and
// UDP discovery port 43496; it serves for SECONDS, or until Enter or the end of standard input.
using System;
using System.Globalization;
using System.Threading;
using DalreLor.Shared.Net;

static class ServerScene
{
    public static int Run(string[] args)
    {
        MyCivServer server = MyCivServer.Instance;
        server.StartServer();
        if (args.Length > 1)
            Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[1], CultureInfo.InvariantCulture)));
        else
            Console.ReadLine();
        server.StopServer();
        Console.WriteLine("server stopped");
        return 0;
    }
}
