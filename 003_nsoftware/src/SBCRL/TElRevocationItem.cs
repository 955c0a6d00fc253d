/*
 * Holds one revoked-certificate entry of a CRL: serial number, revocation date and entry
 * extensions, tied to a TElAbstractCRL owner. LoadFromBuffer parses a DER entry directly.
 * GetExtensions can instead parse the extensions lazily from the owner's FCRLBinary, using a
 * stored offset and length, when the owner uses delayed, non-legacy loading. The setters and the
 * Extensions getter read owner flags, so the owner must not be null.
 */
using SBBaseClasses;
using SBASN1Tree;

namespace SBCRL
{
	public class TElRevocationItem : TSBLightweightDisposableBase
	{
		protected internal TElAbstractCRL FOwner;
		protected internal byte[] FSerialNumber;
		protected internal System.DateTime FRevocationDate;
		protected internal long FExtensionsOffset;
		protected internal int FExtensionsLength;
		protected internal TElCRLEntryExtensions FExtensions;

		/// <summary>
		/// Throws error 8716 while the owner's FIntCacheObject flag is set.
		/// </summary>
		protected internal void SetSerialNumber(byte[] V)
		{
			if (FOwner.FIntCacheObject)
			{
				throw new EElCRLError(8716, "The object in readonly mode");
			}
			FSerialNumber = SBBufferUtils.__Global.CloneArray(V);
		}

		protected internal void SetRevocationDate(System.DateTime Value)
		{
			if (FOwner.FIntCacheObject)
			{
				throw new EElCRLError(8716, "The object in readonly mode");
			}
			FRevocationDate = Value;
		}

		/// <summary>
		/// The extensions object is created on first use. In delayed mode, if the stored slice
		/// fails to load or is not a single SEQUENCE (tag 48), the empty object is kept and no
		/// error is raised.
		/// </summary>
		protected internal TElCRLEntryExtensions GetExtensions()
		{
			if ((FExtensions == null))
			{
				FExtensions = new TElCRLEntryExtensions();
				if (FOwner.FUseDelayedLoad && !FOwner.FUseLegacyLoadMode)
				{
					TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
					try
					{
						if (Tag.LoadFromBuffer(FOwner.FCRLBinary, (int)FExtensionsOffset, FExtensionsLength))
						{
							if ((Tag.Count == 1) && Tag.GetField(0).CheckType(48, true))
							{
								FExtensions.LoadFromTag(TElASN1CustomTag.op_Implicit(Tag.GetField(0)));
							}
						}
					}
					finally
					{
						object tempObject = Tag;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
					}
				}
			}
			return FExtensions;
		}

		/// <summary>
		/// The date starts as EmptyDateTime and the extensions span as zero until the owner fills
		/// FExtensionsOffset and FExtensionsLength.
		/// </summary>
		public TElRevocationItem(TElAbstractCRL Owner)
		{
			FOwner = Owner;
			FRevocationDate = SBDateUtils.__Global.EmptyDateTime();
			FExtensionsOffset = 0;
			FExtensionsLength = 0;
		}

		public override void Destroy()
		{
			object tempObject = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FExtensions = (SBCRL.TElCRLEntryExtensions)tempObject;
			base.Destroy();
		}

		/// <summary>
		/// Writes the serial number and date straight to the fields, so unlike the setters it
		/// ignores the owner's read-only flag. Any extensions this item held are freed first.
		/// </summary>
		public void Assign(TElRevocationItem Source)
		{
			if (Source == null)
			{
				return;
			}
			FSerialNumber = SBBufferUtils.__Global.CloneArray(Source.FSerialNumber);
			FRevocationDate = Source.FRevocationDate;
			{
				object tempObject2 = FExtensions;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				FExtensions = (SBCRL.TElCRLEntryExtensions)tempObject2;
			}
			// Copies the source extensions, building them on the source first if needed.
			if (Source.Extensions != null)
			{
				FExtensions = new TElCRLEntryExtensions();
				FExtensions.Assign(Source.FExtensions);
			}
		}

		/// <summary>
		/// Expects exactly one SEQUENCE holding an INTEGER serial (tag 2), then a UTCTime (23) or
		/// GeneralizedTime (24) date, then optional extensions as the third field. Any other shape
		/// throws 8705.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			TElRevocationItem tmpThis = this;
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				if (Tag.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					if ((Tag.Count != 1) || (!Tag.GetField(0).CheckType(48, true)))
					{
						throw new EElCRLError(8705, "Invalid CRL entry");
					}
					SBASN1Tree.TElASN1ConstrainedTag entry = TElASN1CustomTag.op_Implicit(Tag.GetField(0));
					// An entry with zero or one field is accepted without error and leaves the
					// serial number and date unchanged.
					if (entry.Count > 1)
					{
						if (entry.GetField(0).IsConstrained || (entry.GetField(0).TagId != 2))
						{
							throw new EElCRLError(8705, "Invalid CRL entry");
						}
						// Assigned directly, bypassing the read-only check in SetSerialNumber.
						FSerialNumber = TElASN1CustomTag.op_Implicit(entry.GetField(0)).Content;
						if (!entry.GetField(1).IsConstrained && (entry.GetField(1).TagId == 23))
						{
							FRevocationDate = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(TElASN1CustomTag.op_Implicit(entry.GetField(1)).Content), false);
						}
						else if (!entry.GetField(1).IsConstrained && (entry.GetField(1).TagId == 24))
						{
							FRevocationDate = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(TElASN1CustomTag.op_Implicit(entry.GetField(1)).Content));
						}
						else
						{
							throw new EElCRLError(8705, "Invalid CRL entry");
						}
						if (entry.Count == 3)
						{
							// Uses the Extensions getter so the object exists before loading.
							// Entries with four or more fields skip extension loading.
							tmpThis.Extensions.LoadFromTag(TElASN1CustomTag.op_Implicit(entry.GetField(2)));
						}
					}
				}
				else
				{
					throw new EElCRLError(8705, "Invalid CRL entry");
				}
			}
			finally
			{
				object tempObject = Tag;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
			}
		}
		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}

			set
			{
				TElRevocationItem tmpThis = this;
				tmpThis.SetSerialNumber(value);
			}

		}
		public System.DateTime RevocationDate
		{
			get
			{
				return FRevocationDate;
			}

			set
			{
				TElRevocationItem tmpThis = this;
				tmpThis.SetRevocationDate(value);
			}

		}
		public SBCRL.TElCRLEntryExtensions Extensions
		{
			get
			{
				TElRevocationItem tmpThis = this;
				return tmpThis.GetExtensions();
			}

		}
	}
}
