// Absent runtime helpers, written from their callers: monitor wait/notify (ibq42j), a character
// buffer (ibq42m) and a file reader (ibq42t).
namespace nsoftware.core.j2cs {
	internal class ibq42j {
		internal static void a(object lockObject) {
			System.Threading.Monitor.PulseAll(lockObject);
		}

		internal static void a(object lockObject, int milliseconds) {
			System.Threading.Monitor.Wait(lockObject, milliseconds);
		}
	}

	internal class ibq42m {
		private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();

		internal void a(char c) {
			text.Append(c);
		}

		internal void a(string value) {
			text.Append(value);
		}

		internal ibq42d b() {
			return ibq42d.a(text.ToString());
		}
	}

	internal class ibq42t {
		private readonly System.IO.FileStream stream;

		internal ibq42t(string fileName) {
			stream = System.IO.File.OpenRead(fileName);
		}

		internal long az() {
			return stream.Length;
		}

		internal int ay(byte[] buffer, int offset, int count) {
			return stream.Read(buffer, offset, count);
		}

		internal void c() {
			stream.Close();
		}
	}
}
