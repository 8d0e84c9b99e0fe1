/*
 * Drives FrmSelChuPin as a shown form over small data files that Work writes into a fresh working
 * folder. Each test opens the form and works its combo box, radio button, text box and buttons by
 * control name. It then checks which of the eight tiles are visible and what they hold. The last
 * two tests check the syslist.xml that the form writes, the FrmChupin table opened from it, and
 * that leaving deletes the file.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using cpcontrol;
using Xunit;

namespace PocketPDA.Tests
{
    /// <summary>点菜 through FrmSelChuPin as the program shows it, and the order view it opens.</summary>
    public class SelChuPinTests
    {
        static FrmSelChuPin Open()
        {
            FrmSelChuPin form = new FrmSelChuPin();
            form.Show();
            // Messages queued by showing the form are processed before the caller asserts on the
            // tiles.
            Application.DoEvents();
            return form;
        }

        static cpControl Tile(Form form, int n)
        {
            // Find searches nested controls. Indexing element 0 throws if no tile has that number.
            return (cpControl)form.Controls.Find("cpControl" + n, true)[0];
        }

        /// <summary>The names on the visible tiles, in tile order.</summary>
        static string Shown(Form form)
        {
            // Hidden tiles are left out, so a last page of four dishes yields four names.
            return string.Join(" ", Enumerable.Range(1, 8).Select(n => Tile(form, n)).Where(t => t.Visible).Select(t => t.CText));
        }

        static string[] Dishes(int count)
        {
            return Enumerable.Range(1, count).Select(n => "D" + n).ToArray();
        }

        [Fact]
        public void Opening_lists_the_categories_the_first_eight_dishes_and_earlier_picks()
        {
            Work.NewFolder();
            Work.Data(Dishes(10));
            Work.EarlierOrder();
            FrmSelChuPin form = Open();
            ComboBox combo = (ComboBox)form.Controls.Find("comboBox1", true)[0];
            // The header entry TID of systype.xml is not offered as a category.
            Assert.Equal(new object[] { "热菜", "凉菜" }, combo.Items.Cast<object>().ToArray());
            Assert.Equal("菜1 菜2 菜3 菜4 菜5 菜6 菜7 菜8", Shown(form));
            // Dish 2 starts at 1 because EarlierOrder already holds one portion of it. Dish 3 is
            // sold out as Data writes it.
            Assert.Equal(1, Tile(form, 2).Amount);
            Assert.Equal(0, Tile(form, 1).Amount);
            Assert.True(Tile(form, 3).bgq);
            form.Dispose();
        }

        [Fact]
        public void Filtering_by_category_and_by_JP()
        {
            Work.NewFolder();
            Work.Data("JD", "JDX", "XJDY", "XYZ", "AJD");
            FrmSelChuPin form = Open();
            ((ComboBox)form.Controls.Find("comboBox1", true)[0]).SelectedIndex = 1;
            Application.DoEvents();
            // Even-numbered dishes are 凉菜, the second category.
            Assert.Equal("菜2 菜4", Shown(form));

            ((RadioButton)form.Controls.Find("radioButton2", true)[0]).Checked = true;
            form.Controls.Find("textBox1", true)[0].Text = "jd";
            Work.Click(form, "button5");
            // Lower-case "jd" matches JD, JDX, XJDY and AJD anywhere in the code but not XYZ. The
            // result still includes the 热菜 dishes 1, 3 and 5 after 凉菜 was chosen, so this search
            // is not limited to the category.
            Assert.Equal("菜1 菜2 菜3 菜5", Shown(form));
            form.Dispose();
        }

        [Fact]
        public void Paging_forward_and_back_by_eight()
        {
            Work.NewFolder();
            Work.Data(Dishes(20));
            FrmSelChuPin form = Open();
            Work.Click(form, "button3");
            Work.Click(form, "button3");
            // With 20 dishes, two pages forward leaves 17 to 20 on the third page.
            Assert.Equal("菜17 菜18 菜19 菜20", Shown(form));
            Work.Click(form, "button4");
            Assert.Equal("菜9 菜10 菜11 菜12 菜13 菜14 菜15 菜16", Shown(form));
            form.Dispose();
        }

        [Fact]
        public void Tapped_dishes_are_confirmed_into_the_order_list_and_shown_with_totals()
        {
            Work.NewFolder();
            Work.Data(Dishes(10));
            Work.EarlierOrder();
            FrmSelChuPin form = Open();
            // OnClick is protected, so it is reached by reflection. Invoke dispatches to the
            // cpControl override, which adds a portion unless the dish is sold out.
            MethodInfo tap = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (int n in new int[] { 1, 1, 3 }) tap.Invoke(Tile(form, n), new object[] { System.EventArgs.Empty });
            Work.Click(form, "button3");
            Work.Click(form, "button4");
            Assert.Equal(2, Tile(form, 1).Amount);
            // Paging forward and back keeps the two taps on dish 1. The sold-out dish 3 stays at
            // 0.
            Assert.Equal(0, Tile(form, 3).Amount);

            string[][] rows = null;
            // The view's table is read while it is open, then its own 返回 button closes it.
            Work.ClickAndAnswer<FrmChupin>(form, "button1", delegate(Form view)
            {
                rows = ((ListView)view.Controls.Find("listView1", true)[0]).Items.Cast<ListViewItem>()
                    .Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray()).ToArray();
                Work.Click(view, "button1");
            });

            XmlDocument list = new XmlDocument();
            list.Load("syslist.xml");
            Assert.Equal("1001 2 份 11.00", string.Join(" ", new[] { "CID", "amount", "unit", "price" }
                .Select(field => list.SelectSingleNode("chupinlist/C1/" + field).InnerText)));
            Assert.Equal("1002", list.SelectSingleNode("chupinlist/C2/CID").InnerText);
            // Only the tapped dish and the earlier dish 1002 are in the list.
            Assert.Null(list.SelectSingleNode("chupinlist/C3"));
            Assert.Equal(new[] { "菜1", "2", "份", "11.00", "", "", "22.00" }, rows[0]);
            Assert.Equal(new[] { "菜2", "1", "例", "8.00", "少辣", "3", "11.00" }, rows[1]);
            Assert.Equal(2, rows.Length);
        }

        [Fact]
        public void Leaving_drops_the_order_list()
        {
            Work.NewFolder();
            Work.Data(Dishes(2));
            Work.EarlierOrder();
            FrmSelChuPin form = Open();
            Work.Click(form, "button2");
            // The form is left undisposed here.
            Assert.False(File.Exists("syslist.xml"));
        }
    }
}
