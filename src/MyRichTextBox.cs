/*
 * RichTextBox whose whole text is replaced through a method call.
 */
using System;
using System.Windows.Forms;

namespace CMOS_EYE2_Viewer
{
	public class MyRichTextBox : System.Windows.Forms.RichTextBox
	{
		public void SetText(string text)
		{
			this.Text=text;
		}
	}
}
