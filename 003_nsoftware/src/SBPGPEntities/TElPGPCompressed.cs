/*
 * Reads and writes the one-byte header of a compressed packet. Loading takes the algorithm byte
 * from the buffered data and passes the bytes after it onward. Saving writes the algorithm back as
 * a one-byte buffer.
 */
using SBUtils;

namespace SBPGPEntities
{
	/*
	 * Represents a Compressed OpenPGP packet
	 */
	public class TElPGPCompressed : TElPGPStreamingEntity
	{
		protected internal byte FAlgorithm;
		
		protected internal override bool IsValidType(byte PacketType)
		{
			bool result = PacketType == (byte)8;
			return result;
		}

		protected internal override void SaveDeterminedPart()
		{
			SBUtils.__Global.SetLength(ref FBuffer, 1);
			FBuffer[0] = FAlgorithm;
		}

		protected internal override bool LoadHeader()
		{
			TElPGPCompressed _this = this;
			int BufferLength = 0;
			bool result = false;
			BufferLength = (FBuffer == null) ? (0) : (FBuffer.Length);
			// With an empty buffer there is no algorithm byte yet, so loading returns false and
			// changes nothing.
			if (BufferLength < 1)
			{
				return result;
			}
			BufferLength = (FBuffer == null) ? (0) : (FBuffer.Length);
			FAlgorithm = FBuffer[0];
			result = true;
			// The bytes after the algorithm byte go out through DoWrite. For example, a 5-byte
			// buffer forwards 4 bytes starting at offset 1, and then the buffer is emptied.
			_this.DoWrite(FWriteUserData, FBuffer, 1, BufferLength - 1);
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			if (FOnHeaderProcessed != null)
				FOnHeaderProcessed(this);
			return result;
		}
		
		public TElPGPCompressed() : base()
		{
			FPacketType = (byte)8;
			FAlgorithm = (byte)1;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
		}

		public override void AssignTo(object Dest)
		{
			base.AssignTo(Dest);
		}
		
		public byte
		Algorithm
		{
			get
			{
				return FAlgorithm;
			}

			set
			{
				FAlgorithm = value;
			}
		}
	}
}
