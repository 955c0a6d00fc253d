/*
 * Holds the parameters of one file transfer, set through the long constructor and read back
 * through getters. Fu builds a new instance through that constructor, so in the copy pendingData
 * and the public fields other than R, g and T start at their defaults, and the same stream
 * references are passed on.
 */
namespace melnoLor {
	internal sealed class RSz : melnoLor.RoB {
		private string remoteHost = "";
		private int remotePort = 0;
		private string fileName = "";
		private string transferMode = "";
		private string localPath = "";
		private melnoLor.RiR outputStream = null;
		private melnoLor.RiR inputStream = null;
		private bool isWrite = false;
		private int blockSize = 512;
		/// <summary>
		/// Starts as RoB.j, not null.
		/// </summary>
		private byte[] pendingData = melnoLor.RoB.j;
		public int g = 0;
		public string R = "";
		public int C = 0;
		public long vzm = 0L;
		public long vzn = 0L;
		/// <summary>
		/// Starts at -1 in a default instance; the long constructor sets it from index.
		/// </summary>
		public int T = -1;
		public int l = 0;
		public int vzo = 0;
		public int W = 0;
		public byte[] B = null;
		public melnoLor.RiR vzp = null;
		public melnoLor.RiR vzq = null;
		public RSz() : base(new object()) {
		}
		
		public RSz(string connectionId, string host, int port, string file, melnoLor.RiR input, melnoLor.RiR output, string mode, string path, bool write, int size, int code, int index) : base(new object()) {
			this.remoteHost = host;
			remotePort = port;
			fileName = file;
			transferMode = mode;
			localPath = path;
			inputStream = input;
			outputStream = output;
			isWrite = write;
			blockSize = size;
			R = connectionId;
			g = code;
			T = index;
		}
		
		public string F() {
			return R;
		}
		
		public string J() {
			return fileName;
		}
		
		public string S() {
			return localPath;
		}
		
		public string a() {
			return transferMode;
		}
		
		public string n() {
			return this.remoteHost;
		}
		
		public int G() {
			return remotePort;
		}
		
		public melnoLor.RiR Y() {
			return inputStream;
		}
		
		public melnoLor.RiR o() {
			return outputStream;
		}
		
		public bool i() {
			return isWrite;
		}
		
		public int q() {
			return blockSize;
		}
		
		public byte[] z() {
			return pendingData;
		}
		
		public void F(melnoLor.RiR stream) {
			inputStream = stream;
		}
		
		public void J(melnoLor.RiR stream) {
			outputStream = stream;
		}
		
		public void S(string file) {
			fileName = file;
		}
		
		public void a(byte[] data) {
			pendingData = data;
		}
		
		/// <summary>
		/// Stores what Roz.L returns for the given range, replacing any earlier pending data.
		/// </summary>
		public void F(byte[] data, int offset, int length) {
			pendingData = melnoLor.Roz.L(data, offset, length);
		}
		
		public object Fu() {
			return new RSz(R, this.remoteHost, remotePort, fileName, inputStream, outputStream, transferMode, localPath, isWrite, blockSize, g, T);
		}
	}
}
