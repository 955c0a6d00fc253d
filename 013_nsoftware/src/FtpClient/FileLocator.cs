using System.IO;
using System.Linq;

namespace FtpClient {
	/// <summary>A file or folder named by its path (the engines' mail queue files).</summary>
	internal sealed partial class FileLocator {
		private readonly string path;

		public FileLocator(string path) {
			this.path = path;
		}

		/// <summary>A new file name, not yet used, in the folder (the temporary folder when none is given).</summary>
		public static FileLocator K(string folder) {
			return new FileLocator(Path.Combine(folder == null || folder.Length == 0 ? Path.GetTempPath() : folder, Path.GetRandomFileName()));
		}

		public static string d() {
			return Path.DirectorySeparatorChar.ToString();
		}

		public string HT() {
			return Path.GetFullPath(path);
		}

		public long j() {
			return File.Exists(path) ? new FileInfo(path).Length : 0;
		}

		/// <summary>The file's last write time, in ms since 1970 (UTC), and setting it.</summary>
		public long C() {
			return (File.GetLastWriteTimeUtc(path).Ticks - 621355968000000000L) / 10000;
		}

		public void S(long milliseconds) {
			File.SetLastWriteTimeUtc(path, new System.DateTime(milliseconds * 10000 + 621355968000000000L, System.DateTimeKind.Utc));
		}

		public bool A() {
			return Directory.Exists(path) || File.Exists(path);
		}

		/// <summary>The names of the folder's files that the filter accepts.</summary>
		public string[] C(IPrincipalCheck filter) {
			return Directory.GetFiles(path).Select(Path.GetFileName).Where(name => filter.CheckPrincipal(this, name)).OrderBy(name => name).ToArray();
		}

		/// <summary>Renames the file; false when that fails.</summary>
		public bool h(FileLocator target) {
			try {
				File.Move(path, target.path);
				return true;
			} catch (IOException) {
				return false;
			}
		}

		public bool r() {
			try {
				File.Delete(path);
				return true;
			} catch (IOException) {
				return false;
			}
		}
	}

	/// <summary>Reads a file by lines (e) and by blocks (Js).</summary>
	internal sealed class FileStreamReader {
		private readonly FileStream file;

		public FileStreamReader(string path, string mode) {
			file = new FileStream(path, FileMode.Open, mode == "r" ? FileAccess.Read : FileAccess.ReadWrite);
		}

		/// <summary>The next line without its line end ("" at the end of the file).</summary>
		public string e() {
			System.Text.StringBuilder line = new System.Text.StringBuilder();
			int b;
			while ((b = file.ReadByte()) >= 0 && b != '\n') {
				if (b != '\r') line.Append((char) b);
			}
			return line.ToString();
		}

		public int Js(byte[] buffer, int offset, int count) {
			return file.Read(buffer, offset, count);
		}

		public void P() {
			file.Close();
		}
	}
}
