/*
 * Lists AT commands as two-character codes packed into a ushort, together with the abstract send
 * contract that ATController implements.
 */
using System.Text;

namespace XBeeController {
	public enum ATCmd : ushort {
		pV=0x2556,
		AC=0x4143,
		AP=0x4150,
		BD=0x4244,
		BP=0x4250,
		C1=0x4331,
		C2=0x4332,
		C3=0x4333,
		CH=0x4348,
		CN=0x434E,
		CT=0x4354,
		D2=0x4432,
		D3=0x4433,
		DF=0x4446,
		FR=0x4652,
		IC=0x4943,
		ID=0x4944,
		II=0x4949,
		MM=0x4D4D,
		NB=0x4E42,
		ND=0x4E44,
		NI=0x4E49,
		OI=0x4F49,
		OP=0x4F50,
		RE=0x5245,
		RN=0x524E,
		SB=0x5342,
		SC=0x5343,
		SH=0x5348,
		SL=0x534C,
		SN=0x534E,
		TP=0x5450,
		VR=0x5652,
		Vp=0x562B,
		WR=0x5752,
		ZS=0x5A53,
	};

	abstract class PacketController {
		public abstract byte[] Send(ATCmd cmd, byte[] param, int timeout);
		public static string ToAtString(ATCmd cmd)
		{
			// Zero gives an empty string; otherwise the high byte and then the low byte become the
			// two ASCII command characters.
			return cmd == 0? ""
				: ASCIIEncoding.ASCII.GetString(new byte[] { (byte)((ushort)cmd >> 8), (byte)((ushort)cmd & 0x00FF) });
		}
	}
}
