// Stand-in for an XBee radio module in AT command mode: it answers on a pseudo-terminal, so that a
// real SerialPort can talk to it. It is not a rebuild of the module; it keeps just the registers
// that the example and tests read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace XBeeDevice {
	public class Device {
		[DllImport("libc")] private static extern int posix_openpt(int flags);
		[DllImport("libc")] private static extern int grantpt(int fd);
		[DllImport("libc")] private static extern int unlockpt(int fd);
		[DllImport("libc")] private static extern IntPtr ptsname(int fd);

		private readonly FileStream mMaster;
		private readonly string[] mNeighbours;
		private readonly Dictionary<string, ulong> mRegisters = new Dictionary<string, ulong> {
			["SH"] = 0x13A200, ["SL"] = 0x40A1B2C0, ["ID"] = 0x3332, ["CH"] = 0xC,
		};
		private string mNodeIdentifier = "NODE1";
		private bool mCommandMode;

		/// <summary>
		/// The pseudo-terminal path that a SerialPort opens.
		/// </summary>
		public string SlavePath { get; }

		/// <param name="neighbours">node identifiers that node discovery finds</param>
		public Device(params string[] neighbours) {
			int fd = posix_openpt(0x2 | 0x100); // O_RDWR | O_NOCTTY
			grantpt(fd);
			unlockpt(fd);
			this.SlavePath = Marshal.PtrToStringAnsi(ptsname(fd));
			this.mMaster = new FileStream(new SafeFileHandle((IntPtr)fd, true), FileAccess.ReadWrite, 1);
			this.mNeighbours = neighbours;
			new Thread(this.Run) { IsBackground = true }.Start();
		}

		private void Run() {
			var line = new StringBuilder();
			var b = new byte[1];
			while(true) {
				try {
					this.mMaster.ReadExactly(b, 0, 1);
				} catch(IOException) {
					// The other end is closed: wait for the next one, which starts outside command mode.
					this.mCommandMode = false;
					line.Clear();
					Thread.Sleep(50);
					continue;
				}
				char c = (char)b[0];
				if(this.mCommandMode && c == '\r') {
					this.Write(this.Answer(line.ToString()));
					line.Clear();
				} else if(this.mCommandMode || c == '+') {
					line.Append(c);
				} else {
					line.Clear();
				}
				if(!this.mCommandMode && line.ToString() == "+++") {
					this.mCommandMode = true;
					line.Clear();
					this.Write("OK\r");
				}
			}
		}

		private string Answer(string cmd) {
			if(cmd == "AT") return "OK\r";
			if(!cmd.StartsWith("AT") || cmd.Length < 4) return "ERROR\r";
			string reg = cmd.Substring(2, 2), param = cmd.Length > 4 ? cmd.Substring(4) : null;
			if(reg == "CN") {
				this.mCommandMode = false;
				return "OK\r";
			}
			if(reg == "NI") {
				if(param == null) return this.mNodeIdentifier + "\r";
				this.mNodeIdentifier = param;
				return "OK\r";
			}
			if(reg == "ND") {
				var res = new StringBuilder();
				for(int i = 0; i < this.mNeighbours.Length; i++) {
					res.AppendFormat("{0:X}\r{1:X}\r{2:X}\r{3}\r\r", i + 1, this.mRegisters["SH"], this.mRegisters["SL"] + (ulong)i + 1, this.mNeighbours[i]);
				}
				return res.Append('\r').ToString();
			}
			ulong value = 0;
			if(!this.mRegisters.ContainsKey(reg) || param != null && !ulong.TryParse(param, NumberStyles.AllowHexSpecifier, null, out value)) return "ERROR\r";
			if(param == null) return this.mRegisters[reg].ToString("X") + "\r";
			this.mRegisters[reg] = value;
			return "OK\r";
		}

		private void Write(string s) {
			this.mMaster.Write(Encoding.ASCII.GetBytes(s));
			this.mMaster.Flush();
		}

		/// <summary>
		/// Usage: XBeeDevice LINK [NEIGHBOUR …]; links LINK to the pseudo-terminal and answers until stopped.
		/// </summary>
		public static void Main(string[] args) {
			var device = new Device(args[1..]);
			File.Delete(args[0]);
			File.CreateSymbolicLink(args[0], device.SlavePath);
			Console.WriteLine("XBee stand-in on {0} ({1})", args[0], device.SlavePath);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
