/*
 * Compresses one input into an archive and expands an archive into one target file, with LzwCodec2
 * doing the coding. Input is a stream set by SetStream, SetStreamAsync or LoadFromBuffer, or else
 * the file named in fileName. The archive is written to bar or a file named by bbe, and read from
 * N or that file. The field bak holds 2 while SaveArchiveAsync runs and 3 while CopyArchiveAsync
 * runs, and SetFileName checks it. GetOptionAsync serves writetoprogressevent and FileComment.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;

using Archiving;

namespace Archiving
{
	internal sealed class ZipComponent : IStateGuard, IByteSink
	{
		/// <summary>
		/// When this is null, SaveArchiveAsync opens the file named by fileName as its input
		/// instead.
		/// </summary>
		private StreamWrapper stream = null;
		private string fileComment = "";
		private string fileName = "";
		private byte[] bufferedBytes = EmptyBytes.qb;

		/// <summary>
		/// The first argument is kept in bax only when it is an IComponentHost; bax is later passed
		/// to LzwCodec2 during compression and expansion.
		/// </summary>
		public ZipComponent (object eventParamIsUsed, object p) : base(p) {
			if (eventParamIsUsed is IComponentHost)
				bax = (IComponentHost) eventParamIsUsed;
		}
		public void WriteBytes (byte[] compressedData, int maxSize, int size)
		{
			M (compressedData, size, bbe, bbc);
		}
		#region RalnoLor override methods and properties
		/* Gets the name of the file being compressed or extracted. */
		public string GetFileName()
		{return fileName;}

		/* Sets the name of the file being compressed or extracted. */
		public void SetFileName(string value)
		{
			if (bak == 2) M (125, "Component is busy.");
			fileName = FN(value);
		}

		/* Loads data from the specified bytes. */
		public void LoadFromBytes(byte[] value)
		{
			if (M()) M (125, "Component is busy.");
			c();
			s(value);
			bbe = "";
		}

		/* Uses the specified bytes as the input stream. */
		public void LoadFromBuffer(byte[] value)
		{
			if (M()) M (125, "Component is busy.");
			c();
			StreamWrapper dataStream = new MemoryPartStream(value);
			// The array is kept so GetBufferedBytes can return it, and the new stream replaces any
			// earlier one.
			bufferedBytes = value;
			SetStream(dataStream);
		}

		/* Gets the bytes last used as the input stream. */
		public byte[] GetBufferedBytes()
		{
			if (bufferedBytes == null) return EmptyBytes.qb; else return bufferedBytes;
		}
			#region FieldOperations methods
            /* Gets the specified field. */
			protected internal override async Task<string> GetOptionAsync(OptionRequest fieldOperationsParam) {
				OptionRequest param = fieldOperationsParam;
				if (param.u("writetoprogressevent")) {
					// When param.e() holds, the current value is returned as text; otherwise the
					// new value is applied and an empty string is returned.
					if (param.e()) {
						return Mq().ToString();
					} else {
						FF(param.p());
						return "";
					}
				}
				if (param.u("FileComment")) {
					if (param.e()) {
						return fileComment;
					} else {
						fileComment = param.s();
						return "";
					}
				}
				// Any other option name is handled by the base class.
				return await base.GetOptionAsync(fieldOperationsParam);
			}
			#endregion
		#endregion

		public void SetStream(StreamWrapper value)
		{
			stream = value;
		}

		/* Starts the single-file compression operation. */
		public async System.Threading.Tasks.Task SaveArchiveAsync ()
		{
			if (M ()) M (125, "Component is busy.");

			bool[] reset = new bool[1];
			q(0, reset);
			// Returns before any stream is opened when reset[0] comes back true from q.
			if (reset[0]) return;

			StreamWrapper outDataStream = this.bar;
			if (outDataStream == null) {
				try {
					outDataStream = new ArchiveWriteStream(bbe);
				} catch (IOException) {
					throw new ArchiveException(112, "Unable to write to specified archive file.");
				}
			}

			StreamWrapper inDataStream = stream;
			if (inDataStream == null) {
				try {
					inDataStream = new EntryStream(fileName);
				} catch (IOException) {
					try {
						// Closes the output only when it was opened here (bar is null) before
						// reporting code 111.
						if (bar == null && outDataStream != null) outDataStream.BN();
					} catch (IOException) {}
					throw new ArchiveException(111, "File " + fileName + " not found.");
				}
			}

			try {
				bak = 2;
                bbd = inDataStream.BU();
				await LzwCodec2.CompressAsync(inDataStream, outDataStream, bax, bbd);
				FI(0);
				await Nw(0);
			} catch (IOException xc) {
			 	throw new ArchiveException(150, xc.Message);
			} finally {
				bak = 1;
				try {
					// The output is closed when bao is set or when this method opened it, and the
					// input is closed whenever it is present. Close failures are swallowed so they
					// cannot replace an exception already in flight.
					if ((bao || bar == null) && outDataStream != null) outDataStream.BN();
					if (inDataStream != null) inDataStream.BN();
				} catch (IOException) {}
			}
		}

		/* Sets the input stream. */
		public async System.Threading.Tasks.Task SetStreamAsync(StreamWrapper archive)
		{
			stream = archive;
		}

		/* Expands the archive into the target file. */
		public async System.Threading.Tasks.Task CopyArchiveAsync ()
		{
			bam = false;
			if (M ()) M (125, "Component is busy.");
			if (N == null && bbe.Equals("")) M (119, "A valid archive stream or filename must be specified.");

			// Derives a target name from FX(bbe) only when bap is set and no name was given. Names
			// ending in .Z are passed to ArchiveHelpers.G with the index of the last .Z, and
			// others get .uncompressed appended, so data.bin becomes data.bin.uncompressed.
			if (bap && fileName.Length == 0) {
				string targetName = FX(bbe);
				if (targetName.EndsWith(".Z", StringComparison.Ordinal)) {
					targetName = ArchiveHelpers.G(targetName, 0, targetName.LastIndexOf(".Z", StringComparison.Ordinal));
				} else {
					targetName += ".uncompressed";
				}
				fileName = fileName.Length == 0 ? targetName : fileName;
			}

			StreamWrapper inDataStream = N;
			StreamWrapper outDataStream = null;
			try {
				if (inDataStream == null) inDataStream = new EntryStream(bbe);
				// Without bap no output stream is opened, and LzwCodec2 receives null as its
				// destination.
				if (bap) {
					FP(fileName);
					outDataStream = new ArchiveWriteStream(fileName);
				}
			} catch (IOException xc) {
				// If opening the output fails, the input that is already open is closed before the
				// exception is wrapped.
				try {
					if (inDataStream != null) inDataStream.BN();
				} catch (IOException) {}
				throw new ArchiveException(xc);
			}

			try {
				bak = 3;
				bool[] reset = new bool[1];
				q(0, reset);
				if (reset[0]) return;
				bbd = inDataStream.BU();
				await LzwCodec2.DecompressAsync(inDataStream, outDataStream, bax, bbd);
				FI(0);
				await Nw(0);
			} catch (IOException xc) {
				throw new ArchiveException(xc);
			} finally {
				// Sets bak to 0 here, unlike the 1 used after compression.
				bak = 0;
				try {
					if (inDataStream != null) inDataStream.BN();
					if (outDataStream != null) outDataStream.BN();
				} catch (IOException) {}
			}
		}

		#region Miscellaneous public methods
		/* Resets the component to its initial state. */
		public async System.Threading.Tasks.Task ResetAsync ()
		{
			I("");
			Fw(false);
			FF(false);
			FR("");
			bam = false;
			stream = null;
            bufferedBytes = EmptyBytes.qb;
            fileName = "";
            fileComment = "";
		}
		#endregion

		protected internal override void OnCleared ()
		{
		}
	}
}
