/*
 * Holds one distribution point: its names, CRL issuer names, reason flags and an Included value.
 * The constructor creates both name collections, which the object owns and frees in Destroy.
 */
using SBBaseClasses;
using SBUtils;

namespace SBX509Ext
{
    public class TElDistributionPoint : TSBDisposableBase
    {
		protected internal TElGeneralNames FName;

		protected internal TElGeneralNames FCRLIssuer;

		protected internal int FReasonFlags;

		protected internal short FIncluded;

		public TElDistributionPoint() : base()
		{
			FName = new TElGeneralNames();
			FCRLIssuer = new TElGeneralNames();
			// These defaults are fixed at construction; the setters store any later value without
			// checks.
			FReasonFlags = (int)0x77F;
			FIncluded = (short)0x7;
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so each field goes through a local and is cast
			// back; both collections are released before base.Destroy.
			object _object = FName;
			SBUtils.__Global.FreeAndNil(ref _object);
			FName = (SBX509Ext.TElGeneralNames)_object;
			_object = FCRLIssuer;
			SBUtils.__Global.FreeAndNil(ref _object);
			FCRLIssuer = (SBX509Ext.TElGeneralNames)_object;
			base.Destroy();
		}

		/// <summary>
		/// Getter only: callers change the collection's contents but cannot replace it.
		/// </summary>
		public TElGeneralNames Name
		{
			get
			{
				return FName;
			}
		}

		public int ReasonFlags
		{
			get
			{
				return FReasonFlags;
			}
			set
			{
				FReasonFlags = value;
			}
		}

		public TElGeneralNames CRLIssuer
		{
			get
			{
				return FCRLIssuer;
			}
		}

		public short Included
		{
			get
			{
				return FIncluded;
			}
			set
			{
				FIncluded = value;
			}
		}

	}
}
