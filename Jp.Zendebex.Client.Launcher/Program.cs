/*
 * Main carries [STAThread], as Windows Forms requires. Run blocks in Application.Run until
 * MainForm closes, and the using block then disposes Instance.
 */
using System;
using System.Windows.Forms;
using Jp.Zendebex.Client.Core;


namespace Jp.Zendebex.Client.Launcher
{
	class Program : AbstractProgram
	{
		#region field

		public static readonly Program Instance = new Program();

		#endregion

		#region function

		[STAThread]
		static void Main()
		{
			// トレイ常駐なので、二重起動時は何もせずに終了する
			using( Instance )
			{
				Instance.Start( MultipleLaunchedReaction.Exit );
			}
		}

		protected override void Run()
		{
			Application.Run( new MainForm() );
		}

		#endregion
	}
}
