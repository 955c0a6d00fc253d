/*
 * Feeds written bytes into a RangeEncoder whose output goes to an OutputChannel over the wrapped
 * ByteStream. The first write calls the OnStart hook once. Close finishes the coder, calls
 * OnFinish, then flushes and closes the channel. Subclasses change what happens at start and
 * finish through the two virtual hooks.
 */
namespace XmlEncryption {
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Threading.Tasks;

	class PpmdOutputStream : ByteStream
	{
		#region Fields
		
		protected internal RangeEncoder Coder = null;
		
		
		protected internal OutputSink Channel = null;
		
		
		protected internal bool Started = false;
		
		
		/// <summary>
		/// Starts true, but both constructors clear it; Close sets it again, after which writes and
		/// flushes throw IOException.
		/// </summary>
		internal bool IsClosed = true;
		
		#endregion
		#region Constructors
		
		
		/// <summary>
		/// Leaves Coder and Channel null; they must be set before any write, flush or close reaches
		/// them.
		/// </summary>
		public PpmdOutputStream()
		{
			
			Channel = null;
			Coder = null;
			IsClosed = false;
		}
		
		
		public PpmdOutputStream(ByteStream stream)
		{
			
			Channel = new OutputChannel(stream, null);
			
			Coder = new RangeEncoder(Channel);
			
			Started = false;
			IsClosed = false;
		}
		
		#endregion
		
		
		internal void FlushChannel(bool final)
		{
			if (Channel != null) {
				Channel.Flush(final);
			}
		}
		
		
		internal void WriteCoded(int value)
		{
			
			Coder.Encode(value);
		}
		
		
		protected internal virtual void OnStart()
		{
		}
		
		
		protected internal virtual void OnFinish()
		{
		}
		
		
		public override void WriteByte(int value)
		{
			
			// Copies the low eight bits of value into a one-byte array, so single bytes pass
			// through WriteRange's checks and start hook.
			byte[] b = new byte[1];
			
			b[0] = (byte)value;
			
			this.WriteRange(b, 0, 1);
		}
		
		
		public override void Write(byte[] buffer)
		{
			
			this.WriteRange(buffer, 0, buffer.Length);
		}
		
		
		public override void WriteRange(byte[] buffer, int offset, int count)
		{
			if (IsClosed) {
				throw (new IOException("Output stream was already closed."));
			}
			if (offset < 0 || offset + count > buffer.Length) {
				throw (new Exception("Array index out of bounds."));
			}
			
			// Started guards OnStart so it runs only once per stream, before the first coded
			// bytes.
			if (!Started) {
				OnStart();
				
				Started = true;
			}
			
			Coder.Write(buffer, offset, count);
		}

		
		public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken token)
		{
			if (IsClosed) {
				throw (new IOException("Output stream was already closed."));
			}
			
			if (offset < 0 || offset + count > buffer.Length) {
				throw (new Exception("Array index out of bounds."));
			}
			
			if (!Started) {
				OnStart();
				
				Started = true;
			}
			
			await Coder.WriteAsync(buffer, offset, count);
		}
		
		
		public override void Close()
		{
			// Repeated Close calls return at once.
			if (IsClosed) {
				return;
			}
			
			// A stream closed without any writes still gets OnStart before Finish, though Started
			// stays false.
			if (!Started) {
				OnStart();
			}
			
			Coder.Finish();
			
			OnFinish();
			Channel.Flush();
			Channel.Close();
			
			IsClosed = true;
		}
		
		
		public override void Flush()
		{
			if (IsClosed) {
				throw (new IOException("Output stream was already closed."));
			}
			
			// The coder flushes before the channel, so coded bytes reach the channel before it
			// pushes them on.
			Coder.Flush();
			Channel.Flush();
		}
		
		
		public override async Task FlushAsync(CancellationToken token)
		{
			if (IsClosed) {
				throw (new IOException("Output stream was already closed."));
			}
			
			await Coder.FlushAsync();
			
			await Channel.FlushAsync();
		}
		
		
		protected internal void WriteRaw(int value)
		{
			
			Coder.WriteRaw(value);
		}
	}
}
