/*
 * Round-trips a two-entry dictionary through the Serializer extension, once through a file and
 * once through a byte array. It also checks that serializing null gives null and that bytes which
 * are not JSON deserialize to null rather than throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Serialize;
using Xunit;

namespace XBeeController.Tests {
	public class SerializerTests {
		private readonly Dictionary<string, int> mValue = new Dictionary<string, int> { ["ID"] = 0x3332, ["CH"] = 0xC };

		[Fact]
		public void SavesToFileAndLoadsBack() {
			var fileName = Path.GetTempFileName();
			this.mValue.Serialize(fileName);
			Assert.Equal(this.mValue, Serializer.Deserialize<Dictionary<string, int>>(fileName));
			File.Delete(fileName);
		}

		[Fact]
		public void SerializesToBytesAndBack() {
			Assert.Equal(this.mValue, Serializer.Deserialize<Dictionary<string, int>>(Serializer.Serialize(this.mValue)));
			Assert.Null(Serializer.Serialize<Dictionary<string, int>>(null));
			Assert.Null(Serializer.Deserialize<Dictionary<string, int>>(Encoding.UTF8.GetBytes("not json")));
		}
	}
}
