/*
 * A fixture opens a serial port on a Device's SlavePath, wraps it in one ATController and tries
 * command mode once. Through IClassFixture, xUnit shares that fixture with every test in the
 * class, so all tests talk to the same controller in the same session. Writes such as ID and NI
 * therefore stay in effect for later tests, and OnND handlers added by one test stay attached.
 * Only the timeout test opens its own port, which never enters command mode.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using XBeeDevice;
using Xunit;

namespace XBeeController.Tests {
	/// <summary>
	/// One stand-in module and port, in command mode, shared by the tests that need it.
	/// </summary>
	public class ModuleFixture : IDisposable {
		public readonly SerialPort Port = new SerialPort(new Device("NODE2", "NODE3").SlavePath);
		internal readonly ATController XBee;
		public readonly bool Entered;

		public ModuleFixture() {
			this.Port.Open();
			this.XBee = new ATController(this.Port);
			// The result is stored rather than checked, so EntersCommandMode can assert it while
			// the other tests rely on this single entry.
			this.Entered = this.XBee.EnterToCommandMode();
		}

		public void Dispose() => this.Port.Close();
	}

	public class ATControllerTests : IClassFixture<ModuleFixture> {
		private readonly ModuleFixture mModule;
		private ATController XBee => this.mModule.XBee;

		public ATControllerTests(ModuleFixture module) {
			this.mModule = module;
		}

		[Fact]
		public void ToAtStringGivesTheCommandLetters() {
			// Zero gives an empty string, and pV gives %V rather than its own name.
			Assert.Equal("", PacketController.ToAtString(0));
			Assert.Equal("NI", PacketController.ToAtString(ATCmd.NI));
			Assert.Equal("%V", PacketController.ToAtString(ATCmd.pV));
		}

		[Fact]
		public void EntersCommandMode() => Assert.True(this.mModule.Entered);

		[Fact]
		public void ReadsRegisterAsBytes() {
			// Send returns the reply as bytes, so 0C becomes the single byte 0x0C, while
			// LastResponse keeps the reply text.
			Assert.Equal(new byte[] { 0x13, 0xA2, 0x00 }, this.XBee.Send(ATCmd.SH, null, 1000));
			Assert.Equal(new byte[] { 0x0C }, this.XBee.Send(ATCmd.CH, null, 1000));
			Assert.Equal("0C", this.XBee.LastResponse);
		}

		[Fact]
		public void SetsParameterAndReportsRefusal() {
			// Passing a parameter makes Send a write: the reply is OK, Send returns an empty
			// array, and the next read returns the written bytes.
			Assert.Empty(this.XBee.Send(ATCmd.ID, new byte[] { 0x12, 0x03 }, 1000));
			Assert.Equal("OK", this.XBee.LastResponse);
			Assert.Equal(new byte[] { 0x12, 0x03 }, this.XBee.Send(ATCmd.ID, null, 1000));
			// An ERROR reply also gives an empty array, so only LastResponse tells a refusal apart
			// from a successful write.
			Assert.Empty(this.XBee.Send(ATCmd.VR, null, 1000));
			Assert.Equal("ERROR", this.XBee.LastResponse);
			// With a timeout of zero, Send returns null instead of the value.
			Assert.Null(this.XBee.Send(ATCmd.ID, null, 0));
		}

		[Fact]
		public void SetsNodeIdentifierAsText() {
			this.XBee.Send(ATCmd.NI, Encoding.ASCII.GetBytes("ROBOT1"), 1000);
			Assert.Equal(Encoding.ASCII.GetBytes("ROBOT1"), this.XBee.Send(ATCmd.NI, null, 1000));
		}

		[Fact]
		public void DiscoveryRaisesOnNDPerNeighbour() {
			var nodes = new List<string[]>();
			this.XBee.OnND += (sender, e) => nodes.Add(e.Parameter);
			this.XBee.Send(ATCmd.ND, null, 1000);
			// Each neighbour arrives as one string array in e.Parameter, so two neighbours give
			// two four-field entries.
			Assert.Equal(new[] { new[] { "1", "13A200", "40A1B2C1", "NODE2" }, new[] { "2", "13A200", "40A1B2C2", "NODE3" } }, nodes);
		}

		[Fact]
		public void CommandBeforeCommandModeTimesOut() {
			using var port = new SerialPort(new Device().SlavePath);
			port.Open();
			// Without command mode, Send throws TimeoutException instead of returning null as it
			// does with a zero timeout.
			Assert.Throws<TimeoutException>(() => new ATController(port).Send(ATCmd.SH, null, 200));
		}
	}
}
