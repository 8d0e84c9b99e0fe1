/*
 * Runs 更新 through FrmUpdate, both against the POS server program that Work starts and against a
 * bare TcpListener that answers by hand. Each test makes a fresh folder with a sysconfig.xml
 * naming the port, rebuilds the global socket through golpublic and presses button1. It then
 * checks the sys*.xml files written, the messages shown and the requests sent.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace PocketPDA.Tests
{
    /// <summary>更新 through FrmUpdate, against the POS server stand-in.</summary>
    public class UpdateTests
    {
        static string Text(string file, string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlNode node = doc.SelectSingleNode(path);
            // Returning null instead of throwing lets tests assert that an entry is absent.
            return node == null ? null : node.InnerText;
        }

        static FrmUpdate Open(int port)
        {
            Work.NewFolder();
            // The config must exist before setServerIP reads it. setsockclient replaces the
            // process-wide socket that an earlier test used.
            Work.Config(port);
            golpublic.setServerIP();
            golpublic.setsockclient();
            FrmUpdate form = new FrmUpdate();
            form.Show();
            return form;
        }

        [Fact]
        public void Update_writes_types_dishes_and_notes_and_closes_on_ok()
        {
            FrmUpdate form = Open(Work.Port);
            Work.Click(form, "button1");
            Assert.True(Work.Until(delegate { return !form.Visible; }), "the form closes on ok");
            form.Dispose();

            // Each written file starts with a header entry of column captions, followed by C1, C2
            // and so on.
            Assert.Equal("类别名称", Text("systype.xml", "typelist/TID/TName"));
            Assert.Equal("热菜", Text("systype.xml", "typelist/C1/TName"));
            Assert.Equal("凉菜", Text("systype.xml", "typelist/C2/TName"));
            Assert.Null(Text("systype.xml", "typelist/C3"));
            Assert.Equal("出品名称", Text("sysgoods.xml", "goodslist/GID/CName"));
            Assert.Equal("GBJD", Text("sysgoods.xml", "goodslist/C1/JP"));
            // These values come from the goods line of the data Work writes, field by field, for
            // example JP GBJD and price2 18.00.
            Assert.Equal("18.00", Text("sysgoods.xml", "goodslist/C1/price2"));
            Assert.Equal("拍黄瓜", Text("sysgoods.xml", "goodslist/C2/CName"));
            Assert.Equal("1", Text("sysgoods.xml", "goodslist/C2/gq"));
            Assert.Equal("0", Text("sysgoods.xml", "goodslist/C2/amount"));
            Assert.Null(Text("sysgoods.xml", "goodslist/C3"));
            Assert.Equal("少辣", Text("sysmemo.xml", "memolist/C1/MName"));
            Assert.Null(Text("sysmemo.xml", "memolist/C2"));
            // The progress bar ends at 1, the count of the last list, which has one note.
            Assert.Equal(1, form.progressBar1.Value);
        }

        [Fact]
        public void Unreachable_server_is_reported_and_a_later_update_reads_the_settings_anew()
        {
            // Nothing listens on this port, but the config is rewritten to the working port before
            // the click.
            FrmUpdate form = Open(Work.FreePort());
            Socket first = golpublic.sockclient;
            Work.Config(Work.Port);
            Assert.True(Work.ClickAndAnswer<Form>(form, "button1", delegate(Form box) { box.Close(); }),
                "a message says the server cannot be reached");
            // A failed connection leaves a new socket in golpublic, so the next press can connect.
            Assert.NotSame(first, golpublic.sockclient);

            Work.Click(form, "button1");
            Assert.True(Work.Until(delegate { return !form.Visible; }), "the next update runs");
            form.Dispose();
            // The second press reached the working port, so the settings were read again after the
            // failure.
            Assert.Equal("少辣", Text("sysmemo.xml", "memolist/C1/MName"));
        }

        /// <summary>Pumps the UI until the PDA's next request arrives, and reads it.</summary>
        static string Request(Socket server)
        {
            // The UI is pumped so FrmUpdate keeps handling events while the test waits. Receive
            // returns what has arrived, up to 256 bytes.
            Work.Until(delegate { return server.Available > 0; });
            byte[] got = new byte[256];
            return Encoding.ASCII.GetString(got, 0, server.Receive(got));
        }

        [Fact]
        public void A_second_press_sends_no_second_request_and_a_short_reply_is_read_alone()
        {
            TcpListener pos = new TcpListener(IPAddress.Loopback, 0);
            pos.Start();
            FrmUpdate form = Open(((IPEndPoint)pos.LocalEndpoint).Port);
            Work.Click(form, "button1");
            Work.Click(form, "button1");
            Socket server = pos.AcceptSocket();
            // The request is the posid 07, the code 1003 and the verb. A second request from the
            // second press would have arrived alongside and made this string longer.
            Assert.Equal("071003@update", Request(server));
            // This reply is 7 bytes, unlike the 256-byte blocks the server program sends.
            server.Send(Encoding.ASCII.GetBytes("tstart|"));
            Assert.Equal("071003@upstart", Request(server));
            // The bare "ok" has no separator and is shorter than the reply before it.
            server.Send(Encoding.ASCII.GetBytes("ok"));
            Assert.True(Work.Until(delegate { return !form.Visible; }), "ok closes the form, without a separator and after a longer reply");
            form.Dispose();
            server.Close();
            pos.Stop();
        }

        [Fact]
        public void Update_stops_while_another_PDA_is_updating()
        {
            Socket other = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            other.Connect("127.0.0.1", Work.Port);
            // The other connection takes the server's single update slot and reads its tstart
            // reply. It keeps the slot until it closes at the end of the test.
            other.Send(Encoding.ASCII.GetBytes("021003@update"));
            other.Receive(new byte[256]);
            FrmUpdate form = Open(Work.Port);
            // Close goes through Invoke so it runs on the thread that owns the message box.
            Assert.True(Work.ClickAndAnswer<Form>(form, "button1", delegate(Form box) { box.Invoke(new MethodInvoker(box.Close)); }),
                "a message says the system is busy");
            Assert.True(form.Visible);
            // A busy reply stops the update before any file is written.
            Assert.False(File.Exists("systype.xml"));
            form.Dispose();
            other.Close();
        }
    }
}
