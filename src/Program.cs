/*
 * Starts the program by running Form1 as the main window.
 */
using System;
using System.Windows.Forms;

namespace CMOS_EYE2_Viewer
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
