/*
 * Output stream that sends each written byte through CompressWriter into ByteSink, which wraps the
 * stream given to the constructor. The first write calls the firstWrite hook. Closing drains
 * CompressWriter, calls the lastWrite hook and then the sink, so derived classes can place a
 * header before the compressed bytes and a trailer after them. Once closed, writes and flushes
 * throw, while a second close does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.IPWorks;


namespace zalveZo {

internal class Ctg : COS
{
	public Ctg()
	{
		ByteSink = null;
		this.CompressWriter = null;
		closed = false;
	}

	public Ctg(COS outputStream)
	{
		ByteSink = new ChO(outputStream, null);
		CompressWriter = new CtI(ByteSink);
		wroteHeader = false;
		closed = false;
	}

	/// <summary>
	/// Does nothing when there is no sink, as after the parameterless constructor.
	/// </summary>
	internal void setOwnChain(bool value)
	{
		if (ByteSink != null) {
			ByteSink.UC(value);
		}
	}

	/// <summary>
	/// Needs the constructor that takes a stream, since the other one leaves CompressWriter null.
	/// </summary>
	internal void setCompressionLevel(int compressionLevel)
	{
		CompressWriter.n(compressionLevel);
	}

	/* Writes a compression header. Should be implemented by derived classes. Used internally. */
	protected internal virtual void firstWrite()
	{
		// Default implementation does nothing.
	}

	/* Writes additional data after compressing. Should be implemented by derived classes. Used internally. */
	protected internal virtual void lastWrite()
	{
		// Default implementation does nothing.
	}

	public override void St(int b)
	{
		// Only the low eight bits of b are kept, so 0x1FF is written as 0xFF.
		byte[] b1 = new byte[1];
		b1[0] = (byte) b;
		r(b1, 0, 1);
	}

	public override void St(byte[] b)
	{
		r(b, 0, b.Length);
	}

	public override void r(byte[] b, int offset, int len)
	{

		if (closed) {
			throw new System.IO.IOException("Output stream was already closed.");
		}

		// For a 10-byte array, offset 8 with len 3 gives 11 > 10 and throws.
		if ((offset < 0) || (offset + len > b.Length)) {
			throw new Exception("Array index out of bounds.");
		}

		// firstWrite runs before wroteHeader is set, so an override that called r would re-enter
		// this check and call firstWrite again.
		if (!wroteHeader) {
			firstWrite();
			wroteHeader = true;
		}

		CompressWriter.Sz(b, offset, len);
	}

	public override async Task C(byte[] b, int offset, int len, CancellationToken cancellationToken)
	{

		if (closed) {
			throw new System.IO.IOException("Output stream was already closed.");
		}

		if ((offset < 0) || (offset + len > b.Length)) {
			throw new Exception("Array index out of bounds.");
		}

		if (!wroteHeader) {
			firstWrite();
			wroteHeader = true;
		}

		await CompressWriter.qE(b, offset, len);
	}

	public override void St()
	{
		if (closed) {
			return;
		}

		// Closing a stream that was never written still calls firstWrite, so the header is present
		// even for empty input.
		if (!wroteHeader) {
			firstWrite();
		}

		// tk runs before lastWrite so trailer bytes follow all compressed data, and the sink calls
		// come last so they see both.
		CompressWriter.tk();

		lastWrite();

		ByteSink.tN();
		ByteSink.tC();
		closed = true;
	}

	public override void Sh()
	{
		if (closed) {
			throw new System.IO.IOException("Output stream was already closed.");
		}

		CompressWriter.l();
		ByteSink.tN();
	}

	public override async Task Sd(CancellationToken cancellationToken)
	{
		if (closed) {
			throw new System.IO.IOException("Output stream was already closed.");
		}

		await CompressWriter.B();
		await ByteSink.tP();
	}

	/// <summary>
	/// Passes b to CompressWriter without the closed or header checks, letting a firstWrite or
	/// lastWrite override emit bytes without going through r.
	/// </summary>
	protected internal void write(int b)
	{
		CompressWriter.D(b);
	}

	protected internal CtI CompressWriter = null;
	protected internal Chm ByteSink = null;
	protected internal bool wroteHeader = false;
	/// <summary>
	/// Defaults to true, but both constructors set it to false.
	/// </summary>
	internal bool closed = true;
}

}
