/*
 * Stand-in for a mail server, not part of the runner: an SMTP server on loopback that stores each
 * mail it receives, as sent (headers, text and attachments in MIME), in a folder, one .eml file a
 * mail. It relays nothing.
 * Start: mono SmtpServer.exe MAILFOLDER [PORT]   (port 25 by default, which SendMail uses)
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    /// <summary>
    /// Stores each DATA body as mailN.eml in the folder, N counting from 1 across all connections.
    /// </summary>
    public class MailStore
    {
        private readonly string _folder;
        private readonly TcpListener _listener;
        private int _count;

        public MailStore(string folder, int port)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient client = _listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost SMTP stand-in");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        return;
                    }
                    if (verb != "DATA")
                    {
                        // Every other command gets 250, so no verb, sender or recipient is ever
                        // refused, unlike a standard SMTP server, which answers an unknown command
                        // with 500.
                        writer.WriteLine(verb == "EHLO" || verb == "HELO" ? "250 localhost" : "250 OK");
                        continue;
                    }

                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    var mail = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        mail.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                    string file = Path.Combine(_folder, string.Format("mail{0}.eml", Interlocked.Increment(ref _count)));
                    File.WriteAllText(file, mail.ToString());
                    Console.WriteLine("stored " + file);
                    writer.WriteLine("250 OK");
                }
            }
        }

        public static void Main(string[] args)
        {
            new MailStore(args.Length > 0 ? args[0] : "mails", args.Length > 1 ? int.Parse(args[1]) : 25).Start();
            Console.WriteLine("SMTP stand-in listening on 127.0.0.1");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
