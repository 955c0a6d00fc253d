using System;

namespace FtpClient {
	/// <summary>Array copy and random number helper of the engines.</summary>
	internal static class RandomSource {
		private static readonly Random random = new Random();

		public static void P(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
			Array.Copy(source, sourceOffset, target, targetOffset, count);
		}

		public static int q() {
			return Next();
		}

		public static int Next() {
			lock (random) return random.Next();
		}

		public static void Copy(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length) {
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}
}
