/*
 * A Windows Forms viewer that talks to a camera board over a serial port at 460800 baud. It sends
 * short command frames and turns the returned pixel bytes into bitmaps. Every frame sent starts
 * with the byte 170, then a count of the bytes after it, then a command code and its arguments.
 * Image bytes arrive in one of two ways: through the DataReceived handler, which decodes BW,
 * CbYCrY or RGB565 data into a full image plus three per-channel views, or through button handlers
 * that detach that handler, poll the port themselves and reattach it before returning. The mode
 * combo box's selected index decides both how many bytes an image takes and how they are decoded.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CMOS_EYE2_Viewer
{
	/// <summary>
	/// A single form holds both the controls and all the serial protocol code. The port and the
	/// custom boxes are fields set up once in the constructor and shared by every handler.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Signature used to marshal the string-taking setters (SetText, SetHeight, SetWidth) onto
		/// the UI thread through Invoke.
		/// </summary>
		private delegate void TextSet(string text);
		private delegate void Invali();
		/// <summary>
		/// Signature used to hand a finished Bitmap to SetImage through Invoke.
		/// </summary>
		private delegate void ImageSet(Image image);
		/// <summary>
		/// Created with the designer container as its owner, given its handshake and DataReceived
		/// hookup in InitializeComponent, and configured and opened in the constructor.
		/// </summary>
		private System.IO.Ports.SerialPort serialPort1;
		private System.Windows.Forms.Button readButton;
		private System.Windows.Forms.Button writeButton;
		private System.Windows.Forms.Button readButton2;
		private System.Windows.Forms.TextBox writeTextBox1;
		private System.Windows.Forms.TextBox writeTextBox2;
		private System.Windows.Forms.TextBox readTextBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox yTextBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox xTextBox;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox hTextBox;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox wTextBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Button playButton;
		private System.Windows.Forms.TextBox playTimesTextBox;
		private System.Windows.Forms.Label label5;

		/// <summary>
		/// These are created and placed in the constructor rather than in InitializeComponent.
		/// pictureBox1 shows the decoded image, and the R, G and B boxes show one channel each.
		/// </summary>
		private MyPictureBox pictureBox1;
		private MyPictureBox pictureBoxR;
		private MyPictureBox pictureBoxG;
		private MyPictureBox pictureBoxB;
		/// <summary>
		/// Read-only output boxes, also built in the constructor. resultRichTextBox shows a
		/// register-read reply, and the other five show settings read back by modeReadButton_Click.
		/// </summary>
		private MyRichTextBox resultRichTextBox;
		private MyRichTextBox xRichTextBox;
		private MyRichTextBox yRichTextBox;
		private MyRichTextBox wRichTextBox;
		private MyRichTextBox hRichTextBox;
		private MyRichTextBox modeRichTextBox;
		private System.Windows.Forms.Button modeReadButton;
		private System.Windows.Forms.Button modeWriteButton;
		/// <summary>
		/// Outgoing command frame. Each sender reallocates it as a fresh 10-byte array and writes
		/// only its first few bytes to the port.
		/// </summary>
		private byte[] sendData = null;
		private System.Windows.Forms.ComboBox winModeComboBox;
		private System.Windows.Forms.Button radioReadButton;
		private System.Windows.Forms.Button readRadioButton;
		private System.Windows.Forms.Button readRadioButton2;

		private byte[] rcvData = new byte[40];
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Form1()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			pictureBox1=new MyPictureBox();
			pictureBoxR=new MyPictureBox();
			pictureBoxG=new MyPictureBox();
			pictureBoxB=new MyPictureBox();

			// The port is opened here, so the form can only be built when COM4 opens; Open throws
			// otherwise. The infinite read timeout lets ReadByte in the receive handler block
			// until every image byte arrives, and the 500000-byte buffer holds more than a full
			// 38400-byte frame.
			serialPort1.PortName = "COM4"; //ポートの設定
			serialPort1.BaudRate = 460800; //ボーレートの設定
			serialPort1.Handshake = System.IO.Ports.Handshake.RequestToSend; //フローの有無の設定
			serialPort1.Parity = System.IO.Ports.Parity.None; //パリティビットの設定
			serialPort1.ReadTimeout = System.IO.Ports.SerialPort.InfiniteTimeout; //受信時のタイムアウト時間
			serialPort1.ReadBufferSize=500000; //受信バッファのサイズ設定
			serialPort1.Open(); //シリアルポートを開く

			// Four 160x120 boxes form a 2x2 grid: the full image at top left, the red or Cr view
			// below it, the green or luma view at top right, and the blue or Cb view below that.
			pictureBox1.Location = new System.Drawing.Point(21,246);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new System.Drawing.Size(160, 120);
			pictureBox1.TabStop = false;

			pictureBoxR.Location = new System.Drawing.Point(21,386);
			pictureBoxR.Name = "pictureBoxR";
			pictureBoxR.Size = new System.Drawing.Size(160, 120);
			pictureBoxR.TabStop = false;

			pictureBoxG.Location = new System.Drawing.Point(201,246);
			pictureBoxG.Name = "pictureBoxG";
			pictureBoxG.Size = new System.Drawing.Size(160, 120);
			pictureBoxG.TabStop = false;

			pictureBoxB.Location = new System.Drawing.Point(201,386);
			pictureBoxB.Name = "pictureBoxB";
			pictureBoxB.Size = new System.Drawing.Size(160, 120);
			pictureBoxB.TabStop = false;

			// Width 600 and height 20+360*2 = 740 enlarge the form past the designer's ClientSize
			// so the picture grid below the buttons is visible.
			this.Size=new Size(600,20+360*2);
			this.Controls.Add(pictureBox1);
			this.Controls.Add(pictureBoxR);
			this.Controls.Add(pictureBoxG);
			this.Controls.Add(pictureBoxB);

			this.resultRichTextBox = new MyRichTextBox();
			this.resultRichTextBox.Location = new System.Drawing.Point(236, 46);
			this.resultRichTextBox.Name = "resultRichTextBox";
			this.resultRichTextBox.Size = new System.Drawing.Size(120, 22);
			this.resultRichTextBox.ReadOnly = true;
			this.resultRichTextBox.Text = "";
			this.Controls.Add(this.resultRichTextBox);
			// Adding the box to groupBox1 after the form moves it, since a control has one parent,
			// so its Location is measured inside the group box.
			this.groupBox1.Controls.Add(this.resultRichTextBox);

			this.xRichTextBox = new MyRichTextBox();
			this.xRichTextBox.Location = new System.Drawing.Point(105, 50);
			this.xRichTextBox.Name = "xRichTextBox";
			this.xRichTextBox.Size = new System.Drawing.Size(24, 22);
			this.xRichTextBox.ReadOnly = true;
			this.xRichTextBox.Text = "";
			this.Controls.Add(this.xRichTextBox);
			// The same reparenting into groupBox2 applies to all five readback boxes. Their x
			// positions match the editable text boxes above them.
			this.groupBox2.Controls.Add(this.xRichTextBox);

			this.yRichTextBox = new MyRichTextBox();
			this.yRichTextBox.Location = new System.Drawing.Point(156, 50);
			this.yRichTextBox.Name = "yRichTextBox";
			this.yRichTextBox.Size = new System.Drawing.Size(24, 22);
			this.yRichTextBox.ReadOnly = true;
			this.yRichTextBox.Text = "";
			this.Controls.Add(this.yRichTextBox);
			this.groupBox2.Controls.Add(this.yRichTextBox);

			this.wRichTextBox = new MyRichTextBox();
			this.wRichTextBox.Location = new System.Drawing.Point(204, 50);
			this.wRichTextBox.Name = "wRichTextBox";
			this.wRichTextBox.Size = new System.Drawing.Size(24, 22);
			this.wRichTextBox.ReadOnly = true;
			this.wRichTextBox.Text = "";
			this.Controls.Add(this.wRichTextBox);
			this.groupBox2.Controls.Add(this.wRichTextBox);

			this.hRichTextBox = new MyRichTextBox();
			this.hRichTextBox.Location = new System.Drawing.Point(255, 50);
			this.hRichTextBox.Name = "hRichTextBox";
			this.hRichTextBox.Size = new System.Drawing.Size(24, 22);
			this.hRichTextBox.ReadOnly = true;
			this.hRichTextBox.Text = "";
			this.Controls.Add(this.hRichTextBox);
			this.groupBox2.Controls.Add(this.hRichTextBox);

			this.modeRichTextBox = new MyRichTextBox();
			this.modeRichTextBox.Location = new System.Drawing.Point(325, 50);
			this.modeRichTextBox.Name = "modeRichTextBox";
			this.modeRichTextBox.Size = new System.Drawing.Size(149, 22);
			this.modeRichTextBox.ReadOnly = true;
			this.modeRichTextBox.Text = "";
			this.Controls.Add(this.modeRichTextBox);
			this.groupBox2.Controls.Add(this.modeRichTextBox);

			// Index 4 selects CbYCrY 160x120 as the starting mode. The receive handler and
			// playButton_Click read this index to size and decode each image.
			winModeComboBox.SelectedIndex=4;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the designer container, which also owns serialPort1
			// because the port was constructed with it.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
			this.readButton = new System.Windows.Forms.Button();
			this.writeButton = new System.Windows.Forms.Button();
			this.readButton2 = new System.Windows.Forms.Button();
			this.writeTextBox1 = new System.Windows.Forms.TextBox();
			this.writeTextBox2 = new System.Windows.Forms.TextBox();
			this.readTextBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.winModeComboBox = new System.Windows.Forms.ComboBox();
			this.hTextBox = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.wTextBox = new System.Windows.Forms.TextBox();
			this.modeReadButton = new System.Windows.Forms.Button();
			this.modeWriteButton = new System.Windows.Forms.Button();
			this.yTextBox = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.xTextBox = new System.Windows.Forms.TextBox();
			this.radioReadButton = new System.Windows.Forms.Button();
			this.readRadioButton = new System.Windows.Forms.Button();
			this.readRadioButton2 = new System.Windows.Forms.Button();
			this.playButton = new System.Windows.Forms.Button();
			this.playTimesTextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			//
			// serialPort1
			//
			this.serialPort1.Handshake = System.IO.Ports.Handshake.RequestToSend;
			this.serialPort1.RtsEnable = true;
			this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
			//
			// readButton
			//
			this.readButton.Location = new System.Drawing.Point(12, 178);
			this.readButton.Name = "readButton";
			this.readButton.Size = new System.Drawing.Size(180, 23);
			this.readButton.TabIndex = 0;
			this.readButton.Text = "画像読み取り（有線）命令8";
			this.readButton.UseVisualStyleBackColor = true;
			this.readButton.Click += new System.EventHandler(this.readButton_Click);
			//
			// writeButton
			//
			this.writeButton.Location = new System.Drawing.Point(6, 18);
			this.writeButton.Name = "writeButton";
			this.writeButton.Size = new System.Drawing.Size(75, 23);
			this.writeButton.TabIndex = 3;
			this.writeButton.Text = "ﾚｼﾞｽﾀ Write";
			this.writeButton.UseVisualStyleBackColor = true;
			this.writeButton.Click += new System.EventHandler(this.writeButton_Click);
			//
			// readButton2
			//
			this.readButton2.Location = new System.Drawing.Point(6, 47);
			this.readButton2.Name = "readButton2";
			this.readButton2.Size = new System.Drawing.Size(75, 23);
			this.readButton2.TabIndex = 4;
			this.readButton2.Text = "ﾚｼﾞｽﾀ read";
			this.readButton2.UseVisualStyleBackColor = true;
			this.readButton2.Click += new System.EventHandler(this.readButton2_Click);
			//
			// writeTextBox1
			//
			this.writeTextBox1.Location = new System.Drawing.Point(145, 16);
			this.writeTextBox1.Name = "writeTextBox1";
			this.writeTextBox1.Size = new System.Drawing.Size(35, 19);
			this.writeTextBox1.TabIndex = 5;
			this.writeTextBox1.Text = "78";
			//
			// writeTextBox2
			//
			this.writeTextBox2.Location = new System.Drawing.Point(233, 16);
			this.writeTextBox2.Name = "writeTextBox2";
			this.writeTextBox2.Size = new System.Drawing.Size(32, 19);
			this.writeTextBox2.TabIndex = 6;
			this.writeTextBox2.Text = "0";
			//
			// readTextBox1
			//
			this.readTextBox1.Location = new System.Drawing.Point(145, 47);
			this.readTextBox1.Name = "readTextBox1";
			this.readTextBox1.Size = new System.Drawing.Size(35, 19);
			this.readTextBox1.TabIndex = 7;
			this.readTextBox1.Text = "78";
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(87, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 12);
			this.label1.TabIndex = 8;
			this.label1.Text = "ﾚｼﾞｽﾀNo.";
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(186, 19);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(41, 12);
			this.label2.TabIndex = 9;
			this.label2.Text = "設定値";
			//
			// label3
			//
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(87, 52);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(52, 12);
			this.label3.TabIndex = 10;
			this.label3.Text = "ﾚｼﾞｽﾀNo.";
			//
			// label4
			//
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(186, 50);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(41, 12);
			this.label4.TabIndex = 11;
			this.label4.Text = "設定値";
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.readButton2);
			this.groupBox1.Controls.Add(this.writeButton);
			this.groupBox1.Controls.Add(this.writeTextBox2);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.writeTextBox1);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.readTextBox1);
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(375, 80);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "ｶﾒﾗﾚｼﾞｽﾀ設定";
			//
			// groupBox2
			//
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.label13);
			this.groupBox2.Controls.Add(this.label14);
			this.groupBox2.Controls.Add(this.label15);
			this.groupBox2.Controls.Add(this.label12);
			this.groupBox2.Controls.Add(this.winModeComboBox);
			this.groupBox2.Controls.Add(this.hTextBox);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.wTextBox);
			this.groupBox2.Controls.Add(this.modeReadButton);
			this.groupBox2.Controls.Add(this.modeWriteButton);
			this.groupBox2.Controls.Add(this.yTextBox);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.xTextBox);
			this.groupBox2.Location = new System.Drawing.Point(12, 92);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(494, 80);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "画面設定";
			//
			// label7
			//
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(290, 56);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(29, 12);
			this.label7.TabIndex = 22;
			this.label7.Text = "ﾓｰﾄﾞ";
			//
			// label9
			//
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(237, 56);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(17, 12);
			this.label9.TabIndex = 21;
			this.label9.Text = "高";
			//
			// label13
			//
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(186, 56);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(17, 12);
			this.label13.TabIndex = 20;
			this.label13.Text = "幅";
			//
			// label14
			//
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(138, 56);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(12, 12);
			this.label14.TabIndex = 19;
			this.label14.Text = "Y";
			//
			// label15
			//
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(87, 56);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(12, 12);
			this.label15.TabIndex = 18;
			this.label15.Text = "X";
			//
			// label12
			//
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(290, 23);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(29, 12);
			this.label12.TabIndex = 17;
			this.label12.Text = "ﾓｰﾄﾞ";
			//
			// winModeComboBox
			//
			this.winModeComboBox.BackColor = System.Drawing.Color.White;
			this.winModeComboBox.FormattingEnabled = true;
			this.winModeComboBox.Items.AddRange(new object[] {
			"0: BW 160x120",
			"1: BW  80x60",
			"2: BW  40x30",
			"3: BW  20x15",
			"4:CbYCrY 160x120",
			"5:CbYCrY  80x60",
			"6:CbYCrY  40x30",
			"7:CbYCrY  20x15",
			"8: RGB565 160x120",
			"9: RGB565  80x60",
			"10:RGB565  40x30",
			"11:RGB565  20x15",
			"12:Window mode"});
			this.winModeComboBox.Location = new System.Drawing.Point(325, 16);
			this.winModeComboBox.Name = "winModeComboBox";
			this.winModeComboBox.Size = new System.Drawing.Size(149, 20);
			this.winModeComboBox.TabIndex = 16;
			//
			// hTextBox
			//
			this.hTextBox.Location = new System.Drawing.Point(255, 16);
			this.hTextBox.Name = "hTextBox";
			this.hTextBox.Size = new System.Drawing.Size(24, 19);
			this.hTextBox.TabIndex = 13;
			this.hTextBox.Text = "120";
			//
			// label10
			//
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(237, 23);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(17, 12);
			this.label10.TabIndex = 15;
			this.label10.Text = "高";
			//
			// label11
			//
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(186, 23);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(17, 12);
			this.label11.TabIndex = 14;
			this.label11.Text = "幅";
			//
			// wTextBox
			//
			this.wTextBox.Location = new System.Drawing.Point(204, 16);
			this.wTextBox.Name = "wTextBox";
			this.wTextBox.Size = new System.Drawing.Size(24, 19);
			this.wTextBox.TabIndex = 12;
			this.wTextBox.Text = "160";
			//
			// modeReadButton
			//
			this.modeReadButton.Location = new System.Drawing.Point(6, 47);
			this.modeReadButton.Name = "modeReadButton";
			this.modeReadButton.Size = new System.Drawing.Size(75, 23);
			this.modeReadButton.TabIndex = 4;
			this.modeReadButton.Text = "設定read";
			this.modeReadButton.UseVisualStyleBackColor = true;
			this.modeReadButton.Click += new System.EventHandler(this.modeReadButton_Click);
			//
			// modeWriteButton
			//
			this.modeWriteButton.Location = new System.Drawing.Point(6, 18);
			this.modeWriteButton.Name = "modeWriteButton";
			this.modeWriteButton.Size = new System.Drawing.Size(75, 23);
			this.modeWriteButton.TabIndex = 3;
			this.modeWriteButton.Text = "設定Write";
			this.modeWriteButton.UseVisualStyleBackColor = true;
			this.modeWriteButton.Click += new System.EventHandler(this.modeWriteButton_Click);
			//
			// yTextBox
			//
			this.yTextBox.Location = new System.Drawing.Point(156, 16);
			this.yTextBox.Name = "yTextBox";
			this.yTextBox.Size = new System.Drawing.Size(24, 19);
			this.yTextBox.TabIndex = 6;
			this.yTextBox.Text = "0";
			//
			// label6
			//
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(138, 23);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(12, 12);
			this.label6.TabIndex = 9;
			this.label6.Text = "Y";
			//
			// label8
			//
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(87, 23);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(12, 12);
			this.label8.TabIndex = 8;
			this.label8.Text = "X";
			//
			// xTextBox
			//
			this.xTextBox.Location = new System.Drawing.Point(105, 16);
			this.xTextBox.Name = "xTextBox";
			this.xTextBox.Size = new System.Drawing.Size(24, 19);
			this.xTextBox.TabIndex = 5;
			this.xTextBox.Text = "0";
			//
			// radioReadButton
			//
			this.radioReadButton.Location = new System.Drawing.Point(12, 207);
			this.radioReadButton.Name = "radioReadButton";
			this.radioReadButton.Size = new System.Drawing.Size(180, 23);
			this.radioReadButton.TabIndex = 16;
			this.radioReadButton.Text = "画像読み取り(分割）命令9";
			this.radioReadButton.UseVisualStyleBackColor = true;
			this.radioReadButton.Click += new System.EventHandler(this.radioReadButton_Click);
			//
			// readRadioButton
			//
			this.readRadioButton.Location = new System.Drawing.Point(207, 178);
			this.readRadioButton.Name = "readRadioButton";
			this.readRadioButton.Size = new System.Drawing.Size(180, 23);
			this.readRadioButton.TabIndex = 17;
			this.readRadioButton.Text = "画像読み取り（無線）命令10";
			this.readRadioButton.UseVisualStyleBackColor = true;
			this.readRadioButton.Click += new System.EventHandler(this.readRadioButton_Click);
			//
			// readRadioButton2
			//
			this.readRadioButton2.Location = new System.Drawing.Point(393, 178);
			this.readRadioButton2.Name = "readRadioButton2";
			this.readRadioButton2.Size = new System.Drawing.Size(180, 23);
			this.readRadioButton2.TabIndex = 18;
			this.readRadioButton2.Text = "画像読み取り（無線）命令11";
			this.readRadioButton2.UseVisualStyleBackColor = true;
			this.readRadioButton2.Click += new System.EventHandler(this.readRadioButton2_Click);

			//
			// playButton
			//
			this.playButton.Location = new System.Drawing.Point(207, 207);
			this.playButton.Name = "playButton";
			this.playButton.Size = new System.Drawing.Size(180, 23);
			this.playButton.TabIndex = 19;
			this.playButton.Text = "動画テスト";
			this.playButton.UseVisualStyleBackColor = true;
			this.playButton.Click += new System.EventHandler(this.playButton_Click);

			this.playTimesTextBox.Location = new System.Drawing.Point(393, 211);
			this.playTimesTextBox.Name = "playTimesTextBox";
			this.playTimesTextBox.Size = new System.Drawing.Size(44, 19);
			this.playTimesTextBox.TabIndex = 23;
			this.playTimesTextBox.Text = "10";
			//
			// label5
			//
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(443, 218);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(65, 12);
			this.label5.TabIndex = 23;
			this.label5.Text = "回連続表示";

			//
			// Form1
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 12);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(592, 342);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.playTimesTextBox);
			this.Controls.Add(this.playButton);
			this.Controls.Add(this.readRadioButton2);
			this.Controls.Add(this.readRadioButton);
			this.Controls.Add(this.radioReadButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.readButton);
			this.Controls.Add(this.groupBox1);
			this.Name = "Form1";
			this.Text = "CMOS-EYE2 Viewer";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Sends the 3-byte frame 170, 1, 8, where byte 1 counts the single command byte after it.
		/// The image reply is not read here but by serialPort1_DataReceived once bytes arrive.
		/// </summary>
		private void readButton_Click(object sender, System.EventArgs e)
		{
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=1;
			sendData[2]=8;
			serialPort1.Write(sendData, 0, 3);
		}

		/// <summary>
		/// Runs on the port's background thread when bytes arrive. It unhooks itself so arrivals
		/// during the read can't start a second run, reads one whole image with blocking ReadByte
		/// calls, and decodes it by mode. It then hands four bitmaps to the UI thread with Invoke
		/// and hooks itself back up.
		/// </summary>
		private void serialPort1_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
		{
			serialPort1.DataReceived-=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);

			// Holds up to 38500 bytes; the largest preset, 160x120 at 2 bytes per pixel, needs
			// 38400.
			byte[] rcvDataTemp2=new byte[38500];

			// These defaults stand for CbYCrY 160x120 and stay in force when the switch matches no
			// case, for example when SelectedIndex is -1.
			int bytesToRead=38400;
			int picWidth=160;
			int picHeight=120;

			// Byte counts follow width*height*bytes per pixel. BW uses 1 byte, so 160x120 gives
			// 19200; CbYCrY and RGB565 use 2, so 80x60 gives 9600.
			switch(winModeComboBox.SelectedIndex){
				case 0:	//WnodMode0: BW(8bit) 160x120
					bytesToRead=19200;
					picWidth=160;
					picHeight=120;
					break;
				case 1:	//WnodMode1: BW(8bit) 80x60
					bytesToRead=4800;
					picWidth=80;
					picHeight=60;
					break;
				case 2:	//WnodMode2: BW(8bit) 40x30
					bytesToRead=1200;
					picWidth=40;
					picHeight=30;
					break;
				case 3:	//WnodMode3: BW(8bit) 20x15
					bytesToRead=300;
					picWidth=20;
					picHeight=15;
					break;
				case 4:	//WnodMode4: CbYCrY422(8bit) 160x120
					bytesToRead=38400;
					picWidth=160;
					picHeight=120;
					break;
				case 5:	//WnodMode5: CbYCrY422(8bit) 80x60
					bytesToRead=9600;
					picWidth=80;
					picHeight=60;
					break;
				case 6:	//WnodMode6: CbYCrY422(8bit) 40x30
					bytesToRead=2400;
					picWidth=40;
					picHeight=30;
					break;
				case 7:	//WnodMode7: CbYCrY422(8bit) 20x15
					bytesToRead=600;
					picWidth=20;
					picHeight=15;
					break;
				case 8:	//WnodMode8: RGB565(16bit) 160x120
					bytesToRead=38400;
					picWidth=160;
					picHeight=120;
					break;
				case 9:	//WnodMode9: RGB565(16bit) 80x60
					bytesToRead=9600;
					picWidth=80;
					picHeight=60;
					break;
				case 10:	//WnodMode10: RGB565(16bit) 40x30
					bytesToRead=2400;
					picWidth=40;
					picHeight=30;
					break;
				case 11:	//WnodMode11: RGB565(16bit) 20x15
					bytesToRead=600;
					picWidth=20;
					picHeight=15;
					break;
				case 12:	//WnodMode12: Window
					// Window mode takes its size from the text boxes at 2 bytes per pixel, so
					// 100x50 reads 10000 bytes. Convert.ToInt32 throws on non-numeric text.
					picWidth=Convert.ToInt32(wTextBox.Text);
					picHeight=Convert.ToInt32(hTextBox.Text);
					bytesToRead=Convert.ToInt32(wTextBox.Text)*Convert.ToInt32(hTextBox.Text)*2;
					break;
				default:
					break;
			}

			// Each ReadByte blocks under the infinite timeout until the next byte arrives, so
			// decoding never starts on a partial image.
			for(int a=0;a<bytesToRead;a++){
				rcvDataTemp2[a]=(byte)serialPort1.ReadByte();
			}

			Bitmap bitmapTemp=new Bitmap(picWidth,picHeight);
			Bitmap bitmapTempR=new Bitmap(picWidth,picHeight);
			Bitmap bitmapTempG=new Bitmap(picWidth,picHeight);
			Bitmap bitmapTempB=new Bitmap(picWidth,picHeight);

			int countTemp=0;
			byte r,g,b;
			// Indices 8 to 11 are RGB565 with two bytes per pixel, high byte first.
			if(winModeComboBox.SelectedIndex>7 && winModeComboBox.SelectedIndex<12){	//RGB565(16bit) Mode
				for(int y=0;y<picHeight;y++){
					for(int x=0;x<picWidth;x++){
						// Red is the top 5 bits of the first byte; green is the low 3 bits of the
						// first byte plus the top 3 of the second; blue is the low 5 bits of the
						// second. Each is shifted to fill 8 bits, so bytes 0x07, 0xE0 give r=0,
						// g=224+28=252, b=0.
						r=(byte)(rcvDataTemp2[countTemp]&0xf8);
						g=(byte)(((rcvDataTemp2[countTemp]&0x07)<<5)+((rcvDataTemp2[countTemp+1]&0xe0)>>3));
						b=(byte)((rcvDataTemp2[countTemp+1]&0x1f)<<3);
						bitmapTemp.SetPixel(x,y,Color.FromArgb(r,g,b));
						bitmapTempR.SetPixel(x,y,Color.FromArgb(r,0,0));
						bitmapTempG.SetPixel(x,y,Color.FromArgb(0,g,0));
						bitmapTempB.SetPixel(x,y,Color.FromArgb(0,0,b));
						countTemp+=2;
					}
				}
			}
			else if(winModeComboBox.SelectedIndex>-1 && winModeComboBox.SelectedIndex<4){	//BW(8bit) Mode
				for(int y=0;y<picHeight;y++){
					for(int x=0;x<picWidth;x++){
						// BW has one byte per pixel, copied to all three channels, so each channel
						// view repeats the same grey levels in its own colour.
						r=rcvDataTemp2[countTemp];
						g=r;
						b=r;
						bitmapTemp.SetPixel(x,y,Color.FromArgb(r,g,b));
						bitmapTempR.SetPixel(x,y,Color.FromArgb(r,0,0));
						bitmapTempG.SetPixel(x,y,Color.FromArgb(0,g,0));
						bitmapTempB.SetPixel(x,y,Color.FromArgb(0,0,b));
						countTemp++;
					}
				}
			}
			else if(winModeComboBox.SelectedIndex>3 && winModeComboBox.SelectedIndex<8){	//CbYCrY422(16bit) Mode
				// Each 4-byte group Cb, Y0, Cr, Y1 covers two pixels that share one Cb and Cr.
				// That is why x steps by 2 and countTemp by 4.
				for(int y=0;y<picHeight;y++){
					for(int x=0;x<picWidth;x+=2){
						double cb=rcvDataTemp2[countTemp];
						double luma=rcvDataTemp2[countTemp+1];
						double cr=rcvDataTemp2[countTemp+2];
						byte m0,m1,m2;
						// Converts YCbCr to RGB with luma offset 16 and chroma centred on 128,
						// clamped by chkmax and then truncated by the byte cast. Y=16 with
						// Cb=Cr=128 gives black, and Y=235 gives 1.164*219=254.9, stored as 254.
						m0=(byte)chkmax(1.164*(luma-16)+1.596*(cr-128));
						m1=(byte)chkmax(1.164*(luma-16)-0.391*(cb-128)-0.813*(cr-128));
						m2=(byte)chkmax(1.164*(luma-16)+2.018*(cb-128));
						bitmapTemp.SetPixel(x,y,Color.FromArgb(m0,m1,m2));
						// In this mode the side views show raw components rather than RGB
						// channels: Cr in red, luma as grey, and Cb in blue.
						bitmapTempR.SetPixel(x,y,Color.FromArgb(Convert.ToByte(cr),0,0));
						bitmapTempG.SetPixel(x,y,Color.FromArgb(Convert.ToByte(luma),Convert.ToByte(luma),Convert.ToByte(luma)));
						bitmapTempB.SetPixel(x,y,Color.FromArgb(0,0,Convert.ToByte(cb)));
						
						cb=rcvDataTemp2[countTemp];
						cr=rcvDataTemp2[countTemp+2];
						luma=rcvDataTemp2[countTemp+3];
						m0=(byte)chkmax(1.164*(luma-16)+1.596*(cr-128));
						m1=(byte)chkmax(1.164*(luma-16)-0.391*(cb-128)-0.813*(cr-128));
						m2=(byte)chkmax(1.164*(luma-16)+2.018*(cb-128));
						bitmapTemp.SetPixel(x+1,y,Color.FromArgb(m0,m1,m2));
						bitmapTempR.SetPixel(x+1,y,Color.FromArgb(Convert.ToByte(cr),0,0));
						bitmapTempG.SetPixel(x+1,y,Color.FromArgb(Convert.ToByte(luma),Convert.ToByte(luma),Convert.ToByte(luma)));
						bitmapTempB.SetPixel(x+1,y,Color.FromArgb(0,0,Convert.ToByte(cb)));

						countTemp+=4;
					}
				}
			}
			else if(winModeComboBox.SelectedIndex==12){	//Window Mode
				// Window mode decodes as RGB565, exactly like indices 8 to 11, over the width and
				// height taken from the text boxes.
				for(int y=0;y<picHeight;y++){
					for(int x=0;x<picWidth;x++){
						r=(byte)(rcvDataTemp2[countTemp]&0xf8);
						g=(byte)(((rcvDataTemp2[countTemp]&0x07)<<5)+((rcvDataTemp2[countTemp+1]&0xe0)>>3));
						b=(byte)((rcvDataTemp2[countTemp+1]&0x1f)<<3);
						bitmapTemp.SetPixel(x,y,Color.FromArgb(r,g,b));
						bitmapTempR.SetPixel(x,y,Color.FromArgb(r,0,0));
						bitmapTempG.SetPixel(x,y,Color.FromArgb(0,g,0));
						bitmapTempB.SetPixel(x,y,Color.FromArgb(0,0,b));
						countTemp+=2;
					}
				}
			}
			// Each box gets its height, then width, then image through Invoke, which runs the
			// setter on the UI thread and waits for it to finish.
			this.Invoke(new TextSet(pictureBox1.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBox1.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBox1.SetImage),new object[]{bitmapTemp});//Invokeを使用してdelegateに処理を依頼

			this.Invoke(new TextSet(pictureBoxR.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBoxR.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBoxR.SetImage),new object[]{bitmapTempR});//Invokeを使用してdelegateに処理を依頼

			this.Invoke(new TextSet(pictureBoxG.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBoxG.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBoxG.SetImage),new object[]{bitmapTempG});//Invokeを使用してdelegateに処理を依頼

			this.Invoke(new TextSet(pictureBoxB.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBoxB.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBoxB.SetImage),new object[]{bitmapTempB});//Invokeを使用してdelegateに処理を依頼

 			// The handler is reattached before the message box, which reports how many bytes
 			// remain buffered beyond the image just read. The box holds this thread until it is
 			// closed.
 			serialPort1.DataReceived+=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			MessageBox.Show("Buffer="+serialPort1.BytesToRead.ToString(),"Recieve Done");
		}

		/// <summary>
		/// Clamps a value into 0..255 so the byte cast that follows can't wrap: -20 becomes 0, 300
		/// becomes 255, and 100.7 passes through unchanged.
		/// </summary>
		private double chkmax(double a){
			double b=a;
			if(a>255)	b=255;
			if(a<0)	b=0;
			return b;
		}

		/// <summary>
		/// Sends 170, 3, 4, register number, value. Convert.ToByte throws unless each box holds a
		/// whole number from 0 to 255.
		/// </summary>
		private void writeButton_Click(object sender, System.EventArgs e)
		{
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=3;
			sendData[2]=4;
			sendData[3]=Convert.ToByte(writeTextBox1.Text);
			sendData[4]=Convert.ToByte(writeTextBox2.Text);
			serialPort1.Write(sendData, 0, 5);
		}

		/// <summary>
		/// Runs on the UI thread. The image handler is detached first so it doesn't consume the
		/// reply, then the frame 170, 2, 5, register is sent, and a fixed one-second sleep gives
		/// the board time to answer.
		/// </summary>
		private void readButton2_Click(object sender, System.EventArgs e)
		{
			serialPort1.DataReceived-=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=2;
			sendData[2]=5;
			sendData[3]=Convert.ToByte(readTextBox1.Text);
			serialPort1.Write(sendData, 0, 4);
			System.Threading.Thread.Sleep(1000);

			// Takes whatever is buffered after the sleep and shows each byte as a decimal value
			// followed by a space, so bytes 12 and 34 appear as "12 34 ". An empty buffer gives an
			// empty string.
			int bytesToRead=serialPort1.BytesToRead;

			string readStr="";
			for(int a=0;a<bytesToRead;a++){
				readStr+=Convert.ToString(serialPort1.ReadByte())+" ";
			}
			this.Invoke(new TextSet(resultRichTextBox.SetText),new object[]{readStr});//Invokeを使用してdelegateに処理を依頼
			serialPort1.DataReceived+=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
		}

		/// <summary>
		/// Sends x, y, width, height and the mode index as bytes 3 to 7 after the header 170, 6, 3.
		/// Each box must hold 0..255, so a 160x120 window fits, and the mode byte is 12 for window
		/// mode.
		/// </summary>
		private void modeWriteButton_Click(object sender, System.EventArgs e)
		{
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=6;
			sendData[2]=3;
			sendData[3]=Convert.ToByte(xTextBox.Text);
			sendData[4]=Convert.ToByte(yTextBox.Text);
			sendData[5]=Convert.ToByte(wTextBox.Text);
			sendData[6]=Convert.ToByte(hTextBox.Text);
			sendData[7]=(byte)winModeComboBox.SelectedIndex;
			serialPort1.Write(sendData, 0, 8);
		}

		/// <summary>
		/// Sends 170, 1, 2, waits one second and reads every buffered byte into a 100-byte array.
		/// Offsets 3 to 7 are shown as x, y, width, height and mode, the same offsets
		/// modeWriteButton_Click writes. Bytes that never arrived show as 0.
		/// </summary>
		private void modeReadButton_Click(object sender, System.EventArgs e)
		{
			serialPort1.DataReceived-=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=1;
			sendData[2]=2;
			serialPort1.Write(sendData, 0, 3);
			System.Threading.Thread.Sleep(1000);

			int bytesToRead=serialPort1.BytesToRead;
			byte[] readData=new byte[100];
			for(int a=0;a<bytesToRead;a++){
				readData[a]=(byte)serialPort1.ReadByte();
			}
			this.Invoke(new TextSet(xRichTextBox.SetText),new object[]{readData[3].ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(yRichTextBox.SetText),new object[]{readData[4].ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(wRichTextBox.SetText),new object[]{readData[5].ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(hRichTextBox.SetText),new object[]{readData[6].ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(modeRichTextBox.SetText),new object[]{readData[7].ToString()});//Invokeを使用してdelegateに処理を依頼
			serialPort1.DataReceived+=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
		}

		/// <summary>
		/// Reads one 160x120 image in pieces. For each row it asks for two 80x1 windows, left half
		/// then right half, and waits for each 160-byte reply, so a row is 320 bytes (160 pixels at
		/// 2 bytes). The result always decodes as CbYCrY, whatever the combo box says.
		/// </summary>
		private void radioReadButton_Click(object sender, System.EventArgs e)
		{
			serialPort1.DataReceived-=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			// A 100 ms timeout bounds each Read here; it is set back to infinite before the
			// handler is reattached.
			serialPort1.ReadTimeout = 100;

			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=5;
			sendData[2]=9;

			byte[] rcvDataTemp2=new byte[38500];
			int picWidth=160;
			int picHeight=120;
			int count=0;
			// row is a byte, which holds every value up to 119. Request bytes 3 to 6 follow the
			// same x, y, width, height order as modeWriteButton_Click's frame.
			for(byte row=0;row<picHeight;row+=1){
				sendData[3]=0;
				sendData[4]=row;
				sendData[5]=80;
				sendData[6]=1;
				serialPort1.Write(sendData, 0, 7);
				// The loop ends only once 160 bytes are waiting, so the next Read receives the
				// whole piece in one call.
				while (serialPort1.BytesToRead<0+160){}
				serialPort1.Read(rcvDataTemp2,count,0+160);
				// count advances 320 per row and ends at 120*320 = 38400, inside the 38500-byte
				// buffer.
				count+=160;
				sendData[3]=80;
				sendData[4]=row;
				sendData[5]=80;
				sendData[6]=1;
				serialPort1.Write(sendData, 0, 7);
				while (serialPort1.BytesToRead<0+160){}
				serialPort1.Read(rcvDataTemp2,count,0+160);
				count+=160;
			}
			Bitmap bitmapTemp=new Bitmap(picWidth,picHeight);
			Bitmap bitmapTempR=new Bitmap(picWidth,picHeight);
			Bitmap bitmapTempG=new Bitmap(picWidth,picHeight);
			Bitmap bitmapTempB=new Bitmap(picWidth,picHeight);

			int countTemp=0;
			// Uses the same CbYCrY decode as the receive handler: each 4 bytes become two pixels
			// that share Cb and Cr.
			for(int y=0;y<picHeight;y++){
				for(int x=0;x<picWidth;x+=2){
					double cb=rcvDataTemp2[countTemp];
					double luma=rcvDataTemp2[countTemp+1];
					double cr=rcvDataTemp2[countTemp+2];
					byte m0,m1,m2;
					m0=(byte)chkmax(1.164*(luma-16)+1.596*(cr-128));
					m1=(byte)chkmax(1.164*(luma-16)-0.391*(cb-128)-0.813*(cr-128));
					m2=(byte)chkmax(1.164*(luma-16)+2.018*(cb-128));
					bitmapTemp.SetPixel(x,y,Color.FromArgb(m0,m1,m2));
					bitmapTempR.SetPixel(x,y,Color.FromArgb(Convert.ToByte(cr),0,0));
					bitmapTempG.SetPixel(x,y,Color.FromArgb(Convert.ToByte(luma),Convert.ToByte(luma),Convert.ToByte(luma)));
					bitmapTempB.SetPixel(x,y,Color.FromArgb(0,0,Convert.ToByte(cb)));
					
					cb=rcvDataTemp2[countTemp];
					cr=rcvDataTemp2[countTemp+2];
					luma=rcvDataTemp2[countTemp+3];
					m0=(byte)chkmax(1.164*(luma-16)+1.596*(cr-128));
					m1=(byte)chkmax(1.164*(luma-16)-0.391*(cb-128)-0.813*(cr-128));
					m2=(byte)chkmax(1.164*(luma-16)+2.018*(cb-128));
					bitmapTemp.SetPixel(x+1,y,Color.FromArgb(m0,m1,m2));
					bitmapTempR.SetPixel(x+1,y,Color.FromArgb(Convert.ToByte(cr),0,0));
					bitmapTempG.SetPixel(x+1,y,Color.FromArgb(Convert.ToByte(luma),Convert.ToByte(luma),Convert.ToByte(luma)));
					bitmapTempB.SetPixel(x+1,y,Color.FromArgb(0,0,Convert.ToByte(cb)));

					countTemp+=4;
				}
			}
			// This runs on the UI thread, where Invoke calls each setter directly and returns
			// after it finishes.
			this.Invoke(new TextSet(pictureBox1.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBox1.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBox1.SetImage),new object[]{bitmapTemp});//Invokeを使用してdelegateに処理を依頼

			this.Invoke(new TextSet(pictureBoxR.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBoxR.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBoxR.SetImage),new object[]{bitmapTempR});//Invokeを使用してdelegateに処理を依頼

			this.Invoke(new TextSet(pictureBoxG.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBoxG.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBoxG.SetImage),new object[]{bitmapTempG});//Invokeを使用してdelegateに処理を依頼

			this.Invoke(new TextSet(pictureBoxB.SetHeight),new object[]{picHeight.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new TextSet(pictureBoxB.SetWidth),new object[]{picWidth.ToString()});//Invokeを使用してdelegateに処理を依頼
			this.Invoke(new ImageSet(pictureBoxB.SetImage),new object[]{bitmapTempB});//Invokeを使用してdelegateに処理を依頼

			serialPort1.ReadTimeout = System.IO.Ports.SerialPort.InfiniteTimeout;
 			serialPort1.DataReceived+=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			MessageBox.Show("Buffer="+serialPort1.BytesToRead.ToString(),"Recieve Done");
		}

		/// <summary>
		/// Sends 170, 1, 10. The image is left to serialPort1_DataReceived, which sizes and decodes
		/// it by the current combo index.
		/// </summary>
		private void readRadioButton_Click(object sender, System.EventArgs e)
		{
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=1;
			sendData[2]=10;
			serialPort1.Write(sendData, 0, 3);
		}

		/// <summary>
		/// Same frame as the command-10 button, but with command code 11.
		/// </summary>
		private void readRadioButton2_Click(object sender, System.EventArgs e)
		{
			sendData=new byte[10];
			sendData[0]=170;
			sendData[1]=1;
			sendData[2]=11;
			serialPort1.Write(sendData, 0, 3);
		}

		/// <summary>
		/// Shows a run of frames on the UI thread. The handler is detached, and the mode sets byte
		/// count and size as in the receive handler. One Bitmap is reused: each frame is requested
		/// with command 10, read in one block and written straight into the bitmap's pixel memory.
		/// </summary>
		private void playButton_Click(object sender, System.EventArgs e)
		{
			serialPort1.DataReceived-=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			int bytesToRead=38400;
			int picWidth=160;
			int picHeight=120;

			switch(winModeComboBox.SelectedIndex){
				case 0:	//WnodMode0: BW(8bit) 160x120
					bytesToRead=19200;
					picWidth=160;
					picHeight=120;
					break;
				case 1:	//WnodMode1: BW(8bit) 80x60
					bytesToRead=4800;
					picWidth=80;
					picHeight=60;
					break;
				case 2:	//WnodMode2: BW(8bit) 40x30
					bytesToRead=1200;
					picWidth=40;
					picHeight=30;
					break;
				case 3:	//WnodMode3: BW(8bit) 20x15
					bytesToRead=300;
					picWidth=20;
					picHeight=15;
					break;
				case 4:	//WnodMode4: CbYCrY422(8bit) 160x120
					bytesToRead=38400;
					picWidth=160;
					picHeight=120;
					break;
				case 5:	//WnodMode5: CbYCrY422(8bit) 80x60
					bytesToRead=9600;
					picWidth=80;
					picHeight=60;
					break;
				case 6:	//WnodMode6: CbYCrY422(8bit) 40x30
					bytesToRead=2400;
					picWidth=40;
					picHeight=30;
					break;
				case 7:	//WnodMode7: CbYCrY422(8bit) 20x15
					bytesToRead=600;
					picWidth=20;
					picHeight=15;
					break;
				case 8:	//WnodMode8: RGB565(16bit) 160x120
					bytesToRead=38400;
					picWidth=160;
					picHeight=120;
					break;
				case 9:	//WnodMode9: RGB565(16bit) 80x60
					bytesToRead=9600;
					picWidth=80;
					picHeight=60;
					break;
				case 10:	//WnodMode10: RGB565(16bit) 40x30
					bytesToRead=2400;
					picWidth=40;
					picHeight=30;
					break;
				case 11:	//WnodMode11: RGB565(16bit) 20x15
					bytesToRead=600;
					picWidth=20;
					picHeight=15;
					break;
				case 12:	//WnodMode12: Window
					picWidth=Convert.ToInt32(wTextBox.Text);
					picHeight=Convert.ToInt32(hTextBox.Text);
					bytesToRead=Convert.ToInt32(wTextBox.Text)*Convert.ToInt32(hTextBox.Text)*2;
					break;
				default:
					break;
			}

			// pictureBox1 is given the bitmap once; later frames change its pixels in place, and
			// Refresh repaints it.
			Bitmap bitmap=new Bitmap(picWidth,picHeight);
			pictureBox1.SetHeight(picHeight.ToString());
			pictureBox1.SetWidth(picWidth.ToString());
			pictureBox1.SetImage(bitmap);

			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// The repeat count is parsed from playTimesTextBox on every check. A value of 10 plays
			// ten frames, and 0 or a negative number plays none.
			for (int frame=0;frame<System.Convert.ToInt32(playTimesTextBox.Text);frame++)
			{
				sendData=new byte[10];
				sendData[0]=170;
				sendData[1]=1;
				sendData[2]=10;
				serialPort1.Write(sendData, 0, 3);

				// Format24bppRgb stores each pixel as blue, green, red, which is why red goes to
				// index+2 and blue to index. Stride is the row length rounded up to a multiple of
				// 4. For every preset width, 3*width is already a multiple of 4 (160 gives 480),
				// so those rows have no padding.
				System.Drawing.Imaging.BitmapData bitmapData=bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            	IntPtr ptr = bitmapData.Scan0;

				int numBytes = bitmapData.Stride*picHeight;
				byte[] rgbValues = new byte[numBytes]; // for 24 bit data without alpha channel

				byte[] rcvDataTemp=new byte[bytesToRead];
				int index=0;
				// Indices 8 to 12 share the RGB565 path, so window mode also plays as RGB565.
				if(winModeComboBox.SelectedIndex>7 && winModeComboBox.SelectedIndex<13){	//RGB565(16bit) Mode, Window Mode
					// Waits for a whole frame so that one Read call gets every byte. The form
					// doesn't respond to input meanwhile.
					while (serialPort1.BytesToRead<bytesToRead){}
					serialPort1.Read(rcvDataTemp,0,bytesToRead);
					// The loop stops before bytesToRead-1 so rcvDataTemp[i+1] stays in range.
					for(int i=0; i<bytesToRead-1; i+=2){
						rgbValues[index+2] = (byte)(rcvDataTemp[i]&0xf8);
						rgbValues[index+1] = (byte)(((rcvDataTemp[i]&0x07)<<5)+((rcvDataTemp[i+1]&0xe0)>>3));
						rgbValues[index+0] = (byte)((rcvDataTemp[i+1]&0x1f)<<3);
    	    	        index+=3;
						// (i+2) is a multiple of picWidth*2 right after a row's last pixel, and
						// index then jumps past that row's padding. For example, width 10 has 30
						// data bytes and a 32-byte stride, so 2 bytes are skipped.
						if((i+2)%(picWidth*2)==0)	index+=bitmapData.Stride-picWidth*3;	//skip the row's padding
					}
				}
				else if(winModeComboBox.SelectedIndex>-1 && winModeComboBox.SelectedIndex<4){	//BW(8bit) Mode
					while (serialPort1.BytesToRead<bytesToRead){}
					serialPort1.Read(rcvDataTemp,0,bytesToRead);
					// Each BW byte fills all three channels of one pixel, giving 3 output bytes
					// per input byte.
					for(int i=0; i<bytesToRead; i++){
						rgbValues[index+2] = rcvDataTemp[i];
						rgbValues[index+1] = rcvDataTemp[i];
						rgbValues[index] = rcvDataTemp[i];
    	    	        index+=3;
					}
				}
				else if(winModeComboBox.SelectedIndex>3 && winModeComboBox.SelectedIndex<8){	//CbYCrY422(8bit) Mode
					while (serialPort1.BytesToRead<bytesToRead){}
					serialPort1.Read(rcvDataTemp,0,bytesToRead);
					// Each 4 input bytes produce two pixels, or 6 output bytes. The second pixel
					// reuses Cb and Cr and takes its luma from i+3; the -3 bound keeps i+3 inside
					// the buffer.
					for(int i=0; i<bytesToRead-3; i+=4){
						double cb=rcvDataTemp[i];
						double luma=rcvDataTemp[i+1];
						double cr=rcvDataTemp[i+2];
						rgbValues[index+2] = (byte)chkmax(1.164*(luma-16)+1.596*(cr-128));
						rgbValues[index+1] = (byte)chkmax(1.164*(luma-16)-0.391*(cb-128)-0.813*(cr-128));
						rgbValues[index] = (byte)chkmax(1.164*(luma-16)+2.018*(cb-128));
						
						cb=rcvDataTemp[i];
						cr=rcvDataTemp[i+2];
						luma=rcvDataTemp[i+3];
						rgbValues[index+5] = (byte)chkmax(1.164*(luma-16)+1.596*(cr-128));
						rgbValues[index+4] = (byte)chkmax(1.164*(luma-16)-0.391*(cb-128)-0.813*(cr-128));
						rgbValues[index+3] = (byte)chkmax(1.164*(luma-16)+2.018*(cb-128));
						
						index+=6;
					}
				}

				// putting it back into the bitmap
				Marshal.Copy(rgbValues, 0, ptr, numBytes);
				// UnlockBits after the Marshal.Copy commits the new pixels. Refresh repaints at
				// once, since the UI thread stays in this loop and would not otherwise paint
				// between frames.
				bitmap.UnlockBits(bitmapData);
				pictureBox1.Refresh();
			}

			// The handler is reattached only after the last frame, and then the message box
			// reports any leftover buffered bytes.
			serialPort1.DataReceived+=new System.IO.Ports.SerialDataReceivedEventHandler(serialPort1_DataReceived);
			MessageBox.Show("Buffer="+serialPort1.BytesToRead.ToString(),"Recieve Done");
		}
	}
}
