using System;
using System.Windows.Forms;

namespace PocketPDA
{
	public class Program
	{
		/// <summary>
		/// The PDA first offers the update of the base data, then the ordering screen. FrmUpdate is
		/// disposed so that its reader thread is stopped when 退出 was pressed during a wait.
		/// </summary>
		[STAThread]
		static void Main()
		{
			golpublic.setServerIP();
			golpublic.setsockclient();
			using (FrmUpdate fFrmUpdate = new FrmUpdate())
			{
				fFrmUpdate.ShowDialog();
			}
			new FrmSelChuPin().ShowDialog();
		}
	}
}
