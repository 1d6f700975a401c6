/*
 * Talks to a device in AT command mode as text over a serial port. EnterToCommandMode sends "+++"
 * and expects an OK reply. Send writes one AT line, reads the reply up to a carriage return and
 * turns it into bytes, raising OnND during node discovery. LastResponse keeps the reply text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace XBeeController {
	class ATController : PacketController {
		private readonly SerialPort mPort;
		private string mLastRes;
		public ATController(SerialPort port) {
			this.mPort = port;
		}
		public bool EnterToCommandMode() {
			mPort.DiscardInBuffer();
			mPort.Write("+++");
			// Waits over a second so that the reply is already buffered before ReadExisting runs;
			// if nothing came, the sequence is sent once more.
			System.Threading.Thread.Sleep(1100);
			var res = mPort.ReadExisting();
			if(res.Length == 0) {
				mPort.Write("+++");
				System.Threading.Thread.Sleep(1100);
				res = mPort.ReadExisting();
			}
			return res.Equals("OK\r");
		}
		public event EventHandler<Util.ReadOnlyEventArgs<string[]>> OnND;
		public string LastResponse { get { return mLastRes; } }
		public override byte[] Send(ATCmd cmd, byte[] param, int timeout) {
			if(timeout <= 0) return null;
			byte[] res = null;
			this.mLastRes = null;
			var writeBuf = new StringBuilder(25);
			writeBuf.Append("AT");
			writeBuf.Append(ToAtString(cmd));
			if(param != null) {
				for(int i = 0; i < param.Length; i++) {
					// NI parameters go out as raw characters; every other command sends two
					// uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF".
					if(ATCmd.NI == cmd) {
						writeBuf.Append((char)param[i]);
					} else {
						writeBuf.Append(param[i].ToString("X2"));
					}
				}
			}
			writeBuf.Append('\r');
			mPort.DiscardInBuffer();
			mPort.Write(writeBuf.ToString());
			writeBuf.Remove(0, writeBuf.Length);
			mPort.ReadTimeout = timeout;
			for(char charValue = '?'; (charValue = (char)mPort.ReadChar()) != '\r';)
				writeBuf.Append(charValue);
			this.mLastRes = writeBuf.ToString();
			if(mLastRes.Equals("OK") || mLastRes.Equals("ERROR")) {
				res = new byte[0];
			} else if(ATCmd.NI == cmd) {
				res = ASCIIEncoding.ASCII.GetBytes(mLastRes);
			} else if(ATCmd.ND == cmd) {
				List<string> devinfoSet = new List<string>(10);
				// Each non-empty line joins the current record. An empty line raises OnND with
				// that record and starts a new one. An empty line with no record collected ends
				// discovery.
				while(true) {
					if(writeBuf.Length == 0) {
						if(devinfoSet.Count == 0) break;
						if(OnND != null) {
							OnND(this, new Util.ReadOnlyEventArgs<string[]>(devinfoSet.ToArray()));
						}
						devinfoSet.Clear();
					} else {
						devinfoSet.Add(writeBuf.ToString());
						writeBuf.Clear();
					}
					for(char charValue = '?'; (charValue = (char)mPort.ReadChar()) != '\r';)
						writeBuf.Append(charValue);
				}
				res = new byte[0];
			} else {
				// Odd-length hex replies get a leading zero, so "ABC" becomes "0ABC" and then
				// {0x0A, 0xBC}.
				if(mLastRes.Length%2 != 0) {
					mLastRes = mLastRes.PadLeft(mLastRes.Length + 1, '0');
				}
				var ret = new byte[mLastRes.Length >> 1];
				for(int i = 0; i < ret.Length; i++) {
					ret[i] = (byte)((ToHexVal(mLastRes[i<<1])<<4) + ToHexVal(mLastRes[(i<<1) + 1]));
				}
				res = ret;
			}
			return res;
		}
		private static int ToHexVal(char hex) {
			// Digits lie below ':' and subtract '0'; 'A' to 'F' subtract '7' (55), so 'B' gives
			// 11.
			return hex - (hex < ':' ? '0' : '7');
		}
	}
}
