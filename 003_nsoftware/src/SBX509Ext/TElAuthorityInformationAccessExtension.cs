/*
 * Holds the access descriptions of an authority-information-access extension as a list of
 * TElAccessDescription objects. The list is filled either by decoding a DER value in SetValue, or
 * by resizing it through Count and editing entries by index. The list owns its entries: ClearList,
 * a shrinking SetCount and Remove each take an item out of FList and then free it, and Destroy
 * frees all entries before freeing the list. GetOID returns a fresh copy of the fixed OID, so
 * callers cannot alter the shared constant.
 */
using System;

using System.Collections;

#pragma warning disable CS1591, CS0168

namespace SBX509Ext
{

				/* TElAuthorityInformationAccessExtension */



















	public class TElAuthorityInformationAccessExtension : TElCustomExtension
	{
		/// <summary>
		/// Owned list of TElAccessDescription objects. An object returned by the indexer must not
		/// be used after Remove, a Count decrease or Clear frees it.
		/// </summary>
		protected internal SBLists.ArrayList FList;

		protected internal void ClearList()
		{
			// Each pass takes index 0 and unlinks it before freeing it, so the list never holds a
			// freed object, and the loop ends with Count at 0.
			while (FList.Count > 0)
			{
				TElAccessDescription descr = FList[0] as TElAccessDescription;
				FList.RemoveAt(0);
				{
					object tmp0 = descr; SBUtils.__Global.FreeAndNil(ref tmp0); descr = (TElAccessDescription)tmp0;
				}
			}
		}

		protected internal override void Clear()
		{
			TElAuthorityInformationAccessExtension self;
			self = this;

			self.ClearList();
		}


		protected internal int GetCount()
		{
			int result;
			result = FList.Count;
			return result;
		}


		protected internal void SetCount(int Value)
		{
			// Shrinking frees from the end: for example, setting Count from 3 to 1 frees item 2
			// and then item 1. Growing appends new empty descriptions, so entries that remain keep
			// their objects.
			if (Value < FList.Count)
			{
				while (FList.Count > Value)
				{
					TElAccessDescription descr = FList[FList.Count - 1] as TElAccessDescription;
					FList.RemoveAt(FList.Count - 1);
					{
						object tmp0 = descr; SBUtils.__Global.FreeAndNil(ref tmp0); descr = (TElAccessDescription)tmp0;
					}
				}
			}
			else
			{
				while (FList.Count < Value)
				{
					TElAccessDescription descr;

					descr = new TElAccessDescription();
					FList.Add(descr);
				}
			}
		}


		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS);
			return result;
		}


		protected internal override void SetOID(byte[] Value)
		{

			// read only
			return;

		}



		protected internal override void SetValue(byte[] Value)
		{
			TElAuthorityInformationAccessExtension self;
			self = this;

			base.SetValue(Value);

			SBASN1Tree.TElASN1ConstrainedTag TempTag;

			TempTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Value must decode to exactly one top-level SEQUENCE; anything else raises the
				// invalid-extension error.
				if (TempTag.LoadFromBuffer(Value) && (TempTag.Count == 1) && TempTag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
				{
					int i;
					TElAccessDescription d;
					// tmp0 is the last child index. With three children, i runs 0, 1, 2; an empty
					// SEQUENCE gives -1, so the loop body never runs.
					int tmp0 = ((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).Count - 1;
					i = 0;
					if (i <= tmp0)
						do
						{
							// Every child must itself be a SEQUENCE. One that is not exactly an
							// OBJECT followed by one more field is skipped without error.
							if (((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(i).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
							{
								if ((((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(i)).Count == 2) && ((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(i)).GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
								{
									d = new TElAccessDescription();

									// The access method is kept as the raw content bytes of the
									// OBJECT tag, and the second field is decoded as a general
									// name.
									d.FAccessMethod = ((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(i))).GetField(0)).Content;

									d.FGeneralName.LoadFromTag(((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(i)).GetField(1));

									FList.Add(d);
								}
							}
							else
								self.RaiseInvalidExtensionError();
							i++;
						} while (i <= tmp0);
				}
				else
					self.RaiseInvalidExtensionError();
			}
			finally
			{
				{
					// The parsed tree is freed here even when RaiseInvalidExtensionError leaves
					// the try block.
					object tmp1 = TempTag; SBUtils.__Global.FreeAndNil(ref tmp1); TempTag = (SBASN1Tree.TElASN1ConstrainedTag)tmp1;
				}
			}
		}


		public TElAccessDescription GetAccessDescriptions(int Index)
		{
			TElAccessDescription result;
			result = FList[Index] as TElAccessDescription;
			return result;
		}

		public TElAuthorityInformationAccessExtension() : base()
		{
			FList = new SBLists.ArrayList();
		}


		public override void Destroy()
		{
			TElAuthorityInformationAccessExtension self;
			self = this;

			// Entries must be freed first, because ClearList still needs FList, which FreeAndNil
			// sets to nil.
			self.ClearList();
			{
				object tmp0 = FList; SBUtils.__Global.FreeAndNil(ref tmp0); FList = (SBLists.ArrayList)tmp0;
			}
			base.Destroy();
		}

		public void Remove(int Index)
		{
			TElAccessDescription descr = FList[Index] as TElAccessDescription;
			FList.RemoveAt(Index);
			{
				object tmp0 = descr; SBUtils.__Global.FreeAndNil(ref tmp0); descr = (TElAccessDescription)tmp0;
			}
		}


		[System.Runtime.CompilerServices.IndexerName("AccessDescriptions")]
		public TElAccessDescription this[int Index] { get {
				TElAuthorityInformationAccessExtension self = this;
				return self.GetAccessDescriptions(Index);
			} }



		public int Count { get {
				TElAuthorityInformationAccessExtension self = this;
				return self.GetCount();
			} set {
				TElAuthorityInformationAccessExtension self = this;
				self.SetCount(value);
			} }
	}
}
