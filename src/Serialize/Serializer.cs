/*
 * Converts objects to and from JSON with Newtonsoft.Json, either as an indented text file at a
 * path or as a compact UTF-8 byte array. What each Serialize writes, the matching Deserialize
 * reads back.
 */
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace Serialize {
	/// <summary>
	/// 拡張メソッドを使用したシリアライズ
	/// </summary>
	static class Serializer {
		/// <summary>
		/// シリアライズを行う関数
		/// </summary>
		/// <typeparam name="T">シリアライズしたいクラス</typeparam>
		/// <param name="arg">シリアライズをしたいインスタンス</param>
		/// <param name="fileName">パス</param>
		internal static void Serialize<T>(this T arg, string fileName) {
			var serializedString = JsonConvert.SerializeObject(
				arg, Formatting.Indented
			);
			// Overwrites any existing file at the path.
			File.WriteAllText(fileName, serializedString);
		}
		/// <summary>
		/// デシリアライズを行う関数
		/// </summary>
		/// <typeparam name="T">デシリアライズしたいクラス</typeparam>
		/// <param name="fileName">パス</param>
		/// <returns>復元したインスタンス</returns>
		internal static T Deserialize<T>(string fileName) {
			var serializedString = File.ReadAllText(fileName);
			return JsonConvert.DeserializeObject<T>(serializedString);
		}

		public static byte[] Serialize<T>(T t) {
			// A null instance gives a null array rather than the JSON text null.
			if (t == null) return null;
			var serializedString = JsonConvert.SerializeObject(t);
			return Encoding.UTF8.GetBytes(serializedString);
		}

		public static T Deserialize<T>(byte[] b) where T:class {
			try {
				var serializedString = Encoding.UTF8.GetString(b);
				return JsonConvert.DeserializeObject<T>(serializedString);
			} catch { }
			return null;
		}
	}
}
