/*
 * Drives Form1 through its own buttons and text boxes and checks the result against a scene
 * picture that the stub serial port also reads. The constructor draws the scene, saves it and
 * points CMOS_EYE2_SCENE at it before the form is made, since the stub reads that variable in
 * Open. A timer closes every "Recieve Done" box. WaitFor pumps window messages until the form's
 * asynchronous replies arrive, and AssertPictures compares the result pixel by pixel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CMOS_EYE2_Viewer;
using Xunit;

// Each job through Form1 as the program joins it: its own buttons clicked, the result read off the form.
// The board is stubs/SerialPort.cs, looking at a scene picture made here.
public class Form1Tests : IDisposable
{
	private string scenePath=Path.Combine(Path.GetTempPath(),"cmos-eye2-scene.png");
	private Bitmap scene=new Bitmap(160,120);
	private Form1 form;
	private Timer closer=new Timer();

	public Form1Tests()
	{
		for(int y=0;y<120;y++){
			for(int x=0;x<160;x++){
				// Red runs 0 to 255 across, green 240 down to 2, and blue with x+y, so, for
				// example, pixel (159,119) gives blue 278*255/278 = 255.
				scene.SetPixel(x,y,Color.FromArgb(x*255/159,240-y*2,(x+y)*255/278));
			}
		}
		scene.Save(scenePath);
		Environment.SetEnvironmentVariable("CMOS_EYE2_SCENE",scenePath);
		form=new Form1();
		form.Show();
		//the frame jobs end in MessageBox "Recieve Done": close it, on whichever thread it is
		closer.Interval=100;
		// BeginInvoke runs Close on the thread that owns each box, which need not be the test
		// thread.
		closer.Tick+=delegate { foreach(Form f in Boxes())	f.BeginInvoke(new MethodInvoker(f.Close)); };
		closer.Start();
	}

	public void Dispose()
	{
		// Waits until any box still open is closed before the form and timer are disposed.
		WaitFor(() => Boxes().Length==0);
		closer.Dispose();
		form.Dispose();
	}

	private Form[] Boxes()
	{
		return Application.OpenForms.Cast<Form>().Where(f => f.Text=="Recieve Done").ToArray();
	}

	private void WaitFor(Func<bool> done)
	{
		DateTime end=DateTime.Now.AddSeconds(30);
		while(!done()){
			Assert.True(DateTime.Now<end,"timed out");
			// Without DoEvents, the closer timer and the form's invoked updates could not run on
			// this thread while it waits.
			Application.DoEvents();
			System.Threading.Thread.Sleep(10);
		}
	}

	private T Get<T>(string name) where T : Control
	{
		// Searches nested containers too and takes the first match.
		return (T)form.Controls.Find(name,true)[0];
	}

	private void Click(string name)
	{
		Get<Button>(name).PerformClick();
	}

	private void WriteMode(int mode, int x, int y, int w, int h)
	{
		Get<TextBox>("xTextBox").Text=x.ToString();
		Get<TextBox>("yTextBox").Text=y.ToString();
		Get<TextBox>("wTextBox").Text=w.ToString();
		Get<TextBox>("hTextBox").Text=h.ToString();
		Get<ComboBox>("winModeComboBox").SelectedIndex=mode;
		Click("modeWriteButton");
	}

	private static int Luma(Color c)
	{
		return (int)Math.Round(0.299*c.R+0.587*c.G+0.114*c.B);
	}

	//pictureBox1 against the scene from (x0, y0), every step-th pixel; the channel pictures beside it
	private void AssertPictures(int x0, int y0, int w, int h, int step, int mode, bool withChannels=true)
	{
		WaitFor(() => Get<PictureBox>("pictureBox1").Image!=null && (!withChannels || Get<PictureBox>("pictureBoxB").Image!=null));
		Bitmap pic=(Bitmap)Get<PictureBox>("pictureBox1").Image;
		Assert.Equal(new Size(w,h),pic.Size);
		Assert.Equal(new Size(w,h),Get<PictureBox>("pictureBox1").Size);
		bool yuv=mode>3 && mode<8;
		Bitmap[] channels=new[]{"pictureBoxR","pictureBoxG","pictureBoxB"}.Select(n => (Bitmap)Get<PictureBox>(n).Image).ToArray();
		// Grey is off only by rounding. YUV chroma is averaged over each pixel pair. RGB565 keeps
		// 5 bits of red and blue, so up to 7 can be lost.
		int tolerance=mode<4 ? 1 : yuv ? 5 : 7;
		for(int y=0;y<h;y++){
			for(int x=0;x<w;x++){
				Color s=scene.GetPixel(x0+x*step,y0+y*step);
				Color p=pic.GetPixel(x,y);
				// Modes below 4 are grey, so each channel should hold the scene's luma.
				int[] expected=mode<4 ? new int[]{Luma(s),Luma(s),Luma(s)} : new int[]{s.R,s.G,s.B};
				int[] got={p.R,p.G,p.B};
				for(int i=0;i<3;i++){
					Assert.True(Math.Abs(expected[i]-got[i])<=tolerance,$"pixel {x},{y} channel {i}: {got[i]}, scene {expected[i]}");
					if(!withChannels || yuv)	continue;
					Color c=channels[i].GetPixel(x,y);
					// Each channel picture should hold only its own channel: equal at index i, and
					// the other two are zero because the sum equals it.
					Assert.Equal(got[i],new[]{c.R,c.G,c.B}[i]);
					Assert.Equal(got[i],c.R+c.G+c.B);
				}
			}
		}
	}

	[Fact]
	public void RegisterWriteThenRead()
	{
		Get<TextBox>("writeTextBox1").Text="18";
		Get<TextBox>("writeTextBox2").Text="99";
		Click("writeButton");
		Get<TextBox>("readTextBox1").Text="18";
		Click("readButton2");
		// The reply bytes are the header, length, command, register and value, each followed by a
		// space.
		Assert.Equal("170 3 5 18 99 ",Get<RichTextBox>("resultRichTextBox").Text);
	}

	[Fact]
	public void ModeWriteThenRead()
	{
		WriteMode(12,10,20,40,30);
		Click("modeReadButton");
		string[] shown=new string[]{"xRichTextBox","yRichTextBox","wRichTextBox","hRichTextBox","modeRichTextBox"}.Select(n => Get<RichTextBox>(n).Text).ToArray();
		Assert.Equal(new[]{"10","20","40","30","12"},shown);
	}

	/// <summary>
	/// The stub's step is 1&lt;&lt;(mode%4) over the whole scene, so mode 1 gives 160/2 by 120/2 =
	/// 80x60 and mode 10 gives 40x30. Mode 12 reads the window itself.
	/// </summary>
	[Theory]
	[InlineData(1,0,0,80,60,2)]	//grey 80x60
	[InlineData(4,0,0,160,120,1)]	//CbYCrY 160x120
	[InlineData(10,0,0,40,30,4)]	//RGB565 40x30
	[InlineData(12,10,20,40,30,1)]	//window
	public void FrameReadWired(int mode, int x, int y, int w, int h, int step)
	{
		WriteMode(mode,x,y,w,h);
		Click("readButton");
		AssertPictures(x,y,w,h,step,mode);
	}

	[Fact]
	public void SplitRead()
	{
		Click("radioReadButton");
		AssertPictures(0,0,160,120,1,4);
	}

	[Theory]
	[InlineData("readRadioButton")]
	[InlineData("readRadioButton2")]
	public void FrameReadWireless(string button)
	{
		Click(button);
		AssertPictures(0,0,160,120,1,4);
	}

	[Theory]
	[InlineData(9,0,0,80,60,2)]	//RGB565 80x60
	[InlineData(12,10,20,30,30,1)]	//window, its rows padded to 4 bytes in the bitmap
	public void VideoTest(int mode, int x, int y, int w, int h, int step)
	{
		WriteMode(mode,x,y,w,h);
		Get<TextBox>("playTimesTextBox").Text="2";
		Click("playButton");
		// Video frames are checked without the channel pictures.
		AssertPictures(x,y,w,h,step,mode,false);
	}
}
