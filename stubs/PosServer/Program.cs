// POS server stand-in. The restaurant's POS server cannot be had here, so this small console
// program takes its place for 更新 (FrmUpdate): it serves the categories, dishes and dish notes
// read from a plain data file (basedata.txt beside it), one 256-byte reply per request.
// Usage: mono PosServer.exe [port, default 9000] [data file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PosServer
{
    public class Program
    {
        // Request code, the list it serves, and the replies that start and end that list.
        static readonly string[] Codes = { "1003", "1002", "1004" };
        static readonly string[] Kinds = { "type", "goods", "memo" };
        static readonly string[] Starts = { "tstart", "gstart", "mstart" };
        static readonly string[] Ends = { "tend", "gend", "mend" };

        static readonly Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();
        static Socket updating;                      // the PDA whose update is under way

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : 9000;
            string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "basedata.txt");
            foreach (string kind in Kinds) lists[kind] = new List<string>();
            // A data line is "<list>|<fields as sent>", e.g. "type|01|热菜"; other lines are skipped.
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                int bar = line.IndexOf('|');
                if (bar > 0 && lists.ContainsKey(line.Substring(0, bar))) lists[line.Substring(0, bar)].Add(line.Substring(bar + 1));
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("POS server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                Socket sock = listener.AcceptSocket();
                Thread thread = new Thread(delegate() { Serve(sock); });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        // One PDA, one connection, kept open for its next update.
        static void Serve(Socket sock)
        {
            string kind = null;
            int row = 0;
            byte[] buffer = new byte[1024];
            try
            {
                int n;
                while ((n = sock.Receive(buffer)) > 0)
                {
                    // A request is "<posid><code>@<verb>"; two may arrive in one read.
                    foreach (Match m in Regex.Matches(Encoding.UTF8.GetString(buffer, 0, n), @"(\d{4})@(update|upstart|error)"))
                    {
                        int i = Array.IndexOf(Codes, m.Groups[1].Value);
                        string verb = m.Groups[2].Value;
                        if (verb == "error") { Release(sock); kind = null; continue; }
                        if (i < 0) continue;
                        if (verb == "update")
                        {
                            lock (lists)
                            {
                                if (updating != null && updating != sock) { Reply(sock, "busy"); continue; }
                                updating = sock;
                            }
                            kind = Kinds[i];
                            row = 0;
                            Reply(sock, Starts[i]);
                        }
                        else if (kind == Kinds[i])
                        {
                            List<string> rows = lists[kind];
                            row++;
                            if (row <= rows.Count)
                            {
                                Reply(sock, kind + "|" + rows.Count + "|" + row + "|" + rows[row - 1]);
                                continue;
                            }
                            Reply(sock, Ends[i]);
                            kind = null;
                            if (i == 2) { Reply(sock, "ok"); Release(sock); }
                        }
                    }
                }
            }
            catch (SocketException) { }
            finally
            {
                Release(sock);
                sock.Close();
            }
        }

        static void Release(Socket sock)
        {
            lock (lists)
            {
                if (updating == sock) updating = null;
            }
        }

        // Every reply is one 256-byte block: the fields, each ended by '|', then zero bytes.
        static void Reply(Socket sock, string text)
        {
            byte[] block = new byte[256];
            Encoding.UTF8.GetBytes(text + "|", 0, text.Length + 1, block, 0);
            sock.Send(block);
        }
    }
}
