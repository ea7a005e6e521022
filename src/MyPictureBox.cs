/*
 * PictureBox whose size is set from numeric text and whose picture is set through methods.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CMOS_EYE2_Viewer
{
	public class MyPictureBox : System.Windows.Forms.PictureBox
	{
		public void SetHeight(string text)
		{
			// Null text gives 0; non-numeric text throws.
			this.Height=Convert.ToInt32(text);
		}

		public void SetWidth(string text)
		{
			this.Width=Convert.ToInt32(text);
		}

		public void SetImage(Image image)
		{
			this.Image=image;
		}
	}
}
