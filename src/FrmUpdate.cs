/*
 * Downloads the goods, type and memo lists from the server over the socket held in golpublic, and
 * rebuilds sysgoods.xml, systype.xml and sysmemo.xml from them. Pressing Update sends the first
 * request and starts ServerRes on a worker thread. ServerRes reads each reply, dispatches on its
 * first '|' token, and answers so that the server sends the next part. A start token recreates a
 * file with a header entry and loads it into xdoc, xdoc1 or xdoc2. Each data row is then appended
 * by initGoods, initType or initMemo, which move the progress bar and save the file. The form
 * closes when the server replies ok.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Xml;

namespace PocketPDA
{
	/// <summary>
	/// Its fields are reached from two threads: the UI thread starts the reader and the Exit button
	/// clears blisten, while the reader fills the XML documents and posts label and progress
	/// changes back through Invoke.
	/// </summary>
	public class FrmUpdate : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private Label label1;
		private Label label4;
		private Button button1;
		private Button button2;
		public ProgressBar progressBar1;
		/// <summary>
		/// Worker running ServerRes. button1_Click checks it so that only one reader runs, and
		/// Dispose aborts it if the form goes away mid-update.
		/// </summary>
		private Thread thThreadRead;
		/// <summary>
		/// Goods document, created by the gstart branch and appended to by initGoods; xdoc1 and
		/// xdoc2 play the same role for types and memos.
		/// </summary>
		public XmlDocument      xdoc;
		public XmlDocument      xdoc1;
		public XmlDocument      xdoc2;
		private Label lblmsg;
		private Label label5;
		/// <summary>
		/// Keeps ServerRes looping, and is cleared by Exit, busy and ok. It is only tested after a
		/// Receive returns, so a reader waiting for data keeps waiting until the next reply or a
		/// socket error.
		/// </summary>
		private bool blisten=true;
		
		public FrmUpdate()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The reader thread may still be blocked in Receive when the form closes, so it is
			// aborted before the components are disposed.
			if(thThreadRead != null)
			{
				thThreadRead.Abort();
			}
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mainMenu1 = new MainMenu();
			this.label1 = new Label();
			this.label4 = new Label();
			this.progressBar1 = new ProgressBar();
			this.button1 = new Button();
			this.button2 = new Button();
			this.lblmsg = new Label();
			this.label5 = new Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Courier New", 14F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(20, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(201, 20);
			this.label1.Text = "有口福PDA点餐系统";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(20, 222);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(201, 20);
			this.label4.Text = "示例软件工作室";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(20, 76);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(201, 37);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(20, 154);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(66, 36);
			this.button1.TabIndex = 5;
			this.button1.Text = "更新(&U)";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(154, 154);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(67, 36);
			this.button2.TabIndex = 6;
			this.button2.Text = "退出(&Q)";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// lblmsg
			// 
			this.lblmsg.ForeColor = System.Drawing.Color.OrangeRed;
			this.lblmsg.Location = new System.Drawing.Point(25, 117);
			this.lblmsg.Name = "lblmsg";
			this.lblmsg.Size = new System.Drawing.Size(190, 15);
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold);
			this.label5.Location = new System.Drawing.Point(56, 245);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(125, 20);
			this.label5.Text = "www.pos-vendor.example";
			// 
			// FrmUpdate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.lblmsg);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label1);
			this.Location=new System.Drawing.Point(0,0);
			
			this.Menu = this.mainMenu1;
			this.Name = "FrmUpdate";
			this.Text = "更新";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.AutoScroll=true;
			this.ResumeLayout(false);
		}
		#endregion
		//更新基础资料
		private void button1_Click(object sender, EventArgs e)
		{
			// One reader at a time: a second press while an update runs would share its socket.
			if (thThreadRead!=null && thThreadRead.IsAlive) return;
			try 
			{
				// An existing connection is reused; only a disconnected socket is connected, to
				// the address and port parsed from golpublic's strings. A malformed address or
				// port string throws and lands in the catch below.
				if (!golpublic.sockclient.Connected)
				{
					IPEndPoint ipep=new IPEndPoint(IPAddress.Parse(golpublic.golserverIP),Int32.Parse(golpublic.golport));
					golpublic.sockclient.Connect(ipep);
				}
				// Each request is the POS id followed directly by a code and command, sent as
				// ASCII. 1003@update opens the download, and ServerRes sends every later request.
				Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1003@update");
				golpublic.sockclient.Send(outbytes);

				// The replies are read on a worker so the form stays responsive; the worker starts
				// only after the request has been sent.
				thThreadRead=new Thread(new ThreadStart(ServerRes));
				thThreadRead.Start();
			}
			catch (Exception)	//异常处理方法
			{
				// Any failure in connecting or sending closes the shared socket, then calls
				// golpublic's setServerIP and setsockclient before the next press can retry.
				MessageBox.Show("无法连接服务器，请检查网络/服务器！");
				golpublic.sockclient.Close();
				golpublic.setServerIP();
				golpublic.setsockclient();
			}

		}
		//退出
		private void button2_Click(object sender, EventArgs e)
		{
			// Clearing blisten before closing tells a running reader to stop after its current
			// reply.
			blisten=false;
			this.Close();
		}
		/// <summary>
		/// Both values arrive as text tokens and are parsed on the calling worker thread, so a
		/// non-numeric token throws there; the bar itself changes on the UI thread through Invoke.
		/// Value must lie in 0..Maximum. For example, Max 120 with value 40 fills a third of the
		/// bar.
		/// </summary>
		private void setprocess(string Max,string value)
		{
			int p1=Int32.Parse(Max);
			int p2=Int32.Parse(value);
			this.progressBar1.Invoke(new EventHandler(delegate   
			{
				this.progressBar1.Maximum=p1;
				this.progressBar1.Value=p2;
			} )
			);

		}
		/// <summary>
		/// Appends one goods row to xdoc and saves it. It relies on gstart having created xdoc and
		/// reads tokens 3 to 13, so a reply needs at least 14 tokens. With goods|120|7|..., the row
		/// element is named C7 and the bar shows 7 of 120.
		/// </summary>
		private void initGoods(string[] tokens)
		{
			setprocess(tokens[1],tokens[2]);
			
			XmlNode root;
			XmlElement element1;
			XmlElement element2;
			XmlElement element3;
			XmlElement element4;
			XmlElement element5;
			XmlElement element6;
			XmlElement element7;
			XmlElement element8;
			XmlElement element9;
			XmlElement element10;
			XmlElement element11;
			XmlElement element12;
			XmlElement element13;
			XmlElement element14;
			XmlElement element15;
			XmlElement element16;
			XmlElement element17;

			root=xdoc.SelectSingleNode("goodslist");
			element1=xdoc.CreateElement("C"+tokens[2]);
			element2=xdoc.CreateElement("CID");
			element2.InnerText=tokens[3];
			element1.AppendChild(element2);
			element3=xdoc.CreateElement("CName");
			element3.InnerText=tokens[4];
			element1.AppendChild(element3);
			element4=xdoc.CreateElement("JP");
			element4.InnerText=tokens[5];
			element1.AppendChild(element4);
			element5=xdoc.CreateElement("type");
			element5.InnerText=tokens[6];
			element1.AppendChild(element5);
			element6=xdoc.CreateElement("unit1");
			element6.InnerText=tokens[7];
			element1.AppendChild(element6);
			element7=xdoc.CreateElement("price1");
			element7.InnerText=tokens[8];
			element1.AppendChild(element7);
			element8=xdoc.CreateElement("unit2");
			element8.InnerText=tokens[9];
			element1.AppendChild(element8);
			element9=xdoc.CreateElement("price2");
			element9.InnerText=tokens[10];
			element1.AppendChild(element9);
			element10=xdoc.CreateElement("unit3");
			element10.InnerText=tokens[11];
			element1.AppendChild(element10);
			element11=xdoc.CreateElement("price3");
			element11.InnerText=tokens[12];
			element1.AppendChild(element11);
			element12=xdoc.CreateElement("gq");
			element12.InnerText=tokens[13];
			element1.AppendChild(element12);
			// The server does not send the last five children; each row starts with amount 0 and
			// an empty unit, price, addprice and cmemo, matching the header fields written by
			// gstart.
			element13=xdoc.CreateElement("amount");
			element13.InnerText="0";
			element1.AppendChild(element13);
			element14=xdoc.CreateElement("unit");
			element14.InnerText="";
			element1.AppendChild(element14);
			element15=xdoc.CreateElement("price");
			element15.InnerText="";
			element1.AppendChild(element15);
			element16=xdoc.CreateElement("addprice");
			element16.InnerText="";
			element1.AppendChild(element16);
			element17=xdoc.CreateElement("cmemo");
			element17.InnerText="";
			element1.AppendChild(element17);
			root.AppendChild(element1);
			// Saving after every row keeps sysgoods.xml on disk in step with the rows received so
			// far. 1002@upstart then asks for the next row; gstart sends the same request.
			xdoc.Save("sysgoods.xml"); 
			Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1002@upstart");
			golpublic.sockclient.Send(outbytes);
		}
		/// <summary>
		/// Same pattern as initGoods, for types: tokens 3 and 4 become CID and TName under typelist
		/// in xdoc1, which tstart must have created. The file is then saved and 1003@upstart
		/// requests the next row.
		/// </summary>
		private void initType(string[] tokens)
		{
			setprocess(tokens[1],tokens[2]);
			
			XmlNode root;
			XmlElement element1;
			XmlElement element2;
			XmlElement element3;

			root=xdoc1.SelectSingleNode("typelist");
			element1=xdoc1.CreateElement("C"+tokens[2]);
			element2=xdoc1.CreateElement("CID");
			element2.InnerText=tokens[3];
			element1.AppendChild(element2);
			element3=xdoc1.CreateElement("TName");
			element3.InnerText=tokens[4];
			element1.AppendChild(element3);
			root.AppendChild(element1);
			xdoc1.Save("systype.xml"); 
			Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1003@upstart");
			golpublic.sockclient.Send(outbytes);
		}
		/// <summary>
		/// Same pattern, for memos: tokens 3 to 5 become CID, MName and JPrice under memolist in
		/// xdoc2, which mstart creates. sysmemo.xml is then saved and 1004@upstart requests the
		/// next row.
		/// </summary>
		private void initMemo(string[] tokens)
		{
			setprocess(tokens[1],tokens[2]);
			
			XmlNode root;
			XmlElement element1;
			XmlElement element2;
			XmlElement element3;
			XmlElement element4;

			root=xdoc2.SelectSingleNode("memolist");
			element1=xdoc2.CreateElement("C"+tokens[2]);
			element2=xdoc2.CreateElement("CID");
			element2.InnerText=tokens[3];
			element1.AppendChild(element2);
			element3=xdoc2.CreateElement("MName");
			element3.InnerText=tokens[4];
			element1.AppendChild(element3);
			element4=xdoc2.CreateElement("JPrice");
			element4.InnerText=tokens[5];
			element1.AppendChild(element4);
			root.AppendChild(element1);
			xdoc2.Save("sysmemo.xml"); 
			Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1004@upstart");
			golpublic.sockclient.Send(outbytes);
		}
		//取得数据
		public void ServerRes()		
		{
			// This is the socket golpublic holds, so this loop and the row handlers, which send
			// through golpublic.sockclient, share one connection.
			Socket sock=golpublic.sockclient;
			blisten=true;
			// Each Receive takes at most 256 bytes, so a reply must fit within that to be parsed
			// whole.
			byte[] buffer = new byte[256];
			try
			{
				while(blisten)
				{
					int len=sock.Receive(buffer);
					// A closed connection ends the loop.
					if (len==0) break;
					// Each server reply is read as one block of up to 256 bytes, and only the bytes
					// received are split on '|'. Token 0 selects the branch below. For data rows,
					// token 1 is the total count, token 2 the row index and tokens 3 onward the
					// fields.
					string res=System.Text.Encoding.UTF8.GetString(buffer,0,len);
					string[] tokens=res.Split('|');
					// The branches are separate if statements. Only one can match a given token 0,
					// and an unknown token is ignored while the loop reads again.
					if (tokens[0]=="goods")
					{
						// lblmsg belongs to the UI thread; Invoke on any control of the form runs
						// the delegate there.
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="正在更新出品资料......";
						} )
						);
						initGoods(tokens);
					}
					if (tokens[0]=="gstart")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="准备更新出品资料......";
						} )
						);
						// gstart starts the goods list afresh. The old file is removed and
						// rewritten with a goodslist root holding one GID entry whose children
						// carry column captions, so the header entry has the same child names as
						// every row.
						if (File.Exists("sysgoods.xml"))
						{
							File.Delete("sysgoods.xml");
						}
						XmlTextWriter xw=new XmlTextWriter("sysgoods.xml",Encoding.UTF8);
						xw.Formatting=Formatting.Indented;
						xw.WriteStartDocument();
						xw.WriteStartElement("goodslist");
						xw.WriteStartElement("GID");
						xw.WriteStartElement("CID");
						xw.WriteString("编号");
						xw.WriteEndElement();
						xw.WriteStartElement("CName");
						xw.WriteString("出品名称");
						xw.WriteEndElement();
						xw.WriteStartElement("JP");
						xw.WriteString("简拼");
						xw.WriteEndElement();
						xw.WriteStartElement("type");
						xw.WriteString("类别");
						xw.WriteEndElement();
						xw.WriteStartElement("unit1");
						xw.WriteString("单位1");
						xw.WriteEndElement();
						xw.WriteStartElement("price1");
						xw.WriteString("价格1");
						xw.WriteEndElement();
						xw.WriteStartElement("unit2");
						xw.WriteString("单位2");
						xw.WriteEndElement();
						xw.WriteStartElement("price2");
						xw.WriteString("价格2");
						xw.WriteEndElement();
						xw.WriteStartElement("unit3");
						xw.WriteString("单位3");
						xw.WriteEndElement();
						xw.WriteStartElement("price3");
						xw.WriteString("价格3");
						xw.WriteEndElement();
						xw.WriteStartElement("gq");
						xw.WriteString("沽清");
						xw.WriteEndElement();
						xw.WriteStartElement("amount");
						xw.WriteString("数量");
						xw.WriteEndElement();
						xw.WriteStartElement("unit");
						xw.WriteString("单位");
						xw.WriteEndElement();
						xw.WriteStartElement("price");
						xw.WriteString("单价");
						xw.WriteEndElement();
						xw.WriteStartElement("addprice");
						xw.WriteString("加价");
						xw.WriteEndElement();
						xw.WriteStartElement("cmemo");
						xw.WriteString("备注");
						xw.WriteEndElement();

						xw.WriteEndElement();
						xw.WriteEndElement();

						xw.Flush();
						xw.Close();
						// The new file is loaded into a fresh xdoc that initGoods appends to, and
						// 1002@upstart then asks for the first goods row.
						xdoc=new XmlDocument();
						xdoc.Load("sysgoods.xml");
						Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1002@upstart");
						golpublic.sockclient.Send(outbytes);
					}
					if (tokens[0]=="gend")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="结束更新出品资料......";
						} )
						);
						// When goods finish, the client asks for memos with 1004@update; when
						// types finish, it asks for goods with 1002@update. Together with the
						// initial 1003@update, the client requests types, then goods, then memos.
						Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1004@update");
						golpublic.sockclient.Send(outbytes);						
					}
					if (tokens[0]=="type")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="正在更新出品类别......";
						} )
						);
						initType(tokens);
					}
					if (tokens[0]=="tstart")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="准备更新出品类别......";
						} )
						);
						// tstart rebuilds systype.xml the same way, with a TID header under
						// typelist, and loads it into xdoc1.
						if (File.Exists("systype.xml"))
						{
							File.Delete("systype.xml");
						}
						XmlTextWriter xw=new XmlTextWriter("systype.xml",Encoding.UTF8);
						xw.Formatting=Formatting.Indented;
						xw.WriteStartDocument();
						xw.WriteStartElement("typelist");
						xw.WriteStartElement("TID");
						xw.WriteStartElement("CID");
						xw.WriteString("编号");
						xw.WriteEndElement();
						xw.WriteStartElement("TName");
						xw.WriteString("类别名称");
						xw.WriteEndElement();

						xw.WriteEndElement();
						xw.WriteEndElement();

						xw.Flush();
						xw.Close();
						xdoc1=new XmlDocument();
						xdoc1.Load("systype.xml");
						Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1003@upstart");
						golpublic.sockclient.Send(outbytes);
					}
					if (tokens[0]=="tend")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="结束更新出品类别......";
						} )
						);
						Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1002@update");
						golpublic.sockclient.Send(outbytes);						
					}
					if (tokens[0]=="memo")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="正在更新品注信息......";
						} )
						);
						initMemo(tokens);
					}
					if (tokens[0]=="mstart")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="准备更新品注信息......";
						} )
						);
						// mstart rebuilds sysmemo.xml with an MID header under memolist and loads
						// it into xdoc2.
						if (File.Exists("sysmemo.xml"))
						{
							File.Delete("sysmemo.xml");
						}
						XmlTextWriter xw=new XmlTextWriter("sysmemo.xml",Encoding.UTF8);
						xw.Formatting=Formatting.Indented;
						xw.WriteStartDocument();
						xw.WriteStartElement("memolist");
						xw.WriteStartElement("MID");
						xw.WriteStartElement("CID");
						xw.WriteString("编号");
						xw.WriteEndElement();
						xw.WriteStartElement("MName");
						xw.WriteString("品注名称");
						xw.WriteEndElement();
						xw.WriteStartElement("JPrice");
						xw.WriteString("单价");
						xw.WriteEndElement();

						xw.WriteEndElement();
						xw.WriteEndElement();

						xw.Flush();
						xw.Close();
						xdoc2=new XmlDocument();
						xdoc2.Load("sysmemo.xml");
						Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1004@upstart");
						golpublic.sockclient.Send(outbytes);
					}
					// mend only updates the label and sends no request. The loop keeps reading
					// until ok, busy, a closed connection or an error ends it.
					if (tokens[0]=="mend")
					{
						progressBar1.Invoke(new EventHandler(delegate   
						{
							lblmsg.Text="结束更新品注信息......完成";
						} )
						);
					}					
					// busy stops reading without changing any file: blisten is cleared and the
					// loop is left, so the finally below ends the thread.
					if (tokens[0]=="busy")
					{
						MessageBox.Show("系统正忙...请稍后在操作！");
						blisten=false;
						break;
					}
					if (tokens[0]=="ok")
					{
						blisten=false;
						// Closing must run on the UI thread, so it is posted through Invoke.
						progressBar1.Invoke(new EventHandler(delegate   
						{
							this.Close();
						} )
						);
						break;
					}
				}
			}
			catch (SocketException)
			{
				// On a socket error, the client sends 1111@error to the server and returns; the
				// finally still runs.
				Byte[] outbytes=System.Text.Encoding.ASCII.GetBytes(golpublic.golposid+"1111@error");
				golpublic.sockclient.Send(outbytes);
				return;
			}
			finally
			{
				// Runs on every exit, including break and return. thThreadRead is the thread
				// running this method, so it ends itself here.
				thThreadRead.Abort();//这里通过abort方法来停止线程
			}
		}
	}
}
