using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace cpcontrol
{
    /// <summary>
    /// One dish tile of the 点菜 screen. It shows the dish name on a gradient, the amount ordered
    /// and 沽清 when the dish is sold out. A tap orders one more portion before Click is raised.
    /// </summary>
    public class cpControl : UserControl
    {
        private string cText = "";
        private int amount;
        private bool bGQ;
        private Color color1 = Color.White;
        private Color color2 = Color.OrangeRed;

        public string CID { get; set; }             //出品编号
        public string unit { get; set; }            //单位
        public string price { get; set; }           //单价
        public string addPrice { get; set; }        //另加
        public string memo { get; set; }            //品注

        public string CText                         //出品名称
        {
            get { return cText; }
            set { cText = value; Invalidate(); }
        }

        public int Amount                           //数量
        {
            get { return amount; }
            set { amount = value; Invalidate(); }
        }

        public bool bgq                             //沽清
        {
            get { return bGQ; }
            set { bGQ = value; Invalidate(); }
        }

        public Color cuteColor1
        {
            get { return color1; }
            set { color1 = value; Invalidate(); }
        }

        public Color cuteColor2
        {
            get { return color2; }
            set { color2 = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rc = this.ClientRectangle;
            LinearGradientBrush brush = new LinearGradientBrush(rc, color1, color2, LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(brush, rc);
            brush.Dispose();
            e.Graphics.DrawString(cText, this.Font, Brushes.Black, new RectangleF(2, 2, rc.Width - 4, rc.Height - 18));
            if (amount > 0)
            {
                e.Graphics.DrawString(amount.ToString(), this.Font, Brushes.Blue, rc.Width - 30, rc.Height - 16);
            }
            if (bGQ)
            {
                e.Graphics.DrawString("沽清", this.Font, Brushes.Red, 2, rc.Height - 16);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// A tap orders one more portion, except on a sold-out tile. The amount is counted first, so
        /// the form's Click handler already reads the new value.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (!bGQ) { Amount = amount + 1; }
            base.OnClick(e);
        }
    }
}
