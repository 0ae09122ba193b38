// Stands in for the game's web server: a loopback HTTP server for ServerManager's text file and write script; every answer carries a Date header.
// The text is kept in a file, so it outlives a start and is shared by the servers of phones started with the same file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
    TcpListener listener;
    string file;

    /// <summary>"http://127.0.0.1:PORT/"</summary>
    public string BaseUrl { get; private set; }
    /// <summary>The text that MiTextoOnline.txt answers and WriteScript.php?txt= replaces.</summary>
    public string StoredText
    {
        get { return File.Exists(file) ? File.ReadAllText(file) : string.Empty; }
        set { File.WriteAllText(file, value); }
    }

    /// <summary>The text kept in <paramref name="file"/>, on a free port.</summary>
    public static GameServer Start(string file)
    {
        GameServer server = new GameServer();
        server.file = Path.GetFullPath(file);
        server.listener = new TcpListener(IPAddress.Loopback, 0);
        server.listener.Start();
        server.BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)server.listener.LocalEndpoint).Port + "/";
        Thread thread = new Thread(server.AcceptLoop);
        thread.IsBackground = true;
        thread.Start();
        return server;
    }

    public void Stop()
    {
        listener.Stop();
    }

    void AcceptLoop()
    {
        try
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 5000;
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception)
                    {
                        // A broken request only loses its own answer.
                    }
                }
            }
        }
        catch (Exception)
        {
            // Stopped.
        }
    }

    void Serve(NetworkStream stream)
    {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] request = reader.ReadLine().Split(' ');
        string header;
        while ((header = reader.ReadLine()) != null && header != string.Empty) { }

        string[] target = request[1].Split(new char[] { '?' }, 2);
        string status = "200 OK";
        string body;
        if (request[0] == "GET" && target[0] == "/MiTextoOnline.txt")
        {
            body = StoredText;
        }
        else if (request[0] == "GET" && target[0] == "/WriteScript.php")
        {
            string text = string.Empty;
            foreach (string pair in (target.Length > 1 ? target[1] : string.Empty).Split('&'))
            {
                if (pair.StartsWith("txt="))
                    text = Uri.UnescapeDataString(pair.Substring(4));
            }
            StoredText = text;
            body = "OK";
        }
        else
        {
            status = "404 Not Found";
            body = "Not found";
        }

        byte[] content = Encoding.UTF8.GetBytes(body);
        string head = "HTTP/1.1 " + status + "\r\nDate: " + DateTime.UtcNow.ToString("r") +
            "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(content);
    }
}
