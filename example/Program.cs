/*
 * Drives the module through one AT session: command mode must succeed first (exit code 1
 * otherwise), then register reads, the NI write and read-back, neighbour discovery and finally CN,
 * with each Send taking a timeout in milliseconds and discovery given 5000.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Serialize;
using XBeeController;

namespace Example {
	/// <summary>
	/// Usage: Example PORT NAME; reads the module, names it NAME, discovers its neighbours and saves them to nodes.json.
	/// </summary>
	class Program {
		static int Main(string[] args) {
			using var port = new SerialPort(args[0], 9600);
			port.Open();
			var xbee = new ATController(port);
			if(!xbee.EnterToCommandMode()) {
				Console.WriteLine("The module did not enter command mode.");
				return 1;
			}
			// The SH and SL replies are printed as hex with no separator between them, so they
			// read as one serial number.
			Console.WriteLine("Serial number: {0}{1}", Convert.ToHexString(xbee.Send(ATCmd.SH, null, 1000)), Convert.ToHexString(xbee.Send(ATCmd.SL, null, 1000)));
			Console.WriteLine("PAN id: {0}", Convert.ToHexString(xbee.Send(ATCmd.ID, null, 1000)));
			xbee.Send(ATCmd.NI, System.Text.Encoding.ASCII.GetBytes(args[1]), 1000);
			Console.WriteLine("Node identifier: {0}", System.Text.Encoding.ASCII.GetString(xbee.Send(ATCmd.NI, null, 1000)));
			var nodes = new List<string[]>();
			// The handler is attached before ND is sent because OnND fires during that Send, once
			// per neighbour.
			xbee.OnND += (sender, e) => {
				Console.WriteLine("Node: {0}", string.Join(" ", e.Parameter));
				nodes.Add(e.Parameter);
			};
			xbee.Send(ATCmd.ND, null, 5000);
			nodes.Serialize("nodes.json");
			// The count is taken from the file read back, not from the list in memory.
			Console.WriteLine("Saved {0} nodes to nodes.json", Serializer.Deserialize<List<string[]>>("nodes.json").Count);
			xbee.Send(ATCmd.CN, null, 1000);
			return 0;
		}
	}
}
