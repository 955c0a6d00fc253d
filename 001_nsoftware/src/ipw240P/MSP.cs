/*
 * Holds the settings and running state of one transfer: the client endpoint, file name, mode,
 * direction and block size, plus the caller-supplied streams or in-memory data. Its public fields
 * are updated by MSk as blocks move. The getters and setters only read or replace fields. i()
 * builds a new MSP from the constructor arguments alone, so the copy starts with a fresh block
 * counter, buffer, timers and transfer streams.
 */
#region Using Directives

using System;

#endregion
namespace ipw240P {

	internal sealed class MSP : euP {
		private string remoteHost = "";
		private int remotePort = 0;

		private String localFile = "";
		private String fileName = "";
		private String transferMode = "";
		private eax downloadStream = null;
		private eax uploadStream = null;
		private System.Boolean isDownload = false;
		private int blockSize = 512;
		private byte[] downloadData = xtg;

		
		public string y = "";
		public int W = 0;
		public int f = 0;
		/// <summary>
		/// n is the time of the next resend and wxq is the overall deadline; MSk compares both
		/// against eaJ.n(). A zero n means no resend is scheduled.
		/// </summary>
		public long n = 0L;
		public long wxq = 0L;
		public int wxr = -1;
		
		/// <summary>
		/// G is the source length used for percent done and K is the bytes sent so far. wxs is the
		/// last block number sent or written; it wraps to W after 65535.
		/// </summary>
		public int G = 0;
		public int K = 0;
		public int wxs = 0;

		public byte[] C = null;
		public eax wxt = null;
		public eax I = null;
		public string B = "";



		public MSP() : base(new object()) {

		}

		public MSP(string connectionId, string host, int port, string localPath, eax upStream, eax downStream, string name, string mode, bool download, int blockLength, int rollOver, int clientTimeout) : base(new object()) {

			remoteHost = host;
			remotePort = port;
			localFile = localPath;
			fileName = name;
			this.transferMode = mode;
			uploadStream = upStream;
			this.downloadStream = downStream;
			isDownload = download;
			blockSize = blockLength;

			this.y = connectionId;
			W = rollOver;
			wxr = clientTimeout;
		}

		public String A() {
			return this.y;
		}

		public String g() {
			return localFile;
		}

		public String J() {
			return this.transferMode;
		}
		
		public String b() {
			return fileName;
		}

		public String R() {
			return remoteHost;
		}

		public int V() {
			return remotePort;
		}

		public eax e() {
			return uploadStream;
		}

		public eax l() {
			return this.downloadStream;
		}

		public System.Boolean P() {
			return isDownload;
		}

		public int X() {
			return blockSize;
		}

		public byte[] s() {
			return downloadData;
		}

		public void g(eax stream) {
			uploadStream = stream;
		}

		public void X(eax stream) {
			this.downloadStream = stream;
		}

		public void Y(String path) {
			localFile = path;
		}
		
		public void m(byte[] data) {
			downloadData = data;
		}

		public void o(byte[] data, int offset, int count) {
			downloadData = euT.V(data, offset, count);
		}


		public object i() {
			return new MSP(this.y, remoteHost, remotePort, localFile, uploadStream, this.downloadStream, fileName, this.transferMode, isDownload, blockSize, W, wxr);
		}
	}
}
