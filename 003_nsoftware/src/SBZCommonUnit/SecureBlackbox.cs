/*
 * Provides a pull-style compressing stream, a certificate that keeps its validation results, DNS
 * cache, client and key entries, a byte-wise DNS record comparer and a few small holder types.
 * CompressingStream reads its source in chunks, compresses each chunk into an internal buffer, and
 * hands out compressed bytes from that buffer as Read is called. FinalizeCompression must run once
 * the source is exhausted so that the trailing compressed bytes are produced.
 * ValidatedCertificate, DNSCacheEntry, DNSClientEntry and DNSKeyEntry each free the objects they
 * hold in Destroy.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace SBZCommonUnit
{
	/// <summary>
	/// Callback shape for block allocation: it receives the AppData bytes, an item count and an
	/// item size, and returns the block.
	/// </summary>
	public delegate byte[] TAlloc(byte[] AppData, int Items, int Size);

	public delegate void TFree(byte[] AppData, byte[] Block);
}

namespace sbx200N
{

	/// <summary>
	/// Read-only stream whose bytes are the compressed form of a source range; compression happens
	/// lazily inside Read, and Length grows as output is produced.
	/// </summary>
	sealed class CompressingStream : Stream, IDisposable
	{
		private Stream sourceStream;
		private SBASN1Tree.TElASN1DataSource dataSource;
		private SBZlib.TZlibContext context;
		private long sourceRead;
		private long position;
		/// <summary>
		/// Compressed bytes produced but not yet handed to a reader; ReadFromBuffer drains it from
		/// the front and AppendToBuffer extends it at the end.
		/// </summary>
		private byte[] buffer;
		/// <summary>
		/// Upper bound on how many source bytes are consumed, fixed in the constructor.
		/// </summary>
		private long sourceSize;
		private long length;
		private bool finalized;

		protected internal SBTypes.TSBProgressEvent OnProgress;

		/// <summary>
		/// Copies min(count, buffered) bytes to dest and shifts the rest to the front. For example,
		/// with 10 buffered bytes and count 4, it copies 4, moves the remaining 6 to index 0,
		/// shrinks the buffer to 6 and returns 4.
		/// </summary>
		private int ReadFromBuffer(byte[] dest, int offset, int count)
		{
			int result;
			int moved;
			
			moved = (int)SBUtils.__Global.Min((long)count, (long)(SBUtils.__Global.GetLength(this.buffer)));
			SBUtils.__Global.SBMove(this.buffer, 0, dest, offset, moved);
			SBUtils.__Global.SBMove(this.buffer, moved, this.buffer, 0, (SBUtils.__Global.GetLength(this.buffer) - moved));
			SBUtils.__Global.SetLength(ref this.buffer, SBUtils.__Global.GetLength(this.buffer) - moved);
			result = moved;
			return result;
		}

		private void AppendToBuffer(byte[] source, int offset, int count)
		{

			int oldLength;

			oldLength = SBUtils.__Global.GetLength(this.buffer);
			SBUtils.__Global.SetLength(ref this.buffer, (oldLength + count));
			SBUtils.__Global.SBMove(source, offset, this.buffer, oldLength, count);
		}

		/// <summary>
		/// Flushes the compressor's remaining output into the buffer. The finalized flag guards
		/// against running twice, and it is set only after the call succeeds, so a failure leaves
		/// the stream unfinalized.
		/// </summary>
		private void FinalizeCompression()
		{
			CompressingStream self = this;
			byte[] chunk = null;
			if (!this.finalized)
			{
				SBUtils.__Global.SetLength(ref chunk, 65536);
				uint size = (uint)(SBUtils.__Global.GetLength(chunk));
				try
				{
					SBZlib.__Global.FinalizeCompressionEx(ref this.context , ref chunk, ref size);
					self.AppendToBuffer(chunk, 0, (int)size);
					this.finalized = true;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref chunk);
				}
			}
		}

		/// <summary>
		/// maxSize 0 means everything from the source's current position to its end. For example,
		/// with length 1000, position 200 and maxSize 500, sourceSize is 500; with maxSize 0 it is
		/// 800. The compression context is initialized here, so Read can be called right away.
		/// </summary>
		public CompressingStream(System.IO.Stream source, int level = 6, int maxSize = 0)
			: base()
		{
			this.dataSource = null;
			this.sourceStream = source;
			this.sourceRead = 0;
			this.position = 0;
			SBUtils.__Global.SetLength(ref this.buffer, 0);
			if (maxSize == 0)
				this.sourceSize = (source.Length - source.Position);
			else
				this.sourceSize = SBUtils.__Global.Min((long)maxSize, (source.Length - source.Position));
			// Starts at 1 so that a fresh stream reports at least one byte still to come; Read
			// recomputes this value after each step.
			this.length = 1;
			this.finalized = false;
			this.OnProgress = null;
			SBZlib.__Global.InitializeCompressionEx(ref this.context, level, -13);
		}

		/// <summary>
		/// Produces any trailing compressed output and then releases the buffer, so bytes left
		/// unread at this point are discarded.
		/// </summary>
		public void Finish()
		{
			CompressingStream self = this;
			self.FinalizeCompression();
			SBUtils.__Global.ReleaseArray(ref this.buffer);
		}

		/// <summary>
		/// Because this hides Stream.Dispose instead of overriding it, Finish runs only when
		/// Dispose is called through a CompressingStream reference.
		/// </summary>
		public new void Dispose()
		{
			this.Finish();
			base.Dispose();
		}

		public override bool CanRead
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool result;
				result = false;
				return result;
			}
		}

		public override long Length
		{
			get
			{
				long result;

				result = this.length;
				return result;
			}
		}

		public override long Position
		{
			get
			{
				long result;
				result = this.position;
				return result;
			}
			set
			{
			}
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			long result;
			if ((origin == SeekOrigin.End) && (offset == 0))
				result = this.Length;
			else if ((origin == SeekOrigin.Current) && (offset == 0))
				result = this.position;
			else
				result = 0;
			return result;
		}

		public override void SetLength(long value)
		{
			
		}

		/// <summary>
		/// Serves bytes already in the buffer first, then repeatedly reads up to 32768 source bytes
		/// (never beyond sourceSize), compresses them into a 40000-byte scratch array, appends the
		/// result and copies out what fits. A source read of 0 triggers finalization. The loop ends
		/// when count bytes have been delivered, or when the stream is finalized and the buffer is
		/// empty. The return value can be smaller than count only at the end of the data.
		/// </summary>
		public override int Read(byte[] dest, int offset, int count)
		{
			CompressingStream self = this;
			int result;
			byte[] input = null;
			byte[] output = null;
			int total;
			int done = 0;
			uint size = 0;
			bool cancel = false;

			SBUtils.__Global.SetLength(ref input, 32768);
			SBUtils.__Global.SetLength(ref output, 40000);
			try
			{
				total = 0;
				int remaining = count;
				int index = offset;
				done = self.ReadFromBuffer(dest, index, remaining);
				index += done;
				remaining -= done;
				this.position += done;
				total += done;
				while (true)
				{
					if (remaining <= 0)
						break;
					if (!this.finalized)
					{
						// With no source stream the data source is read instead, addressed by the
						// absolute offset sourceRead.
						if (this.sourceStream != null)
							done = this.sourceStream.Read(input, 0, (int)SBUtils.__Global.Min((long)(SBUtils.__Global.GetLength(input)), (this.sourceSize - this.sourceRead)));
						else
							done = this.dataSource.Read(input, 0, (int)SBUtils.__Global.Min((long)(SBUtils.__Global.GetLength(input)), (this.sourceSize - this.sourceRead)), this.sourceRead);
						this.sourceRead += done;
						cancel = false;
						// Every progress handler gets the total and the consumed source size and
						// may set cancel, which aborts the read with an exception.
						if (this.OnProgress != null)
							this.OnProgress.Invoke(this, this.sourceSize, this.sourceRead, ref cancel);
						if (cancel)
							throw new vQy(8213,"Cancelled by user");
						if (done > 0)
						{
							// Resets size to the scratch capacity before each call, because
							// CompressEx overwrites it with the number of bytes actually produced.
							size = (uint)(SBUtils.__Global.GetLength(output));
							SBZlib.__Global.CompressEx(ref this.context , input, (uint)done, ref output, ref size, false);
							self.AppendToBuffer(output, 0, (int)size);
						}
						else
						{
							self.FinalizeCompression();
						}
					}
					size = (uint)(SBUtils.__Global.GetLength(this.buffer));
					done = (int)SBUtils.__Global.Min((long)size, (long)remaining);
					self.ReadFromBuffer(dest, index, done);
					index += done;
					this.position += done;
					total += done;
					remaining -= done;
					// Before finalization, Length stays one byte ahead of what is known. For
					// example, with position 100 and 20 buffered bytes it is 121; once finalized
					// it becomes exactly position plus buffered bytes.
					if (!this.finalized)
						this.length = this.position + SBUtils.__Global.GetLength(this.buffer) + 1;
					else
						this.length = this.position + SBUtils.__Global.GetLength(this.buffer);
					if ((this.finalized) && (SBUtils.__Global.GetLength(this.buffer) == 0))
						break;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref output, ref input);
			}
			result = total;
			return result;
		}

		public override void Write(byte[] source, int offset, int count)
		{
			
		}

		/// <summary>
		/// Adds the handler to the existing ones with Delegate.Combine, so all registered handlers
		/// are invoked in order on each progress report.
		/// </summary>
		[SpecialName]
		public void AddProgressHandler(SBTypes.TSBProgressEvent handler)
		{
			this.OnProgress = Delegate.Combine(this.OnProgress, handler) as SBTypes.TSBProgressEvent;
		}
	}

	sealed class InternalPKCS7Issuer : SBPKCS7Utils.TElPKCS7Issuer
	{
		public InternalPKCS7Issuer()
			: base()
		{
			
		}
	}

	[SBTypes.PopulateAsyncMethods(false)]
	sealed class ValidatedCertificate : SBX509.TElX509Certificate
	{
		protected internal System.Collections.ArrayList validationResults;

		protected internal int GetCountInternal()
		{
			int result;
			result = this.validationResults.Count;
			return result;
		}

		protected internal SBCertValidator.TElX509CertificateValidationResult GetResultInternal(int index)
		{
			SBCertValidator.TElX509CertificateValidationResult result;
			if ((index >= 0) && (index < (this.validationResults.Count)))
				result = this.validationResults[index] as SBCertValidator.TElX509CertificateValidationResult;
			else
				result = null;
			return result;
		}

		public ValidatedCertificate(SBBaseClasses.TSBComponentBase owner)
			: base(owner)
		{
			this.validationResults = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Frees each stored result and then the list itself before the base teardown, so callers
		/// must not keep using results obtained from GetResult after this.
		/// </summary>
		public override void Destroy()
		{
			int last;
			int i;
			SBCertValidator.TElX509CertificateValidationResult item;
			object obj;

			last = this.validationResults.Count - 1;
			i = 0;
			if (i <= last)
			{
				last += 1;
				do
				{
					item = this.validationResults[i] as SBCertValidator.TElX509CertificateValidationResult;
					obj = item;
					SBUtils.__Global.FreeAndNil(ref obj);
					item = (SBCertValidator.TElX509CertificateValidationResult)obj;
					i += 1;
				}
				while (i != last);
			}
			obj = this.validationResults;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.validationResults = (System.Collections.ArrayList)obj;
			base.Destroy();
		}

		/// <summary>
		/// When a stored result has equal parameters, its Validity, Reason and LastValidatedTime
		/// are overwritten from the argument and -1 is returned; the argument itself is not stored
		/// in that case. Otherwise the argument is appended and its new index is returned.
		/// </summary>
		public int AddValidationResult(SBCertValidator.TElX509CertificateValidationResult validationResult)
		{
			ValidatedCertificate self = this;
			int result;
			int last;
			int i;

			result = -1;
			last = self.validationResults.Count - 1;
			i = 0;
			if (i <= last)
			{
				last += 1;
				do
				{
					if (validationResult.EqualParams(self.validationResults[i] as SBCertValidator.TElX509CertificateValidationResult))
					{
						self.GetResult(i).Validity = validationResult.Validity;
						self.GetResult(i).Reason = validationResult.Reason;
						self.GetResult(i).LastValidatedTime = validationResult.LastValidatedTime;
						return result;
					}
					i += 1;
				}
				while (i != last);
			}
			result = self.validationResults.Add(validationResult);
			return result;

		}

		/// <summary>
		/// Out-of-range indexes are ignored. A valid index both removes the result from the list
		/// and frees it.
		/// </summary>
		public void RemoveValidationResult(int index)
		{
			SBCertValidator.TElX509CertificateValidationResult item;
			object obj;
			if ((index >= 0) && (index < (this.validationResults.Count)))
			{
				item = this.validationResults[index] as SBCertValidator.TElX509CertificateValidationResult;
				this.validationResults.RemoveAt(index);
				obj = item;
				SBUtils.__Global.FreeAndNil(ref obj);
				item = (SBCertValidator.TElX509CertificateValidationResult)obj;
			}
		}

		/// <summary>
		/// Returns the first result whose non-empty LastValidatedTime satisfies LastValidatedTime
		/// &lt;= time &lt; LastValidatedTime + maxAgeMillis. For example, a result validated at
		/// 10:00:00 with maxAgeMillis 60000 matches times from 10:00:00 up to, but not including,
		/// 10:01:00. Returns null when no result qualifies.
		/// </summary>
		public SBCertValidator.TElX509CertificateValidationResult FindValidationResult(System.DateTime time, int maxAgeMillis)
		{
			ValidatedCertificate self = this;
			SBCertValidator.TElX509CertificateValidationResult result;
			int last;
			int i;

			result = null;
			last = self.validationResults.Count - 1;
			i = 0;
			if (i <= last)
			{
				last += 1;
				do
				{
					if ((!SBUtils.__Global.IsEmptyDateTime(self.GetResult(i).LastValidatedTime)) && ((!(SBUtils.__Global.DateTimeCompare(time, self.GetResult(i).LastValidatedTime) < 0)) && (SBUtils.__Global.DateTimeCompare(time, SBUtils.__Global.DateTimeAddMillis(self.GetResult(i).LastValidatedTime, maxAgeMillis)) < 0)))
					{
						result = self.GetResult(i);
						return result;
					}
					i += 1;
				}
				while (i != last);
			}
			return result;

		}

		/// <summary>
		/// Looks only at the first stored result: Validity must equal 2, its timestamp must be
		/// strictly earlier than time, and bit 2 of Reason must be set.
		/// </summary>
		public bool IsInvalidatedBefore(System.DateTime time)
		{
			bool result;
			ValidatedCertificate self = this;
			result = (((int)self.GetResult(0).Validity) == 2 && (SBUtils.__Global.DateTimeCompare(self.GetResult(0).LastValidatedTime, time) < 0) && ((self.GetResult(0).Reason & 2) != 0));
			return result;
		}

		/// <summary>
		/// True only when exactly one result is stored, its Validity equals 2 and bit 1 of Reason
		/// is set. The conditional expression yields false when that bit is clear and true when it
		/// is set.
		/// </summary>
		public bool HasSingleInvalidResult()
		{
			bool result;
			ValidatedCertificate self = this;
			result = (self.GetResultCount() == 1 && (((int)self.GetResult(0).Validity) == 2 && (((self.GetResult(0).Reason & 1) == 0 ? !((self.GetResult(0).Reason & 1) == 0) : true))));
			return result;
		}

		/// <summary>
		/// Returns null for an index outside the list instead of throwing.
		/// </summary>
		[SpecialName]
		public SBCertValidator.TElX509CertificateValidationResult GetResult(int index)
		{
			ValidatedCertificate self = this;
			SBCertValidator.TElX509CertificateValidationResult result;
			result = self.GetResultInternal(index);
			return result;
		}

		[SpecialName]
		public int GetResultCount()
		{
			ValidatedCertificate self = this;
			int result;
			result = self.GetCountInternal();
			return result;
		}

		public override SBX509.TElX509Certificate.MetaClass GetMetaClass()
		{
			return ValidatedCertificate.ClassMeta.Instance;
		}

		/// <summary>
		/// Metaclass whose single shared Instance, created in the static constructor, is what
		/// GetMetaClass returns; it reports ValidatedCertificate as the actual type.
		/// </summary>
		public sealed class ClassMeta : SBX509.TElX509Certificate.MetaClass
		{

			internal static readonly ValidatedCertificate.ClassMeta Instance;

			public ClassMeta()
				: base()
			{
				
			}

			public override Type get_ActualType()
			{
				return typeof(ValidatedCertificate);
			}
			
			static ClassMeta()
			{
				ValidatedCertificate.ClassMeta.Instance = new ValidatedCertificate.ClassMeta();
			}

		}

	}

	/// <summary>
	/// Groups two byte arrays and a word array so that Release can free all three with a single
	/// call.
	/// </summary>
	struct WorkBuffers
	{
		internal byte[] First;
		internal byte[] Second;
		internal int Count;
		internal int Size;
		internal ulong[] Words;

		internal void Release()
		{
			SBUtils.__Global.ReleaseArrays(ref this.First, ref this.Second);
			SBUtils.__Global.ReleaseArray(ref this.Words);
		}
	} 

	sealed class InternalError : SBBaseClasses.ESecureBlackboxError
	{
		public InternalError(string message)
			: base(message)
		{
			
		}
	}

	sealed class StringPair
	{
		public string Name;
		public string Value;

		public StringPair()
			: base()
		{
		}
	}

	/// <summary>
	/// Pairs a name with a stream; it stores the given stream reference and does not copy the
	/// stream.
	/// </summary>
	sealed class NamedStreamEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal string name;
		protected internal System.IO.Stream stream;

		public NamedStreamEntry(string name, System.IO.Stream stream)
			: base()
		{
			this.name = name;
			this.stream = stream;
		}
	}

	/// <summary>
	/// Orders DNS resource records by their Data bytes compared as unsigned values, treating null
	/// Data as empty. When one array is a prefix of the other, the shorter one sorts first: [1,2]
	/// against [1,2,0] gives -1, and equal arrays give 0.
	/// </summary>
	sealed class DNSRecordDataComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			int result;
			int comparison;
			int firstLength;
			int secondLength;
			int firstLimit;
			int secondLimit;
			int i;

			comparison = 0;
			SBDNSSECTypes.TElDNSResourceRecord first = x as SBDNSSECTypes.TElDNSResourceRecord;
			SBDNSSECTypes.TElDNSResourceRecord second = y as SBDNSSECTypes.TElDNSResourceRecord;
			byte[] firstData = first.Data;
			int firstDataLength;
			if (firstData != null)
				firstDataLength = ((System.Array)firstData).Length;
			else
			{
				firstDataLength = 0;
			}
			firstLength = firstDataLength;
			byte[] secondData = second.Data;
			int secondDataLength;
			if (secondData != null)
				secondDataLength = ((System.Array)secondData).Length;
			else
			{
				secondDataLength = 0;
			}
			secondLength = secondDataLength;
			firstLimit = firstLength;
			secondLimit = secondLength;
			i = 0;
			while (true)
			{
				if (!((i < firstLimit) && (i < secondLimit)))
					break;
				if (((uint)first.Data[i]) < ((uint)second.Data[i]))
				{
					comparison = -1;
					result = comparison;
					return result;
				}
				if (((uint)first.Data[i]) > ((uint)second.Data[i]))
				{
					comparison = 1;
					result = comparison;
					return result;
				}
				i += 1;
			}
			if ((i == firstLimit) && (i < secondLimit))
				comparison = -1;
			else if ((i == secondLimit) && (i < firstLimit))
				comparison = 1;
			first = null;
			second = null;
			result = comparison;
			return result;
		}
	}

	/// <summary>
	/// Cached DNS response, linked to neighbouring entries through previous and next, keyed by
	/// question name and resource code, and timestamped in UTC when created.
	/// </summary>
	sealed class DNSCacheEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal System.DateTime created;
		protected internal DNSCacheEntry previous;
		protected internal DNSCacheEntry next;
		protected internal string name;
		protected internal ushort resourceCode;
		protected internal SBDNSSEC.TElDNSMessage message;

		/// <summary>
		/// Compares names case-insensitively first; only when the names match does it order by
		/// numeric resource code, returning -1, 0 or 1.
		/// </summary>
		protected internal int Compare(string otherName, ushort otherCode)
		{
			int result;
			int order;
			result = SBStrUtils.__Global.StringCompareIgnoreCase(this.name, otherName);
			if (result != 0)
				return result;
			if (this.resourceCode == otherCode)
				return result;
			if ((uint)(this.resourceCode) < ((uint)otherCode))
				order = -1;
			else
				order = 1;
			result = order;
			return result;

		}

		/// <summary>
		/// A lifetime of zero or less means the entry never expires. Otherwise it is expired once
		/// the current UTC time is strictly later than created plus lifetimeSeconds.
		/// </summary>
		protected internal bool IsExpired(int lifetimeSeconds)
		{
			bool result;
			if (lifetimeSeconds > 0)
				result = ((SBUtils.__Global.DateTimeCompare(SBUtils.__Global.DateTimeUtcNow(), SBUtils.__Global.DateTimeAddSeconds(this.created, lifetimeSeconds)) > 0));
			else
				result = false;
			return result;
		}

		/// <summary>
		/// The key is taken from the first question, so the response must contain at least one
		/// question. The entry takes ownership of the message, which Destroy frees.
		/// </summary>
		public DNSCacheEntry(SBDNSSEC.TElDNSMessage response)
			: base()
		{
			this.resourceCode = response.Questions[0].ResourceCode;
			this.name = response.Questions[0].Name;
			this.created = SBUtils.__Global.DateTimeUtcNow();
			this.message = response;
		}

		/// <summary>
		/// Frees the owned message and clears this entry's own previous and next references.
		/// </summary>
		public override void Destroy()
		{
			DNSCacheEntry self = this;
			SBUtils.__Global.ReleaseString(ref self.name);
			object obj = self.message;
			SBUtils.__Global.FreeAndNil(ref obj);
			self.message = (SBDNSSEC.TElDNSMessage)obj;
			self.previous = null;
			self.SetNext(null);
			base.Destroy();
		}

		[SpecialName]
		public System.DateTime GetCreated()
		{
			System.DateTime result;
			result = this.created;
			return result;
		}

		[SpecialName]
		public void SetCreated(System.DateTime value)
		{
			this.created = value;
		}

		[SpecialName]
		public DNSCacheEntry GetPrevious()
		{
			DNSCacheEntry result;
			result = this.previous;
			return result;
		}

		[SpecialName]
		public void SetPrevious(DNSCacheEntry value)
		{
			this.previous = value;
		}

		[SpecialName]
		public DNSCacheEntry GetNext()
		{
			DNSCacheEntry result;
			result = this.next;
			return result;
		}

		[SpecialName]
		public void SetNext(DNSCacheEntry value)
		{
			this.next = value;
		}

		[SpecialName]
		public string GetName()
		{
			string result;
			result = this.name;
			return result;
		}

		[SpecialName]
		public ushort GetResourceCode()
		{
			ushort result;
			result = this.resourceCode;
			return result;
		}

		[SpecialName]
		public SBDNSSEC.TElDNSMessage GetMessage()
		{
			SBDNSSEC.TElDNSMessage result;
			result = this.message;
			return result;

		}

		[SpecialName]
		public void SetMessage(SBDNSSEC.TElDNSMessage value)
		{
			this.message = value;
		}
	}

	/// <summary>
	/// Wraps a DNS client together with its address and a reference count; the entry owns the
	/// client and frees it in Destroy or when the last reference is released.
	/// </summary>
	sealed class DNSClientEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal string address;
		protected internal SBDNSSEC.TElCustomDNSClient client;
		protected internal int refCount;

		public DNSClientEntry(SBDNSSEC.TElCustomDNSClient dnsClient)
			: base()
		{
			this.address = dnsClient.Address;
			this.client = dnsClient;
			this.refCount = 0;
		}

		public override void Destroy()
		{
			DNSClientEntry self = this;
			object obj = self.client;
			SBUtils.__Global.FreeAndNil(ref obj);
			self.client = (SBDNSSEC.TElCustomDNSClient)obj;
			SBUtils.__Global.ReleaseString(ref self.address);
			base.Destroy();
		}

		/// <summary>
		/// Increments the count only when a client is still held, so after the client has been
		/// freed this returns null and the count stays unchanged.
		/// </summary>
		public SBDNSSEC.TElCustomDNSClient Acquire()
		{
			DNSClientEntry self = this;
			SBDNSSEC.TElCustomDNSClient result;
			result = self.client;
			if (result != null)
				self.refCount += 1;
			return result;
		}

		/// <summary>
		/// Decrements the count without going below zero. When the count reaches 0 and keepAlive is
		/// false, it frees the client and returns true. For example, after two Acquire calls, the
		/// first Release(false) leaves the count at 1 and returns false; the second frees the
		/// client and returns true.
		/// </summary>
		public bool Release(bool keepAlive)
		{
			DNSClientEntry self = this;
			bool result;
			result = false;
			if (self.client == null)
				return result;
			if (self.refCount > 0)
				self.refCount -= 1;
			result = ((self.refCount == 0) && !keepAlive);
			if (result)
			{
				object obj = self.client;
				SBUtils.__Global.FreeAndNil(ref obj);
				self.client = (SBDNSSEC.TElCustomDNSClient)obj;
			}
			return result;
		}

		[SpecialName]
		public string GetAddress()
		{
			DNSClientEntry self = this;
			string result;
			result = self.address;
			return result;
		}

		[SpecialName]
		public SBDNSSEC.TElCustomDNSClient GetClient()
		{
			DNSClientEntry self = this;
			SBDNSSEC.TElCustomDNSClient result;
			result = self.client;
			return result;
		}

		[SpecialName]
		public int GetRefCount()
		{
			DNSClientEntry self = this;
			int result;
			result = self.refCount;
			return result;
		}
	}   

	/// <summary>
	/// DNS key whose record bytes, record text and identifier are derived from the owner name, key
	/// data and key type; Recalculate must run whenever any of those three changes.
	/// </summary>
	sealed class DNSKeyEntry : SBBaseClasses.TSBDisposableBase
	{
		private string identifier;
		private ushort keyType;
		private string ownerName;
		private byte[] keyData;
		private string recordText;
		private byte[] recordData;
		private string identifierAlgorithm;

		/// <summary>
		/// Order matters here: the text and the identifier are both computed from recordData, so
		/// recordData has to be rebuilt first.
		/// </summary>
		private void Recalculate()
		{
			this.recordData = SBDNSSEC.__Global.w(this.ownerName, this.keyData, this.keyType);
			this.recordText = SBDNSSEC.__Global.S( this.recordData, true);
			this.identifier = SBDNSSEC.__Global.X( this.recordData, this.identifierAlgorithm, true);
		}

		/// <summary>
		/// The comparison ignores case, so a value that differs only in letter case leaves the
		/// stored name and the derived fields untouched.
		/// </summary>
		private void ChangeOwnerName(string value)
		{
			DNSKeyEntry self = this;
			if (!SBStrUtils.__Global.SameText(self.ownerName, value))
			{
				self.ownerName = value;
				self.Recalculate();
			}
		}

		public DNSKeyEntry(string owner, string algorithm, byte[] data, ushort type)
			: base()
		{
			DNSKeyEntry self = this;
			self.keyType = type;
			self.ownerName = owner;
			// Stores a copy, so later changes to the caller's array do not alter this key or its
			// derived values.
			self.keyData = SBUtils.__Global.CloneArray(data);
			self.identifierAlgorithm = algorithm;
			self.Recalculate();
		}

		public override void Destroy()
		{
			DNSKeyEntry self = this;
			SBUtils.__Global.ReleaseString(ref self.identifier);
			SBUtils.__Global.ReleaseString(ref self.ownerName);
			SBUtils.__Global.ReleaseArray(ref self.keyData);
			SBUtils.__Global.ReleaseString(ref self.recordText);
			SBUtils.__Global.ReleaseArray(ref self.recordData);
			SBUtils.__Global.ReleaseString(ref self.identifierAlgorithm);
		}

		/// <summary>
		/// Recomputes only when the type or the key bytes actually differ, and stores a copy of the
		/// new data.
		/// </summary>
		public void Update(byte[] data, ushort type)
		{
			DNSKeyEntry self = this;
			if ((self.keyType != type) || (!SBUtils.__Global.CompareMem(self.keyData, data)))
			{
				self.keyType = type;
				self.keyData = SBUtils.__Global.CloneArray(data);
				self.Recalculate();
			}
		}

		[SpecialName]
		public string GetIdentifier()
		{
			DNSKeyEntry self = this;
			string result;
			result = self.identifier;
			return result;
		}

		[SpecialName]
		public ushort GetKeyType()
		{
			DNSKeyEntry self = this;
			ushort result;
			result = self.keyType;
			return result;
		}

		[SpecialName]
		public string GetOwnerName()
		{
			DNSKeyEntry self = this;
			string result;
			result = self.ownerName;
			return result;
		}

		[SpecialName]
		public void SetOwnerName(string value)
		{
			DNSKeyEntry self = this;
			self.ChangeOwnerName(value);
		}

		[SpecialName]
		public byte[] GetKeyData()
		{
			DNSKeyEntry self = this;
			byte[] result;
			result = self.keyData;
			return result;
		}
	} 
}
