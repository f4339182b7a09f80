// Stand-in for the maker's error-log web API: an HTTP listener on 127.0.0.1 that takes POST /Error,
// answers 401 when the Authorization header is not the key it was started with, and otherwise
// prints the report. The game reaches it through http_proxy pointing at this listener.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class ErrorLogApi
{
    /// <summary>
    /// Usage: ErrorLogApi.exe PORT KEY — serves until stopped.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: ErrorLogApi.exe PORT KEY");
            return 2;
        }
        TcpListener listener = Start(int.Parse(args[0]), args[1]);
        Console.WriteLine("error-log API stand-in on " + listener.LocalEndpoint);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>
    /// Listens on 127.0.0.1:port (0: any free port) and serves on a background thread until the
    /// listener is stopped.
    /// </summary>
    public static TcpListener Start(int port, string key)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient accepted;
                try
                {
                    accepted = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (TcpClient client = accepted)
                {
                    try
                    {
                        Serve(client.GetStream(), key);
                    }
                    catch (IOException)
                    {
                        // The client went away: serve the next one.
                    }
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(NetworkStream stream, string key)
    {
        string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] request = head[0].Split(' ');
        string authorization = null;
        int length = 0;
        foreach (string line in head)
        {
            int colon = line.IndexOf(':');
            string name = colon > 0 ? line.Substring(0, colon).Trim().ToLowerInvariant() : "";
            string value = colon > 0 ? line.Substring(colon + 1).Trim() : "";
            if (name == "authorization")
                authorization = value;
            else if (name == "content-length")
                length = int.Parse(value);
            else if (name == "expect" && value.ToLowerInvariant() == "100-continue")
                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
        }
        byte[] body = new byte[length];
        for (int read = 0; read < length; )
        {
            int n = stream.Read(body, read, length - read);
            if (n == 0)
                break;
            read += n;
        }
        // Through a proxy the request names the whole URL; directly, only the path.
        string path = request.Length > 1 ? new Uri(new Uri("http://127.0.0.1/"), request[1]).AbsolutePath : "";
        string status;
        if (request[0] != "POST" || path != "/Error")
            status = "404 Not Found";
        else if (authorization != key)
            status = "401 Unauthorized";
        else
        {
            status = "200 OK";
            Console.WriteLine("Error report: " + Encoding.UTF8.GetString(body).TrimStart('\uFEFF'));
        }
        if (status != "200 OK")
            Console.WriteLine(request[0] + " " + path + ": " + status);
        Write(stream, "HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
    }

    static string ReadHead(Stream stream)
    {
        StringBuilder head = new StringBuilder();
        while (!head.ToString().EndsWith("\r\n\r\n"))
        {
            int b = stream.ReadByte();
            if (b < 0)
                break;
            head.Append((char)b);
        }
        return head.ToString();
    }

    static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}
