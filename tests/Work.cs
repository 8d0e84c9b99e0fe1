using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program reads and writes its sys*.xml files in the working folder, which is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PocketPDA.Tests
{
    /// <summary>
    /// Test helpers: a fresh working folder, small data files, clicks on named controls, and the
    /// POS server stand-in, started once on a free loopback port.
    /// </summary>
    static class Work
    {
        public static readonly int Port = StartServer();

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        static int StartServer()
        {
            int port = FreePort();
            string data = Path.Combine(Path.GetTempPath(), "pos-" + port + ".txt");
            File.WriteAllText(data, "type|01|热菜\ntype|02|凉菜\n"
                + "goods|1001|宫保鸡丁|GBJD|热菜|份|28.00|例|18.00|||0\ngoods|2001|拍黄瓜|PHG|凉菜|份|10.00|||||1\n"
                + "memo|01|少辣|0\n", Encoding.UTF8);
            Thread server = new Thread(delegate() { PosServer.Program.Main(new string[] { port.ToString(), data }); });
            server.IsBackground = true;
            server.Start();
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); return port; }
                catch (SocketException) { if (i > 100) throw; Thread.Sleep(50); }
            }
        }

        public static void NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pda-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public static void Config(int port)
        {
            File.WriteAllText("sysconfig.xml", "<config><serverIP>127.0.0.1</serverIP><port>" + port + "</port><posid>07</posid></config>");
        }

        /// <summary>
        /// systype.xml with 热菜 and 凉菜, and sysgoods.xml with one dish a JP: dish n is 菜n, of
        /// 热菜 when n is odd, unit1 份 at price1 10+n; dish 3 is sold out.
        /// </summary>
        public static void Data(params string[] jps)
        {
            File.WriteAllText("systype.xml", "<typelist><TID><CID>编号</CID><TName>类别名称</TName></TID>"
                + "<C1><CID>01</CID><TName>热菜</TName></C1><C2><CID>02</CID><TName>凉菜</TName></C2></typelist>");
            StringBuilder goods = new StringBuilder("<goodslist>");
            for (int n = 1; n <= jps.Length; n++)
            {
                goods.AppendFormat("<C{0}><CID>{1}</CID><CName>菜{0}</CName><JP>{2}</JP><type>{3}</type>"
                    + "<unit1>份</unit1><price1>{4}.00</price1><unit2>例</unit2><price2>8.00</price2><unit3 /><price3 />"
                    + "<gq>{5}</gq><amount>0</amount><unit /><price /><addprice /><cmemo /></C{0}>",
                    n, 1000 + n, jps[n - 1], n % 2 == 1 ? "热菜" : "凉菜", 10 + n, n == 3 ? 1 : 0);
            }
            File.WriteAllText("sysgoods.xml", goods.Append("</goodslist>").ToString());
        }

        /// <summary>An order list as 确定 leaves it: dish 2, amount 1, with a surcharge and a note.</summary>
        public static void EarlierOrder()
        {
            File.WriteAllText("syslist.xml", "<chupinlist><C1><CNo>2</CNo><CID>1002</CID><CName>菜2</CName><unit>例</unit>"
                + "<amount>1</amount><price>8.00</price><cmemo>少辣</cmemo><addprice>3</addprice><total /></C1></chupinlist>");
        }

        public static void Click(Control form, string name)
        {
            ((Button)form.Controls.Find(name, true)[0]).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Pumps the UI until the condition holds, for at most 20 seconds.</summary>
        public static bool Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            return done();
        }

        /// <summary>
        /// Clicks the button and waits until a form of type T other than this one shows: that form
        /// is handed to the action. Tells whether it showed.
        /// </summary>
        public static bool ClickAndAnswer<T>(Form form, string name, Action<Form> action) where T : Form
        {
            bool answered = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form found = null;
                foreach (Form open in Application.OpenForms) if (open is T && open != form) found = open;
                if (found == null || answered) return;
                answered = true;
                action(found);
            };
            timer.Start();
            Click(form, name);
            Until(delegate { return answered; });
            timer.Dispose();
            return answered;
        }
    }
}
