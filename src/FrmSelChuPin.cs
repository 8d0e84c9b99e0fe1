/*
 * Lets the user pick goods and quantities on a small form. Records C1, C2, … under goodslist in
 * sysgoods.xml are loaded into one shared XmlDocument and shown eight at a time in the tile
 * controls, optionally filtered by a category read from systype.xml or by the JP, CName or CID
 * fields. Clicking a tile copies that tile's amount, unit, price, extra price and memo back into
 * its record in memory. On confirm, every record whose amount is not "0" is written to syslist.xml
 * and FrmChupin is shown modally; on exit, syslist.xml is deleted. On load, an existing
 * syslist.xml is first merged into the goods so that earlier choices reappear, and paging state in
 * ipage and ibegin is read and rewritten by showChuPin, so callers reset both to 0 before a fresh
 * listing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml ;
using System.Text;
using System.IO;
using cpcontrol;

namespace PocketPDA
{
	/// <summary>
	/// Summary description for FrmSelChuPin.
	/// </summary>
	public class FrmSelChuPin : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private Panel panel1;
        private Panel panel2;
        private RadioButton radioButton1;
        private ComboBox comboBox1;
        private Button button1;
        private Button button2;
        /// <summary>
        /// The eight tiles sit in panel1 in two columns of four rows, filled in order 1 to 8 by
        /// showChuPin; every tile's Click goes to cpControl1_Click.
        /// </summary>
        private cpControl cpControl1;
        private cpControl cpControl8;
        private cpControl cpControl7;
        private cpControl cpControl6;
        private cpControl cpControl5;
        private cpControl cpControl4;
        private cpControl cpControl3;
        private cpControl cpControl2;
        private RadioButton radioButton2;
        private TextBox textBox1;
        private Button button3;
        private Button button4;
        private RadioButton radioButton4;
        private RadioButton radioButton3;
        private Button button5;

        /// <summary>
        /// Raised by one for each forward page and reset to 0 whenever the listing restarts.
        /// </summary>
        private int pageindex;                      //商品显示当前页
        /// <summary>
        /// Record-number cursor. After showChuPin it holds the number of the last goodslist record
        /// examined while filling the page, so the next forward page starts one above it.
        /// </summary>
        private int ipage;                          //商品记录当前页
        /// <summary>
        /// Record number just before the first one on the current page, e.g. 8 while records 9 to
        /// 16 are shown. The previous-page walk starts from it, and button4 only pages back while
        /// it is above 0.
        /// </summary>
        private int ibegin;                         //商品记录起始页
        /// <summary>
        /// Loaded by xmlLoad and changed only in memory by editChuPin and showSelChuPin; showChuPin
        /// and initChuPin read the current, possibly edited, values.
        /// </summary>
        private XmlDocument xmlDoc;                 //商品XML数据库

		public FrmSelChuPin()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // components is never assigned in InitializeComponent, so the null check keeps Dispose
            // from throwing.
            if ( disposing )
            {
                if ( components != null ) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cpControl8 = new cpcontrol.cpControl();
            this.cpControl7 = new cpcontrol.cpControl();
            this.cpControl6 = new cpcontrol.cpControl();
            this.cpControl5 = new cpcontrol.cpControl();
            this.cpControl4 = new cpcontrol.cpControl();
            this.cpControl3 = new cpcontrol.cpControl();
            this.cpControl2 = new cpcontrol.cpControl();
            this.cpControl1 = new cpcontrol.cpControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.button5 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.cpControl8);
            this.panel1.Controls.Add(this.cpControl7);
            this.panel1.Controls.Add(this.cpControl6);
            this.panel1.Controls.Add(this.cpControl5);
            this.panel1.Controls.Add(this.cpControl4);
            this.panel1.Controls.Add(this.cpControl3);
            this.panel1.Controls.Add(this.cpControl2);
            this.panel1.Controls.Add(this.cpControl1);
            this.panel1.Location = new System.Drawing.Point(3, 61);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(235, 195);
            // 
            // cpControl8
            // 
            this.cpControl8.addPrice = "";
            this.cpControl8.Amount = 0;
            this.cpControl8.BackColor = System.Drawing.Color.White;
            this.cpControl8.bgq = false;
            this.cpControl8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl8.CID = "";
            this.cpControl8.CText = "";
            this.cpControl8.cuteColor1 = System.Drawing.Color.White;
            this.cpControl8.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl8.Location = new System.Drawing.Point(117, 144);
            this.cpControl8.memo = "";
            this.cpControl8.Name = "cpControl8";
            this.cpControl8.price = "";
            this.cpControl8.Size = new System.Drawing.Size(115, 49);
            this.cpControl8.TabIndex = 7;
            this.cpControl8.unit = "";
            this.cpControl8.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl7
            // 
            this.cpControl7.addPrice = "";
            this.cpControl7.Amount = 0;
            this.cpControl7.BackColor = System.Drawing.Color.White;
            this.cpControl7.bgq = false;
            this.cpControl7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl7.CID = "";
            this.cpControl7.CText = "";
            this.cpControl7.cuteColor1 = System.Drawing.Color.White;
            this.cpControl7.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl7.Location = new System.Drawing.Point(3, 144);
            this.cpControl7.memo = "";
            this.cpControl7.Name = "cpControl7";
            this.cpControl7.price = "";
            this.cpControl7.Size = new System.Drawing.Size(115, 49);
            this.cpControl7.TabIndex = 6;
            this.cpControl7.unit = "";
            this.cpControl7.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl6
            // 
            this.cpControl6.addPrice = "";
            this.cpControl6.Amount = 0;
            this.cpControl6.BackColor = System.Drawing.Color.White;
            this.cpControl6.bgq = false;
            this.cpControl6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl6.CID = "";
            this.cpControl6.CText = "";
            this.cpControl6.cuteColor1 = System.Drawing.Color.White;
            this.cpControl6.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl6.Location = new System.Drawing.Point(117, 96);
            this.cpControl6.memo = "";
            this.cpControl6.Name = "cpControl6";
            this.cpControl6.price = "";
            this.cpControl6.Size = new System.Drawing.Size(115, 49);
            this.cpControl6.TabIndex = 5;
            this.cpControl6.unit = "";
            this.cpControl6.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl5
            // 
            this.cpControl5.addPrice = "";
            this.cpControl5.Amount = 0;
            this.cpControl5.BackColor = System.Drawing.Color.White;
            this.cpControl5.bgq = false;
            this.cpControl5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl5.CID = "";
            this.cpControl5.CText = "";
            this.cpControl5.cuteColor1 = System.Drawing.Color.White;
            this.cpControl5.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl5.Location = new System.Drawing.Point(3, 96);
            this.cpControl5.memo = "";
            this.cpControl5.Name = "cpControl5";
            this.cpControl5.price = "";
            this.cpControl5.Size = new System.Drawing.Size(115, 49);
            this.cpControl5.TabIndex = 4;
            this.cpControl5.unit = "";
            this.cpControl5.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl4
            // 
            this.cpControl4.addPrice = "";
            this.cpControl4.Amount = 0;
            this.cpControl4.BackColor = System.Drawing.Color.White;
            this.cpControl4.bgq = false;
            this.cpControl4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl4.CID = "";
            this.cpControl4.CText = "";
            this.cpControl4.cuteColor1 = System.Drawing.Color.White;
            this.cpControl4.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl4.Location = new System.Drawing.Point(117, 48);
            this.cpControl4.memo = "";
            this.cpControl4.Name = "cpControl4";
            this.cpControl4.price = "";
            this.cpControl4.Size = new System.Drawing.Size(115, 49);
            this.cpControl4.TabIndex = 3;
            this.cpControl4.unit = "";
            this.cpControl4.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl3
            // 
            this.cpControl3.addPrice = "";
            this.cpControl3.Amount = 0;
            this.cpControl3.BackColor = System.Drawing.Color.White;
            this.cpControl3.bgq = false;
            this.cpControl3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl3.CID = "";
            this.cpControl3.CText = "";
            this.cpControl3.cuteColor1 = System.Drawing.Color.White;
            this.cpControl3.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl3.Location = new System.Drawing.Point(3, 48);
            this.cpControl3.memo = "";
            this.cpControl3.Name = "cpControl3";
            this.cpControl3.price = "";
            this.cpControl3.Size = new System.Drawing.Size(115, 49);
            this.cpControl3.TabIndex = 2;
            this.cpControl3.unit = "";
            this.cpControl3.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl2
            // 
            this.cpControl2.addPrice = "";
            this.cpControl2.Amount = 0;
            this.cpControl2.BackColor = System.Drawing.Color.White;
            this.cpControl2.bgq = false;
            this.cpControl2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl2.CID = "";
            this.cpControl2.CText = "";
            this.cpControl2.cuteColor1 = System.Drawing.Color.White;
            this.cpControl2.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl2.Location = new System.Drawing.Point(117, 0);
            this.cpControl2.memo = "";
            this.cpControl2.Name = "cpControl2";
            this.cpControl2.price = "";
            this.cpControl2.Size = new System.Drawing.Size(115, 49);
            this.cpControl2.TabIndex = 1;
            this.cpControl2.unit = "";
            this.cpControl2.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // cpControl1
            // 
            this.cpControl1.addPrice = "";
            this.cpControl1.Amount = 0;
            this.cpControl1.BackColor = System.Drawing.Color.White;
            this.cpControl1.bgq = false;
            this.cpControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cpControl1.CID = "";
            this.cpControl1.CText = "";
            this.cpControl1.cuteColor1 = System.Drawing.Color.White;
            this.cpControl1.cuteColor2 = System.Drawing.Color.OrangeRed;
            this.cpControl1.Location = new System.Drawing.Point(3, 0);
            this.cpControl1.memo = "";
            this.cpControl1.Name = "cpControl1";
            this.cpControl1.price = "";
            this.cpControl1.Size = new System.Drawing.Size(115, 49);
            this.cpControl1.TabIndex = 0;
            this.cpControl1.unit = "";
            this.cpControl1.Click += new System.EventHandler(this.cpControl1_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel2.Controls.Add(this.radioButton4);
            this.panel2.Controls.Add(this.radioButton3);
            this.panel2.Controls.Add(this.button5);
            this.panel2.Controls.Add(this.textBox1);
            this.panel2.Controls.Add(this.radioButton2);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.radioButton1);
            this.panel2.Location = new System.Drawing.Point(0, 6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 51);
            // 
            // radioButton4
            // 
            this.radioButton4.Location = new System.Drawing.Point(128, 6);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new System.Drawing.Size(49, 17);
            this.radioButton4.TabIndex = 6;
            this.radioButton4.TabStop = false;
            this.radioButton4.Text = "编号";
            this.radioButton4.Visible = false;
            this.radioButton4.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton3
            // 
            this.radioButton3.Location = new System.Drawing.Point(66, 6);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(49, 17);
            this.radioButton3.TabIndex = 5;
            this.radioButton3.TabStop = false;
            this.radioButton3.Text = "名称";
            this.radioButton3.Visible = false;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(186, 3);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(49, 44);
            this.button5.TabIndex = 4;
            this.button5.Text = "过滤";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(63, 27);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(120, 21);
            this.textBox1.TabIndex = 3;
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new System.Drawing.Point(6, 29);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(49, 17);
            this.radioButton2.TabIndex = 2;
            this.radioButton2.TabStop = false;
            this.radioButton2.Text = "简拼";
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(63, 3);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(120, 22);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.TextChanged += new System.EventHandler(this.comboBox1_TextChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(6, 5);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(51, 19);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.Text = "类别";
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(120, 262);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(55, 29);
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(181, 262);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(56, 29);
            this.button2.TabIndex = 3;
            this.button2.Text = "退出";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(61, 262);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(54, 29);
            this.button3.TabIndex = 7;
            this.button3.Text = "下页";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(4, 262);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(55, 29);
            this.button4.TabIndex = 6;
            this.button4.Text = "上页";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // FrmSelChuPin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "FrmSelChuPin";
            this.Text = "点菜";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.FrmSelChuPin_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// initChuPin reads only xmlDoc, not the controls, so it can build syslist.xml after Close
        /// has been requested. The file is written before FrmChupin is created and shown modally,
        /// and that dialog is closed again once ShowDialog returns.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
            this.initChuPin();
            FrmChupin fFrmChupin = new FrmChupin();
            fFrmChupin.ShowDialog();
            fFrmChupin.Close();
        }

        /// <summary>
        /// Deleting syslist.xml throws away the saved selection, so on the next load showSelChuPin
        /// finds nothing to merge and the goods show their sysgoods.xml values.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (File.Exists("syslist.xml"))
            {
                File.Delete("syslist.xml");
            }
            this.Close();
        }

        /// <summary>
        /// Shared by all four radio buttons, which sit together in panel2 and so act as one group.
        /// Category mode shows the combo box; any other mode shows the name and ID options and
        /// filters on textBox1. Switching mode does not redraw the list; only the filter button or
        /// a combo box text change does.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                radioButton3.Visible = false;
                radioButton4.Visible = false;
                comboBox1.Visible = true;
            }
            else
            {
                radioButton3.Visible = true;
                radioButton4.Visible = true;
                comboBox1.Visible = false;
            }
        }

        /// <summary>
        /// Fills the category combo box by streaming systype.xml. The name of the latest start
        /// element is remembered, and each text node met while that name is TName is added, except
        /// for the one literal label value. End tags do not clear the remembered name.
        /// </summary>
        private void initType()
        {
            comboBox1.Items.Clear();
            XmlNodeReader reader = null;
            try
            {
                string sNode = "", sValue = "";
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources the file refers to, such as a DTD, are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load("systype.xml");
                reader = new XmlNodeReader(doc);
                // This first Read lands on the document's first node; the loop's own Read then
                // moves past it before anything is inspected.
                reader.Read();
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            sNode = reader.Name;
                            break;

                        case XmlNodeType.Text:
                            if (sNode.Equals("TName"))
                            { 
                                sValue = reader.Value; 
                                if (sValue != "类别名称") 
                                {
                                    comboBox1.Items.Add(sValue); 
                                } 
                            }
                            break;
                    }
                }
            }
            finally
            {
                // The reader is closed even if loading or parsing throws; the exception still
                // reaches the Load handler.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the shared goods document with a fresh copy of sysgoods.xml, dropping any
        /// in-memory edits. It must run before showSelChuPin and showChuPin, which both dereference
        /// xmlDoc.
        /// </summary>
        private void xmlLoad()
        {
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load("sysgoods.xml");
        }

        /// <summary>
        /// Order matters: categories, then the goods document, then the merge of a saved
        /// syslist.xml into it, and only then the first page, so the tiles show merged amounts.
        /// ipage and ibegin are still 0 here, so the page starts at record C1.
        /// </summary>
        private void FrmSelChuPin_Load(object sender, EventArgs e)
        {
            initType();
            xmlLoad();
            showSelChuPin();
            showChuPin("", "", pageindex, true);
        }

        /// <summary>
        /// Fills the eight tiles with one page of goodslist records by walking record numbers in
        /// xmlDoc. Forward starts one above ipage and fills tiles 1 to 8; backward starts at ibegin
        /// and fills tiles 8 down to 1. sT and sV are overwritten from the search controls whenever
        /// those hold text. Example with 20 unfiltered records: load shows 1–8 (ipage 8, ibegin 0),
        /// next shows 9–16 (ipage 16, ibegin 8), and previous then shows 1–8 again (ipage 8, ibegin
        /// 0).
        /// </summary>
        private void showChuPin(string sT, string sV, int page, bool bNext)
        {
            XmlNode xmlNode; string bString;
            int index = 0;
            // Kept so that a forward call that finds no record at all can put ibegin back.
            int ioldbegin = ibegin;
            // Going backward, the first record found goes into the last tile.
            if (!bNext) { index = 7; }
            if (ipage < 0) { ipage = 0; }
            // Backward, the page before the current one ends at ibegin, the record just before the
            // first tile shown. Forward, the current cursor is the record before the new page's
            // first one, so it becomes the new ibegin.
            if (!bNext) 
            { 
                ipage = ibegin; 
            }
            else 
            { 
                ibegin = ipage; 
            }
            // A filter applies only when its input holds text. Category mode with an empty combo
            // box, or a text mode with an empty box, lists every record.
            if (radioButton1.Checked)
            {
                if (comboBox1.Text != "") 
                { 
                    sT = "type";
                    sV = comboBox1.Text;
                }
            }
            else
            { 
                if (radioButton2.Checked) 
                {
                    if (textBox1.Text != "") 
                    {
                        sT = "JP";
                        sV = textBox1.Text; 
                    }
                }
                if (radioButton3.Checked)
                {
                    if (textBox1.Text != "")
                    {
                        sT = "CName";
                        sV = textBox1.Text;
                    }
                }
                if (radioButton4.Checked)
                {
                    if (textBox1.Text != "")
                    {
                        sT = "CID";
                        sV = textBox1.Text;
                    }
                }
            }
            // With a filter, all tiles are hidden up front, so a search without matches leaves an
            // empty panel. The search text is upper-cased, but the stored field is compared as it
            // is.
            if (sT != "") 
            {
                this.cpControl1.Visible = false;
                this.cpControl2.Visible = false;
                this.cpControl3.Visible = false;
                this.cpControl4.Visible = false;
                this.cpControl5.Visible = false;
                this.cpControl6.Visible = false;
                this.cpControl7.Visible = false;
                this.cpControl8.Visible = false;
                sV = sV.ToUpper();
            }
            try
            {
                // Ends when all eight tiles are filled (index 8 forward, -1 backward) or the
                // records run out. index moves only when a record is shown, so records that do not
                // match use no tile.
                while (index < 8 && index >= 0)
                {
                    if (bNext) 
                    { 
                        ipage = ipage + 1;
                    }
                    // Record numbers start at 1, so walking backward past C1 ends the page early;
                    // tiles not filled by then stay hidden.
                    if (ipage <= 0)
                    {
                        break;
                    }
                    if (sT == "")
                    {
                        // Unfiltered, a record counts as present as long as its CName element
                        // exists.
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CName");
                        if (xmlNode == null)
                        {
                            // Running out of records before any tile is filled moves the cursor
                            // back to where it was. Paging forward at the end then leaves the
                            // cursor on the last real record and ibegin on the start of the page
                            // already on screen, which stays visible.
                            if (index == 0)
                            {
                                if (!bNext) { ipage = ipage + 1; } else { ipage = ipage - 1; ibegin = ioldbegin; }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            bString = xmlNode.InnerText;
                        }
                    }
                    else
                    {
                        // Filtered, the record's sT field is read, and a record without that field
                        // is treated as the end of the list.
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/" + sT);
                        if (xmlNode == null)
                        {
                            if (index == 0)
                            {
                                if (!bNext) { ipage = ipage + 1; } else { ipage = ipage - 1; }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            string tString = xmlNode.InnerText;
                            string fString = "";
                            // fString is the start of the field, as long as the search text; it
                            // stays empty when the field is not longer than the search text.
                            if (tString.Length > sV.Length) 
                            { 
                                fString = tString.Substring(0, sV.Length); 
                            }
                            // Together the three tests accept any field that contains the search
                            // text: at a position above 0, as the whole value, or as its start.
                            // Example: "JD" matches "JDK" (start), "XJD" (IndexOf 1) and "JD"
                            // (equal), but not "JK".
                            if ((tString.IndexOf(sV) > 0) || (tString == sV) || (fString == sV))
                            {
                                // The tile caption always comes from CName, whichever field was
                                // matched.
                                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CName");
                                bString = xmlNode.InnerText;
                            }
                            else 
                            {
                                // A miss uses no tile. Backward, the cursor steps down here;
                                // forward, it steps up at the top of the loop.
                                if(!bNext) ipage = ipage - 1;
                                continue; 
                            }
                        }
                    }
                    // Forward, the old page is hidden only when the new page's first record is
                    // found. Tiles that later records do not fill stay hidden, which is how a
                    // short last page shows fewer tiles.
                    if (index == 0)
                    {
                        if (bNext)
                        {
                            this.cpControl1.Visible = false;
                            this.cpControl2.Visible = false;
                            this.cpControl3.Visible = false;
                            this.cpControl4.Visible = false;
                            this.cpControl5.Visible = false;
                            this.cpControl6.Visible = false;
                            this.cpControl7.Visible = false;
                            this.cpControl8.Visible = false;
                        }
                        // Every field of record C{ipage} must exist and amount must parse as an
                        // Int32, or the call throws. The same copy is repeated for tiles 2 to 8 at
                        // their own positions.
                        this.cpControl1.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl1.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl1.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl1.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl1.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl1.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl1.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        // Any gq value other than the exact text "0" sets the flag, an empty value
                        // included.
                        if (bString == "0") { cpControl1.bgq = false; } else { cpControl1.bgq = true; }
                        // The record number kept in Tag is what cpControl1_Click hands to
                        // editChuPin to find the record again.
                        this.cpControl1.Tag = ipage.ToString();
                        this.cpControl1.Visible = true;
                    }
                    if (index == 1)
                    {
                        this.cpControl2.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl2.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl2.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl2.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl2.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl2.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl2.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl2.bgq = false; } else { cpControl2.bgq = true; }
                        this.cpControl2.Tag = ipage.ToString();
                        this.cpControl2.Visible = true;
                    }
                    if (index == 2)
                    {
                        this.cpControl3.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl3.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl3.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl3.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl3.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl3.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl3.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl3.bgq = false; } else { cpControl3.bgq = true; }
                        this.cpControl3.Tag = ipage.ToString();
                        this.cpControl3.Visible = true;
                    }
                    if (index == 3)
                    {
                        this.cpControl4.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl4.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl4.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl4.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl4.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl4.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl4.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl4.bgq = false; } else { cpControl4.bgq = true; }
                        this.cpControl4.Tag = ipage.ToString();
                        this.cpControl4.Visible = true;
                    }
                    if (index == 4)
                    {
                        this.cpControl5.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl5.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl5.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl5.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl5.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl5.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl5.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl5.bgq = false; } else { cpControl5.bgq = true; }
                        this.cpControl5.Tag = ipage.ToString();
                        this.cpControl5.Visible = true;
                    }
                    if (index == 5)
                    {
                        this.cpControl6.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl6.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl6.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl6.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl6.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl6.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl6.memo = xmlNode.InnerText;
                        this.cpControl6.Tag = ipage.ToString();
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                            bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl6.bgq = false; } else { cpControl6.bgq = true; }
                        this.cpControl6.Visible = true;
                    }
                    if (index == 6)
                    {
                        this.cpControl7.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl7.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl7.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl7.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl7.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl7.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl7.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl7.bgq = false; } else { cpControl7.bgq = true; }
                        this.cpControl7.Tag = ipage.ToString();
                        this.cpControl7.Visible = true;
                    }
                    if (index == 7)
                    {
                        // Backward, the page is cleared when its first record is found, and that
                        // record lands in tile 8.
                        if (!bNext)
                        {
                            this.cpControl1.Visible = false;
                            this.cpControl2.Visible = false;
                            this.cpControl3.Visible = false;
                            this.cpControl4.Visible = false;
                            this.cpControl5.Visible = false;
                            this.cpControl6.Visible = false;
                            this.cpControl7.Visible = false;
                            this.cpControl8.Visible = false;
                        }
                        this.cpControl8.CText = bString;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/amount");
                        this.cpControl8.Amount = Int32.Parse(xmlNode.InnerText);
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/CID");
                        this.cpControl8.CID = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/unit");
                        this.cpControl8.unit = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/price");
                        this.cpControl8.price = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/addprice");
                        this.cpControl8.addPrice = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/cmemo");
                        this.cpControl8.memo = xmlNode.InnerText;
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + ipage.ToString() + "/gq");
                        bString = xmlNode.InnerText;
                        if (bString == "0") { cpControl8.bgq = false; } else { cpControl8.bgq = true; }
                        this.cpControl8.Tag = ipage.ToString();
                        this.cpControl8.Visible = true;
                    }
                    // Forward, ipage already moved at the top of the loop; backward, it steps down
                    // after each record shown.
                    if (!bNext) { index = index - 1; } else { index = index + 1; }
                    if (!bNext) ipage = ipage - 1;
                }
            }
            finally
            {
                // Backward, the walk went down from the old ibegin, so the bounds are swapped,
                // with index as the temporary: ipage becomes the old ibegin (the last record now
                // shown) and ibegin becomes the record reached below the first one shown. This
                // also runs when a field lookup threw.
                if (!bNext)
                {
                    index = ibegin; ibegin = ipage; ipage = index;
                }
            }
        }

        /// <summary>
        /// Writes a tile's values into goods record C{CID} in xmlDoc; CID here is the record number
        /// taken from the tile's Tag. This method does not save the document; initChuPin later
        /// copies the values into syslist.xml. amount is skipped when absent, but price, unit,
        /// addprice and cmemo must exist or the call throws.
        /// </summary>
        private void editChuPin(String CID, String Amount,String unit,String price,String addprice,String memo)
        {
            XmlNode xmlNode;
            xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + CID + "/amount");
            if (xmlNode != null) xmlNode.InnerText = Amount;
            xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + CID + "/price");
            xmlNode.InnerText = price;
            xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + CID + "/unit");
            xmlNode.InnerText = unit;
            xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + CID + "/addprice");
            xmlNode.InnerText = addprice;
            xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + CID + "/cmemo");
            xmlNode.InnerText = memo;
        }

        /// <summary>
        /// Starts the listing again from record C1 with the current filter settings.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            pageindex = 0;
            ipage = 0; ibegin = 0;
            showChuPin("", "", pageindex, true);
        }

        /// <summary>
        /// A visible last tile means the page was full, so a short or empty page stops paging
        /// forward. Without a filter, a full page that ends on the last record still allows one
        /// more click, which finds nothing and keeps the page shown.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (this.cpControl8.Visible)
            {
                pageindex++;
                showChuPin("", "", pageindex, true);
            }
        }

        /// <summary>
        /// ibegin is 0 on the first page, so paging back stops there.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (ibegin > 0) showChuPin("", "", pageindex, false);
        }

        /// <summary>
        /// Picking or typing a category restarts the listing from C1. This also runs outside
        /// category mode, but then the combo box text is not used as a filter.
        /// </summary>
        private void comboBox1_TextChanged(object sender, EventArgs e)
        {
            pageindex = 0;
            ipage = 0; ibegin = 0;
            showChuPin("", "", pageindex, true);
        }

        /// <summary>
        /// Shared Click handler of all eight tiles. It writes the clicked tile's current values
        /// back to the goods record whose number the tile's Tag holds.
        /// </summary>
        private void cpControl1_Click(object sender, EventArgs e)
        {
            editChuPin(((cpControl)sender).Tag.ToString(), ((cpControl)sender).Amount.ToString(), ((cpControl)sender).unit, ((cpControl)sender).price, ((cpControl)sender).addPrice, ((cpControl)sender).memo);
        }

        /// <summary>
        /// Rebuilds syslist.xml. It first writes one CNO record holding a caption for each column,
        /// then adds C1, C2, … for every goods record whose amount is not "0", in goods order. CNo
        /// keeps the goods record number, which showSelChuPin later uses to merge the values back.
        /// Example: goods C1 "0", C2 "3", C3 "1" give list C1 with CNo 2 and list C2 with CNo 3.
        /// </summary>
        private void initChuPin()
        {
            XmlDocument xDoc;
            XmlNode xmlNode;

            if (System.IO.File.Exists("syslist.xml")) { System.IO.File.Delete("syslist.xml"); }

            XmlTextWriter writer = new XmlTextWriter("syslist.xml", System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            // The root chupinlist holds a CNO element with the column captions; showSelChuPin
            // reads only C1, C2, … names, so it never reads this element.
            writer.WriteStartElement("chupinlist");
            writer.WriteStartElement("CNO");
            writer.WriteStartElement("CID");
            writer.WriteString("编号");
            writer.WriteEndElement();
            writer.WriteStartElement("CName");
            writer.WriteString("出品名称");
            writer.WriteEndElement();
            writer.WriteStartElement("unit");
            writer.WriteString("单位");
            writer.WriteEndElement();
            writer.WriteStartElement("amount");
            writer.WriteString("数量");
            writer.WriteEndElement();
            writer.WriteStartElement("price");
            writer.WriteString("单价");
            writer.WriteEndElement();
            writer.WriteStartElement("cmemo");
            writer.WriteString("品注");
            writer.WriteEndElement();
            writer.WriteStartElement("addprice");
            writer.WriteString("另加");
            writer.WriteEndElement();
            writer.WriteStartElement("total");
            writer.WriteString("合计");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            // The writer is flushed and closed before the same file is loaded back below.
            writer.Flush();
            writer.Close();

            xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load("syslist.xml");
            int i=1, j=0;
            // Walks goods C1, C2, … until a record has no amount element, and saves the list both
            // after each added record and at that end.
            while (true)
            {
                j++;
                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/amount");
                if (xmlNode == null) { xDoc.Save("syslist.xml"); return; }
                string aString = xmlNode.InnerText;
                string tString;
                // Amounts are compared as text, so only the exact string "0" counts as not chosen;
                // "00" or an empty value would be listed.
                if (aString != "0")
                {
                    XmlNode root = xDoc.SelectSingleNode("chupinlist");
                    // i counts only the records added, so list numbers run 1, 2, 3 without gaps
                    // even when goods are skipped.
                    XmlElement newCNO = xDoc.CreateElement("C" + i.ToString());
                    XmlElement newCNo = xDoc.CreateElement("CNo");
                    newCNo.InnerText = j.ToString();
                    newCNO.AppendChild(newCNo);
                    XmlElement newCID = xDoc.CreateElement("CID");
                    xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/CID");
                    newCID.InnerText = xmlNode.InnerText;
                    newCNO.AppendChild(newCID);
                    XmlElement newCName = xDoc.CreateElement("CName");
                    xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/CName");
                    newCName.InnerText = xmlNode.InnerText;
                    newCNO.AppendChild(newCName);
                    XmlElement newunit = xDoc.CreateElement("unit");
                    xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/unit");
                    tString = xmlNode.InnerText;
                    // An empty unit falls back to unit1, which must then exist.
                    if (tString == "")
                    {
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/unit1");
                        tString = xmlNode.InnerText;
                    }
                    newunit.InnerText = tString;
                    newCNO.AppendChild(newunit);
                    XmlElement newamount = xDoc.CreateElement("amount");
                    newamount.InnerText = aString;
                    newCNO.AppendChild(newamount);
                    XmlElement newprice = xDoc.CreateElement("price");
                    xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/price");
                    tString = xmlNode.InnerText;
                    // An empty price falls back to price1 the same way.
                    if (tString == "")
                    {
                        xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/price1");
                        tString = xmlNode.InnerText;
                    }
                    newprice.InnerText = tString;
                    newCNO.AppendChild(newprice);
                    XmlElement newcmemo = xDoc.CreateElement("cmemo");
                    xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/cmemo");
                    newcmemo.InnerText = xmlNode.InnerText;
                    newCNO.AppendChild(newcmemo);
                    XmlElement newaddprice = xDoc.CreateElement("addprice");
                    xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + j.ToString() + "/addprice");
                    newaddprice.InnerText = xmlNode.InnerText;
                    newCNO.AppendChild(newaddprice);
                    XmlElement newtotal = xDoc.CreateElement("total");
                    // total is written empty for every record.
                    newtotal.InnerText = "";
                    newCNO.AppendChild(newtotal);
                    root.AppendChild(newCNO);
                    xDoc.Save("syslist.xml");
                    i++;
                }
            }
        }

        /// <summary>
        /// Merges a previously written syslist.xml back into the goods document, so choices made
        /// earlier show again. Each list record C1, C2, … names its goods record in CNo, and
        /// amount, unit, price, addprice and cmemo are copied there. Since initChuPin may have
        /// stored unit1 or price1 in place of an empty unit or price, those values now land in unit
        /// and price.
        /// </summary>
        private void showSelChuPin()
        {
            // Without a saved list there is nothing to merge, and the goods keep their
            // sysgoods.xml values.
            if (!File.Exists("syslist.xml")) { return; }

            XmlDocument xDoc;
            XmlNode xmlNode;
            xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load("syslist.xml");

            int i = 1;
            while (true)
            {
                xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString() + "/CNo");
                // The first list number without CNo ends the merge.
                if (xmlNode == null) {return; }
                string bString = xmlNode.InnerText;

                xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString() + "/amount");
                string aString = xmlNode.InnerText;
                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + bString + "/amount");
                // A missing goods amount is skipped, but the goods unit, price, addprice and cmemo
                // below must exist or the call throws.
                if (xmlNode != null) xmlNode.InnerText = aString;

                xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString() + "/unit");
                aString = xmlNode.InnerText;
                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + bString + "/unit");
                xmlNode.InnerText = aString;

                xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString() + "/price");
                aString = xmlNode.InnerText;
                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + bString + "/price");
                xmlNode.InnerText = aString;

                xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString() + "/addprice");
                aString = xmlNode.InnerText;
                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + bString + "/addprice");
                xmlNode.InnerText = aString;

                xmlNode = xDoc.SelectSingleNode("chupinlist/C" + i.ToString() + "/cmemo");
                aString = xmlNode.InnerText;
                xmlNode = xmlDoc.SelectSingleNode("goodslist/C" + bString + "/cmemo");
                xmlNode.InnerText = aString;

                i++;
            }
        }
    }
}
