/*
 * Runs chains of compression, filter and encryption coders over streams for one archive folder,
 * and holds those coders. FolderCoder links coders through SlotRange bind pairs, each backed by an
 * OutputBuffer. It then derives a run order level by level, starting from the coders that nothing
 * feeds, and calls every coder's Code in that order. Each coder's Code reads from its out-stream
 * slots and writes to its in-stream slots. DecodeFolder feeds the first coders from pack segments
 * and the last coder into the caller's output; DecodeFolderStream instead feeds an input stream in
 * and writes the resulting stream layout back into the Folder. FilterCoder drives X86Filter or
 * DeltaFilter over a carried-over buffer, while the other coders wrap stream codecs or an AES
 * transform.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace Archive.Coders {
	// INTERNAL

	internal class FolderCoder {
		#region Declarations

		/// <summary>
		/// Coders by index; every SlotRange and every run-order entry refers to positions in this
		/// list.
		/// </summary>
		private CoderList coders;
		/// <summary>
		/// Every buffer created here, kept so CloseCoders can reset them all.
		/// </summary>
		private OutputBufferList buffers;
		/// <summary>
		/// Bind pairs: Start is the producing coder and End the in-stream slot it writes to; Step
		/// is the consuming coder and Count the out-stream slot it reads from.
		/// </summary>
		private PropertyItemList ranges;
		private LongList unpackSizes;
		/// <summary>
		/// Coder indexes in run order, filled by ProcessCoders; it only grows until ClearState.
		/// </summary>
		private IndexList coderOrder;
		/// <summary>
		/// Destinations for unbound in-stream slots; index 0 is the caller's output and later ones
		/// are extra buffers that MergeOutputs appends to it.
		/// </summary>
		private ExtractSinkList sinks;
		/// <summary>
		/// Optional source read by the first coder; set through SetInputStream before
		/// ProcessCoders.
		/// </summary>
		private IOutputStream inputStream;
		private string basePath = "";
		#endregion

		public FolderCoder() {
			coders = new CoderList();
			buffers = new OutputBufferList();
			ranges = new PropertyItemList();
			unpackSizes = new LongList();

			coderOrder = new IndexList();
			sinks = new ExtractSinkList();
		}

		public void AddCoder(Coder coder) {
			coders.Add(coder);
		}

		/// <summary>
		/// Parameters in SlotRange order: producer coder, its write slot, consumer coder, its read
		/// slot.
		/// </summary>
		public void AddBindPair(int start, int end, int step, int count) {
			ranges.Add(new SlotRange(start, end, step, count));
		}

		/// <summary>
		/// With no explicit pairs the coders are chained in list order. Each pair gets a fresh
		/// OutputBuffer that the producer writes and the consumer reads, so the buffer carries data
		/// between the two coders.
		/// </summary>
		public void BindStreams() {
			if (ranges.GetCount() == 0)
				AddDefaultBindPairs();

			for (int i = 0; i < ranges.GetCount(); i++) {
				SlotRange range = ranges.GetProperty(i);
				OutputBuffer buffer = new OutputBuffer(basePath);
				coders.GetCoder(range.Start).SetInStream(range.End, buffer);
				coders.GetCoder(range.Step).SetOutStream(range.Count, buffer);

				buffers.Add(buffer);
			}

			// Only the first coder that nothing feeds gets the input stream, on out-stream slot 0;
			// any other such coders are left unbound here.
			if (inputStream != null) {
				IndexList first = GetFirstCoders();

				if (first.GetCount() > 0)
					coders.GetCoder(first.GetIndex(0)).SetOutStream(0, inputStream);
			}

			// Each in-stream slot not named by a pair is a final output. The first one found, in
			// coder then slot order, writes straight into sinks[0]. Every further one gets its own
			// OutputBuffer, which is also appended to sinks so MergeOutputs can join it later.
			if (sinks.GetCount() > 0) {
				bool firstUsed = false;

				for (int c = 0; c < coders.GetCount(); c++) {
					Coder coder = coders.GetCoder(c);

					for (int s = 0; s < coder.GetInStreamCount(); s++) {
						if (FindRange(c, s) == null) {
							IInputStream sink = null;

							if (!firstUsed) {
								sink = sinks.GetSink(0);
								coder.SetInStream(s, sink);
								firstUsed = true;
							} else {
								sink = new OutputBuffer(basePath);
								buffers.Add((OutputBuffer)sink);
								coder.SetInStream(s, sink);
								sinks.Add(sink);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets every bind and sink buffer; on success it runs twice per run, since MergeOutputs
		/// calls it before the finally block does.
		/// </summary>
		public void CloseCoders() {
			for (int i = 0; i < buffers.GetCount(); i++) {
				OutputBuffer buffer = buffers.GetBuffer(i);

				if (buffer != null)
					buffer.ResetBuffers();
			}
		}

		/// <summary>
		/// Appends coders level by level: the coders nothing feeds, then the coders they feed, and
		/// so on. Example: the default chain for three coders yields order 0, 1, 2. Duplicates are
		/// dropped only within one level. The pairs must form no cycle, or each level has a
		/// successor and the loop never ends.
		/// </summary>
		public void ProcessCoders() {
			BindStreams();
			IndexList first = GetFirstCoders();
			coderOrder.AddRange(first);

			for (IndexList current = first; current != null && current.GetCount() > 0;) {
				IndexList next = GetNextCoders(current);
				coderOrder.AddRange(next);
				current = next;
			}
		}

		/// <summary>
		/// Empties the per-folder lists so the object can take another folder; sinks, the input
		/// stream and the base path are left as they are.
		/// </summary>
		public void ClearState() {
			coders.Clear();
			buffers.Clear();
			ranges.Clear();
			coderOrder.Clear();
			unpackSizes.Clear();
		}

		/// <summary>
		/// ProcessCoders must come first because it adds the default pairs that GetFirstCoders and
		/// GetLastCoders rely on. SetPackStreams and SetDestination then fill the end slots it left
		/// open. Only pairs already added through AddBindPair are used; otherwise the coders are
		/// chained in list order.
		/// </summary>
		public void DecodeFolder(Folder folder, PropertyList packInfos, ReadStream stream, IInputStream output) {
			ReadStream source = stream;

			coders.AddRange(folder.Coders);

			ProcessCoders();
			SetPackStreams(folder, packInfos, source);
			SetDestination(output);
			SetUnpackSizes(folder.UnpackSizes);

			try {
				RunCoders();
				MergeOutputs();
			} catch (ArchiveError error) {
				throw error;
			} catch (Exception ex) {
				if (folder.UsesAes()) {
					throw new ArchiveException(105, "The password is missing or incorrect.");
				} else {
					throw new ArchiveException(ex);
				}
			} finally {
				CloseCoders();
			}
		}

		/// <summary>
		/// Chains coder i into coder i + 1 using slot 0 on both sides; n coders give n - 1 pairs,
		/// and a single coder gives none.
		/// </summary>
		private void AddDefaultBindPairs() {
			for (int i = 0; i < coders.GetCount() - 1; i++)
				AddBindPair(i, 0, i + 1, 0);
		}

		/// <summary>
		/// Finds the pair whose producer side is this coder and in-stream slot, or null when that
		/// slot is unbound.
		/// </summary>
		private SlotRange FindRange(int coderIndex, int streamIndex) {
			for (int i = 0; i < ranges.GetCount(); i++) {
				SlotRange range = ranges.GetProperty(i);

				if (range.Start == coderIndex && range.End == streamIndex)
					return range;
			}

			return null;
		}

		/// <summary>
		/// Collects, without duplicates, every coder fed by any coder in the current level.
		/// </summary>
		private IndexList GetNextCoders(IndexList current) {
			IndexList result = new IndexList();

			for (int i = 0; i < current.GetCount(); i++) {
				int coderIndex = (int)current.GetIndex(i);
				IndexList targets = GetTargetCoders(coderIndex);

				for (int j = 0; j < targets.GetCount(); j++) {
					if (!result.Contains(targets.GetIndex(j)))
						result.Add(targets.GetIndex(j));
				}
			}

			return result;
		}

		/// <summary>
		/// Coders that no pair feeds; they read the packed data or the input stream.
		/// </summary>
		private IndexList GetFirstCoders() {
			IndexList result = new IndexList();

			for (int i = 0; i < coders.GetCount(); i++) {
				if (GetSourceCoders(i).GetCount() == 0)
					result.Add(i);
			}

			return result;
		}

		/// <summary>
		/// Coders whose output no pair consumes; SetDestination needs exactly one.
		/// </summary>
		private IndexList GetLastCoders() {
			IndexList result = new IndexList();

			for (int i = 0; i < coders.GetCount(); i++) {
				if (GetTargetCoders(i).GetCount() == 0)
					result.Add(i);
			}

			return result;
		}

		/// <summary>
		/// Producers whose pairs feed the given coder.
		/// </summary>
		private IndexList GetSourceCoders(int coderIndex) {
			IndexList result = new IndexList();

			for (int i = 0; i < (int)ranges.GetCount(); i++) {
				if (ranges.GetProperty(i).Step == coderIndex)
					result.Add(ranges.GetProperty(i).Start);
			}

			return result;
		}

		/// <summary>
		/// Consumers of the given coder's output.
		/// </summary>
		private IndexList GetTargetCoders(int coderIndex) {
			IndexList result = new IndexList();

			for (int i = 0; i < ranges.GetCount(); i++) {
				if (ranges.GetProperty(i).Start == coderIndex)
					result.Add(ranges.GetProperty(i).Step);
			}

			return result;
		}

		/// <summary>
		/// Runs each coder once in run order and checks its sizes. For each of the coder's
		/// NumInStreams it then records the offset reached by that out-stream slot, so the offsets
		/// accumulate in run order for GetUnpackInfo.
		/// </summary>
		private void RunCoders() {
			for (int i = 0; i < coderOrder.GetCount(); i++) {
				Coder coder = coders.GetCoder(coderOrder.GetIndex(i));

				coder.Code();
				coder.CheckSizes();

				long offset = 0;

				for (int s = 0; s < coder.GetCoderInfo().NumInStreams; s++) {
					offset = coder.GetOutStream(s).GetOffset();
					unpackSizes.Add(offset);
				}
			}
		}

		/// <summary>
		/// With several sinks, the contents of sinks 1 and up are copied after what sinks[0]
		/// already holds, in sink order, and each source buffer is reset once copied.
		/// </summary>
		private void MergeOutputs() {
			if (sinks.GetCount() > 1) {
				IInputStream target = sinks.GetSink(0);

				for (int i = 1; i < sinks.GetCount(); i++) {
					OutputBuffer buffer = (OutputBuffer)sinks.GetSink(i);
					CopyBuffer(buffer, target);
					buffer.ResetBuffers();
				}
			}

			CloseCoders();
		}

		/// <summary>
		/// Copies in 4096-byte chunks until Read returns zero or less.
		/// </summary>
		private static void CopyBuffer(OutputBuffer source, IInputStream target) {
			byte[] buffer = new byte[4096];

			for (;;) {
				int read = source.Read(buffer, 0, buffer.Length);
				if (read <= 0)
					break;
				target.Write(buffer, 0, read);
			}
		}

		/// <summary>
		/// The one coder without a consumer writes the folder's result to output through in-stream
		/// slot 0; zero or several such coders is an error.
		/// </summary>
		private void SetDestination(IInputStream output) {
			IndexList last = GetLastCoders();

			if (last.GetCount() != 1)
				throw new ArchiveException("Destination coder is not unique.");

			coders.GetCoder(last.GetIndex(0)).SetInStream(0, output);
		}

		/// <summary>
		/// For each coder that nothing feeds, out-stream slots 0 up to its NumInStreams each get a
		/// SegmentReadStream over the next pack stream. The pack streams are taken in order from
		/// folder.PackStreams and looked up in packInfos. Example: two first coders with one and
		/// two slots use PackStreams entries 0, then 1 and 2. Deferred seeking is turned on only
		/// when the coder has a single slot.
		/// </summary>
		private void SetPackStreams(Folder folder, PropertyList packInfos, ReadStream stream) {
			IndexList first = GetFirstCoders();
			int packIndex = 0;

			for (int i = 0; i < first.GetCount(); i++) {
				Coder coder = coders.GetCoder(first.GetIndex(i));
				CoderInfo info = coder.GetCoderInfo();

				for (int s = 0; s < info.NumInStreams; s++) {
					PackStreamInfo packInfo = packInfos.GetInfo(folder.PackStreams.GetIndex(packIndex++));
					SegmentReadStream segment = new SegmentReadStream(stream, packInfo.Offset, packInfo.Size);
					coder.SetOutStream(s, segment);
					segment.SetDeferSeek(info.NumInStreams == 1);
				}
			}
		}

		private void AddSink(IInputStream sink) {
			sinks.Add(sink);
		}

		/// <summary>
		/// One PackStreamInfo per sink with its CRC and length, read before MergeOutputs empties
		/// the extra sinks.
		/// </summary>
		private PropertyList BuildPackStreamInfos() {
			PropertyList infos = new PropertyList();

			for (int i = 0; i < sinks.GetCount(); i++) {
				IInputStream sink = sinks.GetSink(i);
				PackStreamInfo info = new PackStreamInfo();
				info.Crc = sink.GetCrc();
				info.Size = sink.GetLength();
				infos.Add(info);
			}

			return infos;
		}

		/// <summary>
		/// Takes the folder's coders and, when present, its Properties as bind pairs; with none,
		/// BindStreams later chains the coders in order.
		/// </summary>
		private void LoadFolder(Folder folder) {
			CoderList folderCoders = folder.Coders;

			for (int i = 0; i < folderCoders.GetCount(); i++)
				AddCoder(folderCoders.GetCoder(i));

			if (folder.Properties != null)
				ranges.AddRange(folder.Properties);
		}

		/// <summary>
		/// Sizes are consumed in run order, one per NumOutStreams slot of each coder, and set as
		/// the known length of that coder's in-stream slot. Example: in a two-coder chain with one
		/// slot each, sizes[0] goes to the first coder run and sizes[1] to the second. A list that
		/// runs short throws.
		/// </summary>
		private void SetUnpackSizes(LongList sizes) {
			int index = 0;

			for (int i = 0; i < coderOrder.GetCount(); i++) {
				Coder coder = coders.GetCoder(coderOrder.GetIndex(i));

				for (int s = 0; s < coder.GetCoderInfo().NumOutStreams; s++) {
					if (index >= sizes.GetCount())
						throw new ArchiveException("unpacked size invalid");

					coder.GetInStream(s).SetKnownLength(sizes.GetValue(index));
					index++;
				}
			}
		}

		/// <summary>
		/// Turns each pair's per-coder slots into folder-wide stream numbers. OutIndex is End plus
		/// the NumOutStreams of all coders before Start, and InIndex is Count plus the NumInStreams
		/// of all coders before Step. Example: with every coder having one stream each way, the
		/// pair (1, 0, 2, 0) becomes OutIndex 1 and InIndex 2.
		/// </summary>
		public BindPairList GetStreamInfos() {
			BindPairList result = new BindPairList();

			for (int i = 0; i < ranges.GetCount(); i++) {
				BindPair pair = new BindPair();
				SlotRange range = ranges.GetProperty(i);

				for (int c = 0; c < range.Start; c++)
					pair.OutIndex += coders.GetCoder(c).GetCoderInfo().NumOutStreams;

				pair.OutIndex += range.End;

				for (int c = 0; c < range.Step; c++)
					pair.InIndex += coders.GetCoder(c).GetCoderInfo().NumInStreams;

				pair.InIndex += range.Count;

				result.Add(pair);
			}

			return result;
		}

		/// <summary>
		/// Returns a new list, so changes to it leave unpackSizes untouched.
		/// </summary>
		public LongList GetUnpackInfo() {
			LongList result = new LongList();
			result.AddRange(unpackSizes);

			return result;
		}

		public void SetBasePath(string path) {
			basePath = path;
		}

		public void Reset() {
		}

		/// <summary>
		/// Input becomes the source of the first coder and output becomes sinks[0]; both must be
		/// set before ProcessCoders binds streams. After the run, sink CRCs and lengths,
		/// folder-wide bind pairs and recorded sizes are written into the folder. Only then are
		/// extra sinks merged into output, so the stored infos describe each sink separately.
		/// </summary>
		public void DecodeFolderStream(Folder folder, IOutputStream input, IInputStream output) {
			LoadFolder(folder);
			SetInputStream(input);

			AddSink(output);

			ProcessCoders();

			try {
				RunCoders();
				output.Flush();

				folder.Substreams = BuildPackStreamInfos();
				folder.BindPairs = GetStreamInfos();
				folder.UnpackSizes = GetUnpackInfo();

				MergeOutputs();
			} finally {
				CloseCoders();
			}
		}

		public void SetInputStream(IOutputStream stream) {
			inputStream = stream;
		}

		public void Finish() {
		}
	}

	/// <summary>
	/// Runs one deflate pass in either direction, reading out-stream slot 0 and writing in-stream
	/// slot 0; I/O errors become ArchiveException.
	/// </summary>
	internal class DeflateCoder : Coder {
		private const int BufferSize = 4096;
		private bool compress = true;

		/// <summary>
		/// Compression level passed to the encoder; no member of this class changes it.
		/// </summary>
		private int level = 9;

		public DeflateCoder(bool compress) : base(262408L) {
			this.compress = compress;
		}

		public override void Code() {
			IOutputStream input = GetOutStream(0);
			IInputStream output = GetInStream(0);

			try {
				if (compress)
					Compress(input, output);
				else
					Decompress(input, output);
			} catch (IOException ex) {
				throw new ArchiveException(ex);
			}
		}

		private void Compress(IOutputStream input, IInputStream output) {
			DeflateEncoderStream encoder = new DeflateEncoderStream(output.GetWriteStream(), level, null);

			try {
				byte[] buffer = new byte[BufferSize];
				int read;
				while ((read = input.Read(buffer, 0, BufferSize)) > 0)
					encoder.Write(buffer, 0, read);
			} finally {
				encoder.Finish();
			}
		}

		private void Decompress(IOutputStream input, IInputStream output) {
			InflateStream decoder = new InflateStream(input.GetReadStream());

			try {
				decoder.Init();
				byte[] buffer = new byte[BufferSize];
				int read;
				while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0)
					output.Write(buffer, 0, read);
			} finally {
				decoder.Close();
			}
		}
	}

	/// <summary>
	/// Same slot layout as DeflateCoder but with bzip2 streams; the encoder or decoder is closed
	/// even when a read or write throws.
	/// </summary>
	internal class Bzip2Coder : Coder {
		private const int BufferSize = 4096;
		private bool compress = true;

		public Bzip2Coder(bool compress) : base(262658L) {
			this.compress = compress;
		}

		public override void Code() {
			IOutputStream input = GetOutStream(0);
			IInputStream output = GetInStream(0);

			try {
				if (compress)
					Compress(input, output);
				else
					Decompress(input, output);
			} catch (IOException ex) {
				throw new ArchiveException(ex);
			}
		}

		private void Compress(IOutputStream input, IInputStream output) {
			Bzip2EncoderStream encoder = new Bzip2EncoderStream(output.GetWriteStream());

			try {
				byte[] buffer = new byte[BufferSize];
				int read;
				while ((read = input.Read(buffer, 0, BufferSize)) > 0)
					encoder.Write(buffer, 0, read);
			} finally {
				encoder.Close();
			}
		}

		private void Decompress(IOutputStream input, IInputStream output) {
			Bzip2DecoderStream decoder = new Bzip2DecoderStream(input.GetReadStream());

			try {
				byte[] buffer = new byte[BufferSize];
				int read;
				while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0)
					output.Write(buffer, 0, read);
			} finally {
				decoder.Close();
			}
		}
	}

	/// <summary>
	/// Applies a buffer filter chosen by method id, keeping unprocessed tail bytes at the front of
	/// a 128 KiB buffer between reads.
	/// </summary>
	internal class FilterCoder : Coder {
		#region Constants
		private const int BufferSize = 131072;
		#endregion

		#region Declarations
		private byte[] buffer;

		/// <summary>
		/// When hasLimit is set, output stops once written reaches limit; Code always passes size
		/// 0, which means no limit.
		/// </summary>
		private bool hasLimit;
		private long limit, written;

		private IFilter filter;
		private bool encode = false;

		#endregion

		/// <summary>
		/// Stored properties, handed to the filter only when decoding and returned by GetProperties
		/// until a filter exists.
		/// </summary>
		private byte[] properties = new byte[0];

		public FilterCoder(bool encode, long methodId) : this(encode, CoderInfo.FromId(methodId)) {
		}

		public FilterCoder(bool encode, CoderInfo info) : base(info) {
			buffer = new byte[BufferSize];

			this.encode = encode;
		}

		private void ResetState() {
			written = 0;

			hasLimit = false;

			filter.Reset();
		}

		/// <summary>
		/// Only the two ids here create a filter. Properties reach it only in decode mode, so
		/// encoding keeps the filter's own defaults.
		/// </summary>
		private void CreateFilter() {
			long methodId = GetCoderInfo().MethodId;

			if (methodId == 50528515) { // 0x03030103
				filter = new X86Filter();
			} else if (methodId == 3) {
				filter = new DeltaFilter();
			}

			if (!encode && filter != null)
				filter.SetProperties(properties);
		}

		public override void Code() {
			CreateFilter();
			Process(0);
		}

		/// <summary>
		/// Caps count at the bytes left before the limit. Example: limit 100, written 90 and count
		/// 40 write 10 bytes.
		/// </summary>
		private void WriteOutput(IInputStream sink, int count) {
			if (hasLimit) {
				long remaining = limit - written;

				if (count > remaining)
					count = (int)remaining;
			}

			WriteBytes(sink, buffer, 0, count);
			written += count;
		}

		private void WriteBytes(IInputStream sink, byte[] data, int offset, int count) {
			sink.Write(data, offset, count);
		}

		/// <summary>
		/// Each pass tops up the buffer after the carried bytes, lets the filter process what it
		/// can, writes the processed prefix and moves the rest to the front.
		/// </summary>
		private void Process(long size) {
			ResetState();

			int pos = 0;

			hasLimit = size != 0;

			if (hasLimit)
				limit = size;

			while (!hasLimit || written < limit) {
				int free = BufferSize - pos;
				// A negative read counts as zero, so at stream end the loop still runs to flush
				// carried bytes.
				int read = outStreams.GetStream(0).Read(buffer, pos, free);
				if (read < 0)
					read = 0;

				int end = pos + read;

				pos = filter.Filter(buffer, end, encode);

				// If the filter reports more bytes than are present, the gap is zero-filled and
				// the filter runs again on the padded length.
				if (pos > end) {
					for (; end < pos; end++)
						buffer[end] = 0;

					pos = filter.Filter(buffer, end, encode);
				}

				IInputStream sink = inStreams.GetSink(0);

				// Zero processed means the filter could not use the bytes: an empty buffer ends
				// the run, otherwise the leftover bytes are written unfiltered and the run ends.
				// Example with X86Filter and no match: ten carried bytes at stream end yield 6
				// processed, leaving 4, and the next pass returns 0 and writes those 4 raw.
				if (pos == 0) {
					if (end == 0)
						break;

					WriteOutput(sink, end);

					break;
				}

				WriteOutput(sink, pos);

				// Bytes the filter did not finish move to the start of the buffer and are offered
				// again with the next read.
				int moved = 0;

				while (true) {
					if (pos >= end)
						break;

					buffer[moved++] = buffer[pos++];
				}

				pos = moved;
			}
		}

		public override byte[] GetProperties() {
			if (filter != null)
				return filter.GetProperties();
			else
				return properties;
		}

		public override void SetProperties(byte[] props) {
			properties = props;
		}
	}

	/// <summary>
	/// Rewrites the 32-bit little-endian values that follow 0xE8 or 0xE9 bytes, adding the running
	/// stream position on encode and subtracting it on decode. A small mask of recent matches is
	/// carried across calls.
	/// </summary>
	internal class X86Filter : IFilter {
		/// <summary>
		/// Stream offset of the current buffer start, advanced by the bytes each call completes;
		/// Reset leaves it unchanged.
		/// </summary>
		internal int position;
		/// <summary>
		/// Match mask left by the previous call and fed back in as the starting state.
		/// </summary>
		internal int prevMask;

		public void Reset() {
			prevMask = 0;
		}

		public int Filter(byte[] data, int size, bool encoding) {
			int processed = Convert(data, size, position, prevMask, encoding);

			position += processed;

			return processed;
		}

		public byte[] GetProperties() {
			return new byte[0];
		}

		public void SetProperties(byte[] props) {
		}

		/// <summary>
		/// True when the low byte is 0x00 or 0xFF.
		/// </summary>
		static bool IsZeroOrFull(int value) {
			value &= 0xFF;
			return (value == 0 || value == 0xFF);
		}

		/// <summary>
		/// Returns how many leading bytes are final. Matches in the last four bytes are left for
		/// the next call, and fewer than five bytes yield 0 with the state untouched.
		/// </summary>
		private int Convert(byte[] data, int size, int ip, int state, bool encoding) {
			byte[] maskAllowed = new byte[8] {
				1, 1, 1, 0, 1, 0, 0, 0
			};

			byte[] maskToBitNumber = new byte[8] {
				0, 1, 2, 2, 3, 3, 3, 3
			};

			int bufferPos = 0;
			int prevPos;
			int mask = (int)(state & 0x7);

			if (size < 5)
				return 0;

			// Makes ip + bufferPos the stream position just past the five-byte group that starts
			// at bufferPos.
			ip += 5;
			prevPos = -1;

			for (;;) {
				int p = bufferPos;
				int end = size - 4;

				for (; p < end; p++) {
					// The mask 0xFE clears the low bit, so both 0xE8 and 0xE9 match.
					if ((data[p] & 0xFE) == 0xE8)
						break;
				}

				bufferPos = p;

				if (p >= end)
					break;

				// Distance from the previous match; more than 3 clears the mask, otherwise the
				// mask shifts by that distance.
				prevPos = bufferPos - prevPos;

				if (prevPos > 3) {
					mask = 0;
				} else {
					mask = (int)((mask << (int)(prevPos - 1)) & 0x7);
					if (mask != 0) {
						byte b = data[p + 4 - maskToBitNumber[mask]];

						// A match the mask rejects is skipped: the scan advances one byte and bit
						// 0 of the mask is set.
						if (maskAllowed[mask] == 0 || IsZeroOrFull(b)) {
							prevPos = bufferPos;
							mask = (int)(((mask << 1) & 0x7) | 1);
							bufferPos++;
							continue;
						}
					}
				}

				prevPos = bufferPos;

				// Only a value whose top byte is 0x00 or 0xFF is converted. Example: at position
				// 0, a match at offset 10 with value 256 encodes to 5 + 10 + 256 = 271, stored as
				// 0x0F 0x01 0x00 0x00; decoding 271 gives 271 - 15 = 256.
				if (IsZeroOrFull(data[p + 4])) {
					// Assembles the four bytes after the match as a little-endian value.
					int src = (int)((data[p + 4] << 24) & 0xFF000000 | (data[p + 3] << 16) & 0xFF0000 | (data[p + 2] << 8) & 0xFF00 | data[p + 1] & 0xFF);
					int dest;

					for (;;) {
						if (encoding) {
							dest = ip + bufferPos + src;
						} else {
							dest = src - (ip + bufferPos);
						}

						if (mask == 0)
							break;

						int index = maskToBitNumber[mask] * 8;

						// Shift binds looser than subtraction, so this tests the byte at dest >>
						// (24 - index); index is 8, 16 or 24 here since mask is non-zero.
						if (!IsZeroOrFull(dest >> 24 - index & 0xFF))
							break;

						// Flips the low 32 - index bits and converts again.
						src = dest ^ ((1 << 32 - index) - 1);
					}

					// The top byte is rebuilt from bit 24 of dest alone, 0x00 when it is clear and
					// 0xFF when it is set, so the result again passes the top-byte test.
					data[p + 4] = (byte)(~((dest >> 24 & 1) - 1) & 0xFF);
					data[p + 3] = (byte)(dest >> 16 & 0xFF);
					data[p + 2] = (byte)(dest >> 8 & 0xFF);
					data[p + 1] = (byte)(dest & 0xFF);

					bufferPos += 5;
				} else {
					mask = (int)(((mask << 1) & 0x7) | 1);
					bufferPos++;
				}
			}

			// Saves the mask shifted to the end of the buffer for the next call, or 0 when the
			// last match is more than 3 bytes back.
			prevPos = (int)(bufferPos - prevPos);
			prevMask = prevPos > 3 ? 0 : (int)((mask << prevPos - 1) & 0x7);

			return bufferPos;
		}
	}

	/// <summary>
	/// Replaces each byte with its difference from the byte distance positions earlier, keeping the
	/// last distance bytes in state so calls chain across buffers.
	/// </summary>
	internal class DeltaFilter : IFilter {
		internal const int StateSize = 256;
		/// <summary>
		/// Between 1 and 256, set from one property byte as 1 + value.
		/// </summary>
		internal int distance = 1;
		internal byte[] state = new byte[StateSize];

		private void ClearState() {
			for (int i = 0; i < StateSize; i++)
				state[i] = 0;
		}

		public void Reset() {
			ClearState();
		}

		/// <summary>
		/// Always processes the whole buffer.
		/// </summary>
		public int Filter(byte[] data, int size, bool encoding) {
			if (encoding)
				Encode(state, distance, data, size);
			else
				Decode(state, distance, data, size);

			return size;
		}

		/// <summary>
		/// Stores distance - 1 so the range 1 to 256 fits in one byte.
		/// </summary>
		public byte[] GetProperties() {
			return new byte[1] { (byte)(distance - 1) };
		}

		public void SetProperties(byte[] props) {
			if (props == null || props.Length == 0)
				return;

			distance = 1 + props[0];
		}

		/// <summary>
		/// buf[j] holds the previous byte in column j of distance columns. Example: with distance 2
		/// and zero state, 5, 7, 9, 12 encodes to 5, 7, 4, 5.
		/// </summary>
		private static void Encode(byte[] state, int distance, byte[] data, int size) {
			byte[] buf = new byte[StateSize];

			Copy(buf, 0, state, 0, distance);

			int j = 0;
			int i = 0;

			while (i < size) {
				j = 0;

				for (; j < distance && i < size; i++, j++) {
					byte b = data[i];

					data[i] = (byte)(b - buf[j]);
					buf[j] = b;
				}
			}

			// j is the column after the last byte, and the state is rotated so it starts with the
			// oldest byte. Example: with distance 2, the three bytes 5, 7, 9 leave j = 1, buf 9, 7
			// and state 7, 9.
			if (j == distance)
				j = 0;

			Copy(state, 0, buf, j, distance - j);
			Copy(state, distance - j, buf, 0, j);
		}

		private static void Copy(byte[] dest, int destOffset, byte[] src, int srcOffset, int count) {
			for (int i = 0; i < count; i++)
				dest[destOffset + i] = src[srcOffset + i];
		}

		private static void Decode(byte[] state, int distance, byte[] data, int size) {
			byte[] buf = new byte[StateSize];
			int j = 0;

			Copy(buf, 0, state, 0, distance);

			int i = 0;
			while (i < size) {
				j = 0;

				for (; j < distance && i < size; i++, j++)
					buf[j] = data[i] = (byte)(buf[j] + data[i] & 0xFF);
			}

			if (j == distance)
				j = 0;

			Copy(state, 0, buf, j, distance - j);
			Copy(state, distance - j, buf, 0, j);
		}
	}

	/// <summary>
	/// Encrypts or decrypts out-stream slot 0 into in-stream slot 0 with AES-256 in CBC mode and
	/// zero padding, and reads or writes the salt, IV and cycle count as coder properties.
	/// </summary>
	internal class AesCoder : Coder {
		#region Declarations
		private bool encrypt;
		private byte[] key;
		private int saltSize;
		private int blockSize = 16;
		/// <summary>
		/// Key derivation runs 2 to this power hash rounds.
		/// </summary>
		private int numCyclesPower = 19;
		/// <summary>
		/// Room for 16 bytes; only the first ivSize are random and stored in the properties.
		/// </summary>
		private byte[] iv = new byte[16];
		private int ivSize = 8;
		private byte[] salt = ArchiveBase.EmptyBytes;
		#endregion

		public AesCoder(bool encrypt) : base(116459265L) {
			this.encrypt = encrypt;

			try {
				// Random IV of ivSize bytes, drawn while ivSize still holds its default of 8.
				GenerateIv();
			} catch (CoderException ex) {
				throw new ArchiveException(ex);
			}
		}

		public override void Code() {
			IOutputStream input = GetOutStream(0);
			IInputStream output = GetInStream(0);

			try {
				SymmetricAlgorithm aes = HmacProvider.CreateSymmetricAlgorithm("AES256");

				HmacProvider.SetMode(aes, CipherMode.CBC);
				HmacProvider.SetIv(aes, iv);
				HmacProvider.SetKey(aes, key);
				HmacProvider.SetPadding(aes, PaddingMode.Zeros);

				ICryptoTransform transform = null;

				if (encrypt)
					transform = aes.CreateEncryptor();
				else
					transform = aes.CreateDecryptor();

				byte[] inBlock = new byte[blockSize];
				byte[] outBlock = new byte[blockSize];
				// Full 16-byte blocks go through TransformBlock. Only a trailing partial block
				// goes through TransformFinalBlock, which pads it with zeros, so an input that is
				// a multiple of 16 never reaches that call.
				int read = ReadBlock(input, inBlock, blockSize);

				for (; read == blockSize;) {
					int transformed = 0;

					try {
						transformed = transform.TransformBlock(inBlock, 0, read, outBlock, 0);
					} catch (Exception blockError) {
						throw new ArchiveException(blockError);
					}

					output.Write(outBlock, 0, transformed);

					read = ReadBlock(input, inBlock, blockSize);
				}

				if (read > 0) {
					try {
						outBlock = transform.TransformFinalBlock(inBlock, 0, read);
					} catch (Exception finalError) {
						throw new ArchiveException(finalError);
					}

					output.Write(outBlock, 0, outBlock.Length);
				}
			} catch (CoderException ex) {
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Keeps reading until the block is full or the stream ends, so short reads do not end the
		/// data early.
		/// </summary>
		private static int ReadBlock(IOutputStream input, byte[] block, int size) {
			int total = 0;
			while (total < size) {
				int n = input.Read(block, total, size - total);
				if (n <= 0) break;
				total += n;
			}
			return total;
		}

		public override bool SupportsReadAhead() {
			return true;
		}

		/// <summary>
		/// The first byte holds the cycle power in its low six bits, bit 7 when a salt follows and
		/// bit 6 when an IV follows. The second byte holds saltSize - 1 and ivSize - 1 as nibbles,
		/// followed by the salt and IV bytes. Example: no salt and ivSize 8 give 0x53, 0x07 and 8
		/// IV bytes.
		/// </summary>
		public override byte[] GetProperties() {
			ArchiveCore.ByteCollector props;
			byte first;

			for (int i = ivSize; i < iv.Length; i++)
				iv[i] = 0;

			numCyclesPower = 19;

			props = new ArchiveCore.ByteCollector();

			first = (byte)(numCyclesPower | (saltSize == 0 ? 0 : 1) << 7 | (ivSize == 0 ? 0 : 1) << 6);

			props.WriteByte(first);

			if (saltSize == 0 && ivSize == 0)
				return props.ToArray();

			byte saltByte = (byte)(saltSize == 0 ? 0 : saltSize - 1);
			byte ivByte = (byte)(ivSize == 0 ? 0 : ivSize - 1);
			byte second = (byte)(saltByte << 4 | ivByte);

			props.WriteByte(second);

			if (saltSize > 0)
				props.Write(salt, 0, saltSize);

			if (ivSize > 0)
				props.Write(iv, 0, ivSize);

			return props.ToArray();
		}

		/// <summary>
		/// Reverses GetProperties, where each size is a flag bit plus a nibble. Example: 0x53, 0x07
		/// gives power 19, no salt and ivSize 1 + 7 = 8.
		/// </summary>
		public override void SetProperties(byte[] props) {
			saltSize = 0;
			numCyclesPower = 0;

			int pos, i;
			for (i = 0; i < salt.Length; i++)
				salt[i] = 0;

			int j;
			for (j = 0; j < iv.Length; j++)
				iv[j] = 0;

			pos = 0;

			byte first = props[pos];
			numCyclesPower = first & 0x3F;

			// With both flag bits clear, no size byte follows, the salt size stays 0 and ivSize
			// keeps its previous value.
			if ((first & 0xC0) == 0)
				return;

			saltSize = (int)(first >> 7 & 1);
			ivSize = (int)(first >> 6 & 1);

			pos++;

			byte second = props[pos];
			saltSize = (int)(saltSize + (second >> 4));
			ivSize = (int)(ivSize + (second & 0xF));
			pos++;

			int s = 0;

			while (s < saltSize) {
				salt[s] = props[pos];
				s++;
				pos++;
			}

			int v = 0;

			while (v < ivSize) {
				iv[v] = props[pos];
				v++;
				pos++;
			}
		}

		private void GenerateIv() {
			byte[] random = new byte[ivSize];

			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(random);

			for (int i = 0; i < ivSize; i++)
				iv[i] = random[i];
		}

		public void SetKey(byte[] value) {
			key = value;
		}

		public byte[] GetKey() {
			return key;
		}

		/// <summary>
		/// Hashes the UTF-16 little-endian bytes of fileName followed by an 8-byte counter, once
		/// per round, into one SHA-256 state, and the final hash becomes the key. With the default
		/// power 19 that is 524288 rounds.
		/// </summary>
		public void DeriveKey() {
			HashAlgorithm sha = HmacProvider.CreateHashAlgorithm("sha256");
			byte[] password = null;
			password = System.Text.Encoding.Unicode.GetBytes(fileName);
			byte[] scratch = null;

			// TransformBlock copies its input into the output buffer, so scratch must hold the
			// larger of the password and the 8-byte counter.
			if (password.Length > 8)
				scratch = new byte[password.Length];
			else
				scratch = new byte[8];

			long rounds = 1 << numCyclesPower;
			byte[] counter = new byte[8];

			for (long r = 0; r < rounds; r++) {
				sha.TransformBlock(password, 0, password.Length, scratch, 0);
				sha.TransformBlock(counter, 0, 8, scratch, 0);

				// Little-endian increment: the carry moves to the next byte only when a byte wraps
				// to 0, so 255, 0 becomes 0, 1.
				for (int i = 0; i < 8; i++) {
					byte b = counter[i];
					counter[i] = (byte)(b + 1);

					if ((counter[i] & 0xFF) != 0)
						break;
				}
			}

			sha.TransformFinalBlock(ArchiveBase.EmptyBytes, 0, 0);
			key = HmacProvider.GetHash(sha);
		}
	}

	/// <summary>
	/// Compresses out-stream slot 0 into in-stream slot 0 with an LZMA encoder whose dictionary
	/// size follows level, then builds a one-byte property.
	/// </summary>
	internal class LzmaCoder : Coder {
		#region Declarations
		private ArchiveCore.ByteStream input;
		private ArchiveCore.ByteStream output;

		/// <summary>
		/// Null until Code has run; GetProperties then returns an empty array.
		/// </summary>
		private byte[] properties;
		private int level = 1;
		#endregion

		public LzmaCoder() : base(33L) {
		}

		public override byte[] GetProperties() {
			if (properties != null)
				return properties;
			else
				return new byte[0];
		}

		public void SetDictionaryLevel(int value) {
			level = value;
		}

		/// <summary>
		/// Caches the stream's read view for Code.
		/// </summary>
		public override void SetOutStream(int index, IOutputStream stream) {
			base.SetOutStream(index, stream);
			input = stream.GetReadStream();
		}

		public override void SetInStream(int index, IInputStream stream) {
			base.SetInStream(index, stream);
			output = stream.GetWriteStream();
		}

		public override void Code() {
			try {
				EncoderState state = new EncoderState();

				ConfigureEncoder(state);

				LzmaEncoderStream encoder = new LzmaEncoderStream(ArchiveCore.ByteStream.ToStream(output), state);
				int size = 1048576;

				byte[] buffer = new byte[size];

				for (;;) {
					int read = input.Read(buffer, 0, size);

					if (read <= 0)
						break;

					encoder.Write(buffer, 0, read);
				}

				encoder.Finish();

				// Mode 0 stores 0. Otherwise the byte comes from the bit length of the dictionary
				// size minus one, after the size is raised to at least 0x1000.
				properties = new byte[1];

				if (state.GetMode() == 0) {
					properties[0] = 0;
				} else {
					int dictionarySize = Math.Max(state.GetDictionarySize(), 0x1000);
					properties[0] = (byte)(MathHelper.GetBitLength(dictionarySize - 1) - 23);
				}
			} catch (IOException ex) {
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Level 1 or less gives 256 KiB, 2 gives 1 MiB, 3 gives 16 MiB, 4 gives 32 MiB and
		/// anything higher 64 MiB; the starting 0x20000 is always replaced. If the state rejects
		/// the size, the exception is swallowed and the state keeps whatever size it had.
		/// </summary>
		private void ConfigureEncoder(EncoderState state) {
			int dictionarySize = 0x20000;

			if (level <= 1)
				dictionarySize = 0x00040000;
			else if (level == 2)
				dictionarySize = 0x00100000;
			else if (level == 3)
				dictionarySize = 0x01000000;
			else if (level == 4)
				dictionarySize = 0x02000000;
			else
				dictionarySize = 0x04000000;

			try {
				state.SetDictionarySize(dictionarySize);
			} catch (UnsupportedFeatureException) {
			}
		}
	}

	/// <summary>
	/// Decodes out-stream slot 0 into in-stream slot 0 using a dictionary size taken from its
	/// single property byte; SetProperties must run before Code.
	/// </summary>
	internal class Lzma2Coder : Coder {
		#region Declarations
		private ArchiveCore.ByteStream input;
		private ArchiveCore.ByteStream output;
		private byte[] properties;
		#endregion

		public Lzma2Coder() : base(33L) {
		}

		public override void Code() {
			try {
				// Only one byte with a value up to 37 is accepted.
				if (properties.Length != 1 || (properties[0] & 0xff) > 37)
					throw new UnsupportedFeatureException("Unsupported LZMA2 properties");

				// & binds tighter than |, so the base is 2 or 3 depending on the low bit, then
				// shifted left by half the value plus 11. Example: 0 gives 4096, 1 gives 6144, 18
				// gives 2 MiB and 37 gives 3 << 29.
				int dictionarySize = 2 | properties[0] & 1;
				dictionarySize <<= (properties[0] >> 1) + 11;

				LzmaDecoderStream decoder = new LzmaDecoderStream(input, dictionarySize);
				int size = 1048576;

				byte[] buffer = new byte[size];

				for (;;) {
					int read = decoder.Read(buffer, 0, size);

					if (read <= 0)
						break;

					output.Write(buffer, 0, read);
				}

				output.Flush();
			} catch (IOException ex) {
				throw new ArchiveException(ex);
			}
		}

		public override void SetProperties(byte[] props) {
			properties = props;
		}

		public override void SetOutStream(int index, IOutputStream stream) {
			base.SetOutStream(index, stream);
			input = stream.GetReadStream();
		}

		public override void SetInStream(int index, IInputStream stream) {
			base.SetInStream(index, stream);
			output = stream.GetWriteStream();
		}
	}
}
