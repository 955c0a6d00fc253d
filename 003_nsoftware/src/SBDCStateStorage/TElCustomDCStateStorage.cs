/*
 * Defines the base component for storing pre-signed data, with operations keyed by stream or by
 * transaction ID. Every virtual method here throws EElDCStateStorageError with code 131137, so a
 * subclass must override each operation it needs.
 */
using SBBaseClasses;
using System.IO;
using SBConstants;

namespace SBDCStateStorage
{
	public class TElCustomDCStateStorage : TSBComponentBase
	{
		public TElCustomDCStateStorage() : base()
		{
		}

		/// <summary>
		/// Destroy adds nothing beyond the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public virtual Stream CreateStreamForPreSignedData()
		{
			throw (new EElDCStateStorageError(131137, "Feature is not implemented"));
		}

		public virtual void ClosePreSignedStream(Stream Stream, string TransactionID)
		{
			throw (new EElDCStateStorageError(131137, "Feature is not implemented"));
		}

		public virtual void DiscardPreSignedStream(Stream Stream)
		{
			throw (new EElDCStateStorageError(131137, "Feature is not implemented"));
		}

		public virtual Stream OpenPreSignedStream(string TransactionID)
		{
			throw (new EElDCStateStorageError(131137, "Feature is not implemented"));
		}

		public virtual void DeletePreSignedStream(string TransactionID)
		{
			throw (new EElDCStateStorageError(131137, "Feature is not implemented"));
		}
	}
}
