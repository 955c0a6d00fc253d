/*
 * Compresses a local file or a caller-supplied stream into an archive and extracts archive members
 * back to disk. tS and tC pass source data through a Ctl writer into the archive named by liu. td,
 * tf and tv read members through a Ctt reader that OpenReader opens lazily from L, liu or
 * archiveData, in that order of preference. When compressionMethod is 1, every operation goes to
 * the CFb-based UnixCompress routines instead. headerRead and fileIndex carry the read position
 * between calls: td fills the header fields, tf consumes that member and clears headerRead so the
 * next td moves on.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace zalveZo {
using ipw240Fx;
using ipw240J;
using ipw240T;
using ipw240w;
using ipw240tK;
using ipw240EL;
using ipw240qv;
using ipw240Oc;
using ipw240qA;
using ipw240R;
using ipw240m;
using ipw240Ek;
using ipw240ta;
using ipw240CG;
using ipw240QF;
using ipw240I;
using ipw240GE;
using ipw240tG;
using ipw240W;
using ipw240Ko;
using ipw240EV;
using ipw240Pf;
using ipw240qP;
using ipw240D;
using ipw240Y;
using ipw240tr;
using ipw24053;
using ipw240Z;
using ipw240Cb;
using ipw240O;
using ipw240L;
using ipw240uu;
using ipw240uu.Internal;
using ipw240L.Internal;
using ipw240H;
using ipw240H.Internal;
using ipw240EL.Internal;
using ipw240PC;
using ipw240PC.Internal;
using ipw240K;
using ipw240K.Internal;
using ipw240OW;
using ipw240Fx.Internal;

internal sealed class CFd : CFX, Ctu {
	/// <summary>
	/// Number of members fully extracted since the reader was opened; it feeds SuggestOutputName
	/// and is the index passed to o and D.
	/// </summary>
	private int fileIndex = 0;
	/// <summary>
	/// True once the current member's header has been read, so td does nothing until tf clears it.
	/// </summary>
	private bool headerRead = false;
	private Ctt reader = null;
	protected internal string lkn = "";

	/// <summary>
	/// Only the value 1 is tested; it selects the UnixCompress routines, and any other value uses
	/// the Ctl/Ctt path.
	/// </summary>
	private int compressionMethod = 0;
	private COS inputStream = null;
	private byte[] archiveData = null;
	private byte[] extraData = JJ.biy;
	private bool suggestCompressedName = false;

	private string fileComment = "";
	private string archivedName = "";
	private string localFile = "";
	private long fileTime = 0L;

	/// <summary>
	/// The encoder is kept in t only when it is a CtW; anything else is ignored, and t stays unset.
	/// </summary>
	public CFd(object encoder, object decoder) : base(decoder) {
		if (encoder is CtW) {
			this.t = (CtW)encoder;
		}
	}

	public void SW(byte[] data, int offset, int count) {
		B(data, count, liu, lis);
	}

	public string tE() {
		return localFile;
	}

	public void y(string value) {
		if (v == 2) s(125, "Component is busy.");

		localFile = J(value);
	}

	/// <summary>
	/// Once a header has been read, the size comes from the reader; otherwise it is the length of
	/// localFile on disk, or -1 when that file does not exist.
	/// </summary>
	public long tm() {
		if (headerRead && reader != null) {
			return reader.g();
		} else {
			Cpp file = new Cpp(this.tE());
			if (file.e()) {
				return file.ch();
			} else return -1L;
		}
	}

	//    '*
	//     Opens the archive reader if it is not open yet.
	//     
	private void OpenReader() {
		// A reader that is already open is reused, so fileIndex and headerRead are reset only when
		// a new reader is created.
		if (reader == null) {
			try {
				// can throw IOException and FileNotFoundException
				if (L != null) {
					reader = new Ctt(L);
					reader.l(lij);
				} else if (liu.Length > 0) {
					reader = new Ctt(new COI(liu));
				} else if (archiveData != null && archiveData.Length != 0) {
					reader = new Ctt(new COE(archiveData));
				}
			} catch (System.IO.IOException ex) {
				// If the constructor succeeded but the call to l failed, the half-set-up reader is
				// closed before the error is rethrown as CpJ.
				try {
					if (reader != null)
						reader.St();
				} catch (System.IO.IOException) {
				}
				throw new CpJ((System.Exception)ex);
			}
			fileIndex = 0;
			headerRead = false;
		}
	}

	//    '*
	//     Opens the compressed stream and reports whether a further file can be read from it.
	//     
	public bool tk() {
		try {
			this.OpenReader();
		} catch (CpJ) {
		}

		// Open errors are swallowed above, so a missing source simply gives false here, as does a
		// reader for which s() is true.
		return !(reader == null || reader.s()) ? reader.Q() : false;
	}

	protected internal override async System.Threading.Tasks.Task<string> Y(Chn setting) {
		if (setting.Uj("writetoprogressevent")) {
			if (setting.y()) {
				return w() + "";
			}

			w(setting.s());
			return "";
		}

		if (setting.Uj("FileComment")) {
			if (setting.y()) {
				return fileComment;
			}

			this.fileComment = setting.H();
			return "";
		}

		// FileDecompressedSize has no setter branch, so assigning it falls through to BaseConfig.
		if (setting.Uj("FileDecompressedSize")) {
			if (setting.y()) {
				return tm() + "";
			}
		}

		if (setting.Uj("SuggestCompressedName")) {
			if (setting.y()) {
				return this.suggestCompressedName + "";
			}

			suggestCompressedName = setting.s();
			return "";
		}

		return await BaseConfig(setting);
	}

	public override void dz(string value) {
		// Clearing archiveData and dropping the reader ensures the next OpenReader starts over
		// from the new source.
		base.dz(value);
		archiveData = null;
		if (reader != null) {
			try {
				// can throw IOException
				reader.St();
			} catch (System.IO.IOException ex) {
				throw new CpJ((System.Exception)ex);
			} finally {
				// The reader is cleared even when closing it fails, so a later call never reuses
				// it.
				reader = null;
			}
		}
	}

	public void M(string path) {
		lkn = J(path);
		// A separator is appended only when one is missing: M("out") stores J("out") followed by
		// CFX.E, while M("out/") adds nothing.
		if (!path.Equals("") && !K(path)) lkn += CFX.E.ToString();
	}

	protected internal bool K(string path) {
		if (path.Length == 0) return false;
		else {
			char last = path[path.Length - 1];
			return last == '/' || last == '\\';
		}
	}

	public async System.Threading.Tasks.Task R(COS stream) {
		inputStream = stream;
	}

	//    '*
	//     Compresses the file into the archive.
	//     
	public async System.Threading.Tasks.Task tS() {
		if (compressionMethod == 1) {
			await CompressUnixAsync();
		} else {
			if (H()) {
				s(125, "Component is busy.");
			}
			COS output = ((CFX)this).x;
			Ctl writer = null;
			COS input = inputStream;

			try {
				// The self-compression check runs only when data comes from localFile; with
				// inputStream set, sourcePath is "", so the paths never match.
				if (fx()) {
					if (!liu.Equals("")) {
						string archivePath = new Cpp(liu).cP();
						string sourcePath = input == null ? new Cpp(localFile).cP() : "";
						if (archivePath.Equals(sourcePath)) {
							s(112, "File cannot be compressed to itself.");
						}

						archivePath = null;
						sourcePath = null;
					}

					var skip = new bool[1];
					// o receives a one-element array as an out flag; if it comes back true, the
					// whole compression is skipped and no file is opened.
					o(0, skip);
					if (!skip[0]) {
						if (input == null) {
							lit = new Cpp(localFile).ch();
						} else {
							try {
								lit = input.Sv();
							} catch (System.Exception) {
								lit = 0L;
							}
						}
						v = 2;
						// A caller-supplied output (x) is used as is; otherwise the archive file
						// liu is created here.
						if (output == null) {
							output = liu.Equals("") ? null : (COS)new COg(liu);
						}

						writer = new Ctl(output, f, lir ? this : null);

						// open source file to read uncompressed data.
						if (input == null) {
							input = new COI(localFile);
						}

						if (archivedName.Equals("")) archivedName = SuggestArchivedName();

						writer.B(fileComment);
						writer.i(archivedName);
						if (inputStream == null) {
							writer.s(new Cpp(localFile).cc());
						}

						writer.D(liq);

						byte[] buffer = new byte[CFX.lio];
						int bytesRead;
						// Copying stops at end of input or as soon as lih is set, so an abort
						// leaves a partial member.
						while ((bytesRead = await input.qq(buffer, 0, CFX.lio)) > 0 && !lih) {
							lis += bytesRead;
							if (!lir) B(null, 0, liu, lis);
							await writer.qm(buffer, 0, bytesRead);
							await mG(0);
						}
						input.St();
						writer.St();
						// Output is closed only when it was created here, or when S is set;
						// otherwise the caller's stream stays open.
						if (((CFX)this).x == null || S) {
							output.St();
						}

						if (lih && lii) {
							new Cpp(liu).Z();
							lih = false;
						}

						v = 1;
						D(0);
						await mG(0);
					}
				}
			} catch (System.Exception ex) {
				try {
					if (input != null) input.St();

					if (writer != null) writer.St();

					if (output != null) {
						output.St();
					}

					if (reader != null) reader.St();
				} catch (System.Exception) {
				}

				X(ex);
			} finally {
				v = 1;
			}
		}
	}

	/// <summary>
	/// Unlike tS, this path does not check H(), does not call o and does not set v. It always
	/// closes the input, even when that input is the caller's inputStream.
	/// </summary>
	private async System.Threading.Tasks.Task CompressUnixAsync()
	{
		COS output = ((CFX)this).x;
		if (output == null) {
			try {
				output = new COg(liu);
			} catch (System.IO.IOException) {
				throw new CpJ(112, "Unable to write to specified archive file.");
			}
		}

		COS input = inputStream;
		if (input == null) {
			try {
				input = new COI(localFile);
			} catch (System.IO.IOException) {
				throw new CpJ(111, "File " + localFile + " not found.");
			}
		}

		try {

			try {
				lit = input.Sv();
			} catch (System.Exception) {
				lit = 0L;
			}

			// lit is the input length, or 0 when Sv throws.
			await CFb.M(input, output, t, lit);
		} catch (System.IO.IOException ex) {
			throw new CpJ(150, ex.Message);
		} finally {
			try {
				if (output != null && (((CFX)this).x == null || S))
					output.St();
				if (input != null)
					input.St();
			} catch (System.IO.IOException) {
			}
		}
	}

	//    '*
	//     Decompress all compressible files in the archive
	//     
	public async System.Threading.Tasks.Task tv() {
		l();
		if (compressionMethod == 1) {
			await DecompressUnixAsync();
			return;
		}

		OpenReader();
		l();
		try {
			while (tk()) {
				await td();
				await tf();
			}
		} catch (CpJ FS) {
			// A code 102 error after at least one member has been extracted is passed to s as code
			// 154 instead of being rethrown; on the first member it is rethrown.
			if (fileIndex > 0 && FS.c() == 102)
				s("Trailing garbage data detected.", 154, fileIndex, "");
			else
				throw FS;
		}

		try {
			if (reader != null) {
				reader.St();
			}
		} catch (System.IO.IOException) {
		}
	}

	//    '*
	//     Decompresses the current file of the archive.
	//     
	public async System.Threading.Tasks.Task tf()
	{
		lih = false;
		if (H()) {
			s(125, "Component is busy.");
		}

		// At least one source is required: L, a non-empty liu, or non-empty archiveData.
		if (L == null && liu.Equals("") && (archiveData == null || archiveData.Length == 0)) {
			s(119, "A valid archive stream or filename must be specified.");
		}
		if (compressionMethod == 1)
		{
			await DecompressUnixAsync();
		}
		else
		{
			try {
				lis = 0L;
				lit = new Cpp(liu).ch();
				this.OpenReader();
				// td does nothing if the header was already read, so a caller may call td before
				// tf to inspect the name.
				await td();
				v = 3;
				bool[] skip = new bool[1];
				o(fileIndex, skip);
				if (skip[0]) {
					// A skipped member must still be read to its end so the reader is positioned
					// at the next member's header.
					await DrainAsync(reader, 0);
				} else {
					if (!lkn.Equals("")) new Cpp(lkn).ca();
					// The target is localFile under the lkn directory; with lkn "out/" and
					// localFile "a.txt", it is "out/a.txt".
					string target = lkn.Length > 0 ? lkn + localFile : localFile;
					if (!(await s(target, archivedName, reader, reader.K(), 0, false, null))) {
						await DrainAsync(reader, 0);
					}
				}

				if (!(lih)) {
					reader.tv();
					reader.l();
					// D receives the index of the member just finished, then fileIndex advances:
					// the first member reports 0 and leaves fileIndex at 1.
					D(fileIndex++);
					await mG(0);
				}

				v = 1;
				// Clearing headerRead makes the next td read the following header.
				headerRead = false;
			} catch (System.Exception ex) {
				try {
					if (reader != null)
						reader.St();
				} catch (System.Exception) {
				}

				X(ex);
			} finally {
				v = 0;
			}
		}
	}

	//    '*
	//     Decompresses the current file of the archive without awaiting.
	//     
	public void tt()
	{
		lih = false;
		if (H()) {
			s(125, "Component is busy.");
		}

		if (L == null && liu.Equals("") && (archiveData == null || archiveData.Length == 0)) {
			s(119, "A valid archive stream or filename must be specified.");
		}
		if (compressionMethod == 1)
		{
			DecompressUnix();
		}
		else
		{
			try {
				lis = 0L;
				lit = new Cpp(liu).ch();
				this.OpenReader();
				tU();
				v = 3;
				bool[] skip = new bool[1];
				o(fileIndex, skip);
				if (skip[0]) {
					Drain(reader, 0);
				} else {
					if (!lkn.Equals("")) new Cpp(lkn).ca();
					string target = lkn.Length > 0 ? lkn + localFile : localFile;
					if (!W(target, archivedName, reader, reader.K(), 0, false, null)) {
						Drain(reader, 0);
					}
				}

				if (!(lih)) {
					reader.tv();
					reader.l();
					D(fileIndex++);
					s(0);
				}

				v = 1;
				headerRead = false;
			} catch (System.Exception ex) {
				try {
					if (reader != null)
						reader.St();
				} catch (System.Exception) {
				}

				X(ex);
			} finally {
				v = 0;
			}
		}
	}

	/// <summary>
	/// The stream must actually be a Ctt, since the loop casts it to read the position from fd; the
	/// int argument is not used.
	/// </summary>
	private async System.Threading.Tasks.Task DrainAsync(COS stream, int unused) {
		byte[] buffer = new byte[CFX.lio];
		int bytesRead;
		while ((bytesRead = await stream.qq(buffer, 0, buffer.Length)) > 0 && !lih)
		{
			lis = ((Ctt)(object)stream).fd();
			await mG(0);
		}
	}

	private void Drain(COS stream, int unused) {
		byte[] buffer = new byte[CFX.lio];
		int bytesRead;
		while ((bytesRead = stream.j(buffer, 0, buffer.Length)) > 0 && !lih)
		{
			lis = ((Ctt)(object)stream).fd();
			s(0);
		}
	}

	//    '*
	//     Reads the header of the current file in the archive.
	//     
	public async System.Threading.Tasks.Task td() {
		if (H()) {
			s(125, "Component is busy.");
		}

		if (L == null && liu.Equals("") && (archiveData == null || archiveData.Length == 0)) {
			s(119, "A valid archive filename must be specified.");
		}
		try {
			if (!(headerRead)) {
				if (compressionMethod == 1)
				{
					// It's possible that we're configured in such a way that we won't know what the filename is.
					string name = "";
					if (liu.Equals("")) {
						if (this.archiveData == null || this.archiveData.Length == 0) {
							// With UnixCompress and neither liu nor archiveData set, it returns
							// without setting headerRead, so every call repeats this check.
							return;
						} else {
							name = "temp.uncompressed";
						}
					} else {
						// A name ending in .Z is passed to CpX.Z with the index of its last .Z as
						// the end bound; any other name gets .uncompressed appended, so "logs.txt"
						// becomes "logs.txt.uncompressed".
						name = this.EX(liu);
						if (name.EndsWith(".Z", StringComparison.Ordinal)) {
							name = CpX.Z(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
						} else {
							name = name + ".uncompressed";
						}
					}

					archivedName = name;
					localFile = name;
					headerRead = true;
					return;
				}

				this.OpenReader();

				if (tk()) {
					// The reader is configured through M and F before the header values below are
					// read from it.
					reader.M(f);
					reader.F();
					fileComment = reader.X();
					archivedName = reader.J();

					// Falls back to a name built from localFile or liu when suggestCompressedName
					// is set and CpX.kB holds for the stored name.
					if (CpX.kB(archivedName) && suggestCompressedName) {
						archivedName = SuggestArchivedName();
					}

					// localFile is always replaced here, so a value set through y before the
					// header was read is overwritten.
					localFile = SuggestOutputName();
					fileTime = reader.K();
				}

				// Set even when no further member exists, so a second td call does not retry.
				headerRead = true;
			}
		} catch (System.IO.IOException ex) {
			try {
				if (reader != null) reader.St();
			} catch (System.IO.IOException) {
			}

			// The reader is dropped after an I/O error, so the next OpenReader reopens the source
			// and fileIndex restarts at 0.
			reader = null;
			throw new CpJ((System.Exception)ex);
		}
	}

	//    '*
	//     Reads the header of the current file in the archive without awaiting.
	//     
	public void tU()
	{
		if (H()) {
			s(125, "Component is busy.");
		}

		if (L == null && liu.Equals("") && (archiveData == null || archiveData.Length == 0)) {
			s(119, "A valid archive filename must be specified.");
		}
		try {
			if (!(headerRead)) {
				if (compressionMethod == 1)
				{
					string name = "";
					if (liu.Equals("")) {
						if (this.archiveData == null || this.archiveData.Length == 0) {
							return;
						} else {
							name = "temp.uncompressed";
						}
					} else {
						name = this.EX(liu);
						if (name.EndsWith(".Z", StringComparison.Ordinal)) {
							name = CpX.Z(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
						} else {
							name = name + ".uncompressed";
						}
					}

					archivedName = name;
					localFile = name;
					headerRead = true;
					return;
				}

				this.OpenReader();

				if (tk()) {
					reader.M(f);
					reader.F();
					fileComment = reader.X();
					archivedName = reader.J();

					if (CpX.kB(archivedName) && suggestCompressedName) {
						archivedName = SuggestArchivedName();
					}

					localFile = SuggestOutputName();
					fileTime = reader.K();
				}

				headerRead = true;
			}
		} catch (System.IO.IOException ex) {
			try {
				if (reader != null) reader.St();
			} catch (System.IO.IOException) {
			}

			reader = null;
			throw new CpJ((System.Exception)ex);
		}
	}

	//    '*
	//     Resets the component to its initial state.
	//     
	public async System.Threading.Tasks.Task tx() {
		// dz("") closes and drops the reader before the remaining fields return to their initial
		// values.
		dz("");
		o(false);
		w(false);
		M("");
		i("");
		lih = false;
		compressionMethod = 0;
		inputStream = null;
		archiveData = null;
		extraData = JJ.biy;
		fileComment = "";
		localFile = "";
		archivedName = "";
		fileTime = 0L;
		headerRead = false;
	}

	/// <summary>
	/// localFile wins if set; otherwise an archive "data.gz" gives "data", and any other archive
	/// name gives liu plus ".zipped". The result is passed through EX.
	/// </summary>
	private string SuggestArchivedName()
	{
		string name = liu + ".zipped";

		if (!localFile.Equals(""))
			name = localFile;
		else if (liu.Length > 4) {
			var lower = liu.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (lower.EndsWith(".gz", System.StringComparison.Ordinal))
				name = CpX.Z(liu, 0, liu.Length - 3);
		}

		return this.EX(name);
	}

	/// <summary>
	/// archivedName wins if set; otherwise for "a.gz" member 0 gives "a" and member 2 gives "a.2".
	/// Any other archive gives, for example, "x.z.0.unzipped".
	/// </summary>
	private string SuggestOutputName()
	{
		string name = liu + "." + fileIndex.ToString() + ".unzipped";

		if (!archivedName.Equals(""))
			name = archivedName;
		else if (liu.Length > 4) {
			var lower = liu.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (lower.EndsWith(".gz", System.StringComparison.Ordinal))
				name = CpX.Z(liu, 0, liu.Length - 3) + ((fileIndex > 0) ? "." + fileIndex.ToString() : "");
		}

		name = this.EX(name);
		return name;
	}

	private async System.Threading.Tasks.Task DecompressUnixAsync()
	{
		if (H()) {
			s(125, "Component is busy.");
		}

		if (liu.Equals("") && (archiveData == null || archiveData.Length == 0)) {
			s(119, "A valid archive filename must be specified.");
		}
		// The header is read first unless v is already 1, so localFile holds a name before the
		// output file is opened.
		if (!(v == 1)) {
			await td();
		}

		COS input = null;
		COS output = null;
		bool closeInput = true;
		try {
			if (L != null) {
				input = L;
				// A caller's stream L is closed afterwards only when lij says so; streams opened
				// here are always closed.
				closeInput = lij;
			} else if (!liu.Equals("")) {
				input = new COI(liu);
			} else {
				input = new COE(archiveData);
			}

			// The output path is lkn joined directly to localFile, so lkn must already end with a
			// separator, as M ensures.
			output = new COg(lkn + localFile);
		} catch (System.IO.IOException) {
			throw new CpJ(119, "Archive file " + liu + " was not found.");
		}
		try
		{
			try {
				lit = input.Sv();
			} catch (System.Exception) {
				lit = 0L;
			}

			await CFb.V(input, output, t, lit);
		} catch (System.IO.IOException ex) {
			throw new CpJ((System.Exception)ex);
		} finally {
			try {
				if (closeInput && input != null) {
					input.St();
				}

				if (output != null) {
					output.St();
				}
			} catch (System.IO.IOException) {
			}
		}
	}

	/// <summary>
	/// Synchronous twin of DecompressUnixAsync, calling tU and CFb.o in the same order.
	/// </summary>
	private void DecompressUnix()
	{
		if (H()) {
			s(125, "Component is busy.");
		}

		if (liu.Equals("") && (archiveData == null || archiveData.Length == 0)) {
			s(119, "A valid archive filename must be specified.");
		}
		if (!(v == 1)) {
			tU();
		}

		COS input = null;
		COS output = null;
		bool closeInput = true;

		try {
			if (L != null) {
				input = L;
				closeInput = lij;
			} else if (!liu.Equals("")) {
				input = new COI(liu);
			} else {
				input = new COE(archiveData);
			}

			output = new COg(lkn + localFile);
		} catch (System.IO.IOException) {
			throw new CpJ(119, "Archive file " + liu + " was not found.");
		}

		try {
			try {
				lit = input.Sv();
			} catch (System.Exception) {
				lit = 0L;
			}

			CFb.o(input, output, this.t, lit);
		} catch (System.IO.IOException ex) {
			throw new CpJ((System.Exception)ex);
		} finally {
			try {
				if (closeInput && input != null) {
					input.St();
				}

				if (output != null) {
					output.St();
				}
			} catch (System.IO.IOException) {
			}
		}
	}

	//    '*
	//     Appends the file to the existing archive.
	//     
	public async System.Threading.Tasks.Task tC() {
		if (compressionMethod == 1) {
			// UnixCompress is rejected by throwing directly, before the checks that go through s.
			throw new CpJ(702, "Append is not supported by the UnixCompress compression method.");
		}

		if (archiveData != null && archiveData.Length != 0) {
			s(121, "Append not supported for in-memory archives.");
		}

		if (liu.Length == 0) {
			s(119, "A valid archive filename must be specified.");
		}

		if (H()) {
			s(125, "Component is busy.");
		}

		bool[] skip = new bool[1];
		o(0, skip);
		if (skip[0]) {
			return;
		}

		COS output = null;
		Ctl writer = null;
		COS input = inputStream;

		try {
			lis = 0L;
			if (!liu.Equals("")) {
				string archivePath = new Cpp(liu).cP();
				string sourcePath = input == null ? new Cpp(localFile).cP() : "";
				if (archivePath.Equals(sourcePath)) {
					s(112, "File cannot be compressed to itself.");
				}

				archivePath = null;
				sourcePath = null;
			}

			if (input == null) {
				lit = new Cpp(localFile).ch();
			} else {
				try {
					lit = input.Sv();
				} catch (System.Exception) {
					lit = 0L;
				}
			}

			v = 2;
			// The archive's length before appending is recorded, or -1 if it did not exist, so an
			// abort can roll back to it.
			long originalLength = new Cpp(liu).e() ? new Cpp(liu).ch() : -1L;
			// The second argument makes COg open liu for appending.
			output = liu.Equals("") ? null : (COS)new COg(liu, true);
			writer = new Ctl(output, f, lir ? this : null);

			if (input == null) {
				input = new COI(localFile);
			}

			if (archivedName.Equals("")) {
				archivedName = SuggestArchivedName();
			}

			writer.B(fileComment);
			writer.i(archivedName);
			if (inputStream == null) {
				writer.s(new Cpp(localFile).cc());
			}

			writer.D(liq);

			byte[] buffer = new byte[CFX.lio];
			int bytesRead;
			while ((bytesRead = await input.qq(buffer, 0, CFX.lio)) > 0 && !lih) {
				lis += bytesRead;
				if (!lir) B(null, 0, liu, lis);
				await writer.qm(buffer, 0, bytesRead);
				await mG(0);
			}

			input.St();
			writer.St();
			// Unlike tS, the output is always closed here, because it is always created here.
			output.St();
			if (lih && lii) {
				// Only the new member is removed; the members the archive held before are kept.
				if (originalLength < 0) new Cpp(liu).Z();
				else using (System.IO.FileStream fs = new System.IO.FileStream(liu, System.IO.FileMode.Open)) fs.SetLength(originalLength);
				lih = false;
			}

			v = 1;
			D(0);
		} catch (System.Exception ex) {
			try {
				if (input != null) input.St();
				if (writer != null) writer.St();
				if (output != null) output.St();
				if (reader != null) reader.St();
			} catch (System.Exception) {
			}

			X(ex);
		} finally {
			v = 1;
		}
	}

	/// <summary>
	/// The reader is set to null even when closing it throws, and the error is rethrown wrapped in
	/// CpJ.
	/// </summary>
	protected internal override void fO() {
		if (reader != null) {
			try {
				// can throw Exception
				reader.St();
			} catch (System.Exception ex) {
				throw new CpJ(ex);
			} finally {
				reader = null;
			}
		}
	}

	/// <summary>
	/// Routes unhandled settings to base.Y.
	/// </summary>
	private System.Threading.Tasks.Task<string> BaseConfig(Chn setting)
	{
		return base.Y(setting);
	}
}
}
