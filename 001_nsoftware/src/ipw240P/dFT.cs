/*
 * Tracks one file transfer: an output stream mlm for received bytes, an input stream mln for bytes
 * to send, the file name and timestamp, and a running byte count f. b and X attach either a
 * caller-supplied stream or one opened from a path, and o and A record which case applied. g and
 * X(byte[]) move data and add to f, and Y closes the streams.
 */
using System.Threading.Tasks;

#pragma warning disable      
namespace ipw240P {
using System;

/// <summary>
/// Holds the state of a file transfer.
/// </summary>
internal sealed class dFT : cH {
	internal String h = "";

	internal System.String t = "";

	internal dSy mlm = null; // OutputStream
	internal Boolean o = false;

	internal dSy mln = null; // InputStream
	internal Boolean A = false;

	internal Int64 f = 0;

	/// <summary>
	/// Name of the transferred file.
	/// </summary>
	internal System.String mlo = "";

	/// <summary>
	/// Last modified stamp of the transferred file.
	/// </summary>
	internal System.String mlp = "";

	internal Int32 mlq = 0;
	internal Int32 mlr = 0;
	internal Boolean V = false;

	/// <summary>
	/// Creates a new dFT.
	/// </summary>
	internal dFT(int pOffset)
	{
		this.mlr = pOffset;
	}

	public void b(System.String pPath, dSy pOpenStream, Boolean pbOverwrite) {
		if (pOpenStream != null) {
			this.o = false;
			this.mlm = pOpenStream;
		} else if (pPath != null && pPath.Length > 0 && this.mlo != null && this.mlo.Length > 0) {
			this.o = true;
			System.String lstrPath = pPath;
			if (!lstrPath.EndsWith("/", StringComparison.Ordinal)) lstrPath = lstrPath + "/";
			// The path gets a trailing slash first so the name is appended inside the directory.
			// Without overwrite, an existing target raises error 613.
			if (!pbOverwrite && new dxL(lstrPath + this.mlo).n()) {
				throw new dxQ(613, "LocalFile exists and Overwrite is set to False.");
			}
			try {
				this.mlm = new dSQ(new dSx(lstrPath + this.mlo));
			} catch (System.IO.IOException e) {
				throw new dxQ(e);
			}
		}
	}

	public void X(System.String pPath, dSy pOpenStream, System.String pName) {
		if (pOpenStream != null) {
			this.A = false;
			this.mln = pOpenStream;
			if (pName != null && pName.Length > 0) {
				this.mlo = pName;
			} else {
				this.mlo = "unnamedfile";
			}
		} else if (pPath != null && pPath.Length > 0) {
			this.A = true;
			this.mln = new dSF(new dST(pPath));
			System.IO.FileInfo lFile = new System.IO.FileInfo(pPath);
			this.mlo = lFile.Name;
			this.mlp = TP.Y(lFile.LastWriteTime, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
		}
		// Whichever source was chosen, mln.yE() is passed to the single-argument b before any
		// reads.
		if (this.mln != null) {
			this.b(this.mln.yE());
		}
	}

	public void g(System.Byte[] pData)
	{
		if (pData != null && pData.Length != 0) {
			f += pData.Length;
			if (this.mlm != null) {
				this.mlm.yC(pData);
			}
		}
	}

	public async Task<Int32> X(System.Byte[] pBuffer) {
		Int32 lnRead = await mln.yp(pBuffer);
		if (lnRead > 0) {
			this.f += lnRead;
		}

		return lnRead;
	}

	public void Y(System.Boolean pbLeaveOpen) {
		// Each stream is closed when it was opened from a path here, or whenever pbLeaveOpen is
		// true. m does the same but ignores IOException.
		if (this.mlm != null && (this.o | pbLeaveOpen)) {
			this.mlm.yD();
		}
		if (this.mln != null && (this.A | pbLeaveOpen)) {
			this.mln.yD();
		}
	}

	public void m(System.Boolean pbLeaveOpen) {
		try {
			Y(pbLeaveOpen);
		} catch (System.IO.IOException) {
		}
	}

	public Int32 R() {
		return this.J(this.f);
	}
}
}
