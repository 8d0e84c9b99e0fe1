/*
 * Shows the order list from syslist.xml in the working folder as a seven-column table. Each
 * numbered entry becomes one row with a computed total, and the 返回 button closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace PocketPDA
{
	/// <summary>
	/// The order view: lists the dishes that 点菜 wrote to syslist.xml, each with its total.
	/// </summary>
	public class FrmChupin : Form
	{
		private MainMenu mainMenu1;
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader7;
		private Button button1;

		public FrmChupin()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mainMenu1 = new MainMenu();
			this.listView1 = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.columnHeader3 = new ColumnHeader();
			this.columnHeader4 = new ColumnHeader();
			this.columnHeader5 = new ColumnHeader();
			this.columnHeader6 = new ColumnHeader();
			this.columnHeader7 = new ColumnHeader();
			this.button1 = new Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.Add(this.columnHeader1);
			this.listView1.Columns.Add(this.columnHeader2);
			this.listView1.Columns.Add(this.columnHeader3);
			this.listView1.Columns.Add(this.columnHeader4);
			this.listView1.Columns.Add(this.columnHeader5);
			this.listView1.Columns.Add(this.columnHeader6);
			this.listView1.Columns.Add(this.columnHeader7);
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(3, 3);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(234, 253);
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "出品名称";
			this.columnHeader1.Width = 70;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "数量";
			this.columnHeader2.Width = 35;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "单位";
			this.columnHeader3.Width = 35;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "单价";
			this.columnHeader4.Width = 45;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "品注";
			this.columnHeader5.Width = 45;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "另加";
			this.columnHeader6.Width = 35;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "合计";
			this.columnHeader7.Width = 50;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(181, 262);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(56, 29);
			this.button1.TabIndex = 1;
			this.button1.Text = "返回";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// FrmChupin
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.listView1);
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.mainMenu1;
			this.Name = "FrmChupin";
			this.Text = "出品";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.FrmChupin_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lists the entries C1, C2, ... of syslist.xml up to the first gap. The total, which 点菜
		/// leaves empty, is amount times price plus the surcharge; an empty surcharge counts as 0.
		/// </summary>
		private void FrmChupin_Load(object sender, EventArgs e)
		{
			XmlDocument xDoc = new XmlDocument();
			// With no resolver, the file's DTD and external entities are not fetched.
			xDoc.XmlResolver = null;
			// The relative path resolves against the current working folder. A missing file makes
			// Load throw before any row is added.
			xDoc.Load("syslist.xml");
			int i = 1;
			while (true)
			{
				// Entries are read in order, so an entry after a gap in the numbering is never
				// shown.
				XmlNode xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString());
				if (xmlNode == null) { return; }
				string amount = xmlNode.SelectSingleNode("amount").InnerText;
				string price = xmlNode.SelectSingleNode("price").InnerText;
				string addprice = xmlNode.SelectSingleNode("addprice").InnerText;
				// Decimal keeps the scale of its operands. For example, 2 × 11.00 gives 22.00, and
				// 1 × 8.00 + 3 gives 11.00.
				decimal total = Decimal.Parse(amount) * Decimal.Parse(price);
				// An empty surcharge is skipped because Decimal.Parse would throw on it.
				if (addprice != "") { total = total + Decimal.Parse(addprice); }
				// The cells follow the column order: name, amount, unit, price, note, surcharge,
				// total.
				this.listView1.Items.Add(new ListViewItem(new string[] {
					xmlNode.SelectSingleNode("CName").InnerText, amount,
					xmlNode.SelectSingleNode("unit").InnerText, price,
					xmlNode.SelectSingleNode("cmemo").InnerText, addprice, total.ToString() }));
				i++;
			}
		}

		//返回
		private void button1_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
