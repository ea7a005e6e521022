// Stand-in, not the real thing: the serial port COM4 and the CMOS-EYE2 board behind it, in one class.
// No board is attached here, and Mono's SerialPort neither opens a pseudo-terminal nor raises DataReceived.
// It answers Form1's commands from the stored registers and settings and from what the camera sees: the
// picture file named by CMOS_EYE2_SCENE, scaled to 160x120, or else a colour gradient drawn here.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;

namespace System.IO.Ports
{
	public class SerialPort : Component
	{
		public const int InfiniteTimeout=-1;
		public event SerialDataReceivedEventHandler DataReceived;
		public string PortName { get; set; }
		public int BaudRate { get; set; }
		public Handshake Handshake { get; set; }
		public Parity Parity { get; set; }
		public int ReadTimeout { get; set; }
		public int ReadBufferSize { get; set; }
		public bool RtsEnable { get; set; }

		private Queue<byte> rcvQueue=new Queue<byte>();
		private byte[] registers=new byte[256];
		private byte[] setting={0,0,160,120,4};	//x, y, w, h, mode at power-on
		private Bitmap scene;

		public SerialPort(IContainer container)
		{
			container.Add(this);
		}

		public void Open()
		{
			string path=Environment.GetEnvironmentVariable("CMOS_EYE2_SCENE");
			if(path!=null){
				using(Image image=Image.FromFile(path)) scene=new Bitmap(image,160,120);
				return;
			}
			scene=new Bitmap(160,120);
			for(int y=0;y<120;y++){
				for(int x=0;x<160;x++){
					scene.SetPixel(x,y,Color.FromArgb(x*255/159,y*255/119,255-x*255/159));
				}
			}
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			byte[] f=new byte[count];
			Array.Copy(buffer,offset,f,0,count);
			List<byte> reply=new List<byte>();
			switch(f[2]){
				case 4:	//register write
					registers[f[3]]=f[4];
					break;
				case 5:	//register read
					reply.AddRange(new byte[]{170,3,5,f[3],registers[f[3]]});
					break;
				case 3:	//mode write
					Array.Copy(f,3,setting,0,5);
					break;
				case 2:	//mode read
					reply.AddRange(new byte[]{170,6,2});
					reply.AddRange(setting);
					break;
				case 8:	//image read, wired
				case 10:	//image read, wireless
				case 11:
					int mode=setting[4];
					int step=1<<(mode%4);
					if(mode==12)	AddPixels(reply,2,setting[0],setting[1],setting[2],setting[3],1);
					else	AddPixels(reply,mode/4,0,0,160/step,120/step,step);
					break;
				case 9:	//split read, CbYCrY
					AddPixels(reply,1,f[3],f[4],f[5],f[6],1);
					break;
			}
			lock(rcvQueue){
				foreach(byte b in reply)	rcvQueue.Enqueue(b);
				Monitor.PulseAll(rcvQueue);
			}
			SerialDataReceivedEventHandler handler=DataReceived;
			if(reply.Count>0 && handler!=null)	ThreadPool.QueueUserWorkItem(delegate { handler(this,null); });
		}

		//format 0: grey, 1: CbYCrY 4:2:2, 2: RGB565; every step-th pixel of the scene from (x0, y0)
		private void AddPixels(List<byte> reply, int format, int x0, int y0, int w, int h, int step)
		{
			for(int y=0;y<h;y++){
				for(int x=0;x<w;x++){
					Color c=scene.GetPixel(x0+x*step,y0+y*step);
					if(format==0){
						reply.Add((byte)Math.Round(0.299*c.R+0.587*c.G+0.114*c.B));
					}
					else if(format==2){
						reply.Add((byte)((c.R&0xf8)|(c.G>>5)));
						reply.Add((byte)(((c.G<<3)&0xe0)|(c.B>>3)));
					}
					else if(x%2==1){
						Color l=scene.GetPixel(x0+(x-1)*step,y0+y*step);
						double r=(l.R+c.R)/2.0, g=(l.G+c.G)/2.0, b=(l.B+c.B)/2.0;
						reply.Add((byte)Math.Round(128+(-37.797*r-74.203*g+112.0*b)/255));
						reply.Add(Luma(l));
						reply.Add((byte)Math.Round(128+(112.0*r-93.786*g-18.214*b)/255));
						reply.Add(Luma(c));
					}
				}
			}
		}

		private byte Luma(Color c)
		{
			return (byte)Math.Round(16+(65.481*c.R+128.553*c.G+24.966*c.B)/255);
		}

		public int BytesToRead
		{
			get { lock(rcvQueue) return rcvQueue.Count; }
		}

		public int ReadByte()
		{
			lock(rcvQueue){
				while(rcvQueue.Count==0)	Monitor.Wait(rcvQueue);
				return rcvQueue.Dequeue();
			}
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			int n=Math.Min(count,Math.Max(1,BytesToRead));
			for(int a=0;a<n;a++){
				buffer[offset+a]=(byte)ReadByte();
			}
			return n;
		}
	}
}
