/*
 * Keeps an owned list of issuer-to-subject policy OID pairs for an X.509 Policy Mappings extension
 * and builds it from the DER value. SetValue appends one TElPolicyMapping per inner pair by
 * growing Count and filling the new last entry through the Policies indexer. The Count setter and
 * Remove free each entry they drop, and Destroy clears the list before releasing it.
 */
using System;
using System.Runtime.CompilerServices;

using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBBaseClasses;
using SBASN1Tree;
using SBConstants;
using SBRDN;
using SBLists;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;

namespace SBX509Ext
{
	/// <summary>
	/// The object that provides management of the Policy Mappings extension.
	/// </summary>
	public class TElPolicyMappingsExtension : TElCustomExtension
	{
		protected internal ArrayList FList;

		protected internal void ClearList()
		{
			while (FList.Count > 0)
			{
				TElPolicyMapping obj = FList[FList.Count - 1] as TElPolicyMapping;
				object holder = obj;
				FreeAndNil(ref holder);
				FList.RemoveAt(FList.Count - 1);
			}
		}

		protected internal override void Clear()
		{
			ClearList();
		}

		/// <summary>
		/// Contains the count of policies in the list of policy mappings.
		/// </summary>
		public int Count
		{
			get
			{
				{
					int Result = GetCount();
					return Result;
				}
				
			}

			set
			{
				SetCount(value);
			}

		}

		protected internal int GetCount()
		{
			int result;
			result = FList.Count;
			return result;
		}

		/// <summary>
		/// Shrinking frees the trailing entries and growing appends empty TElPolicyMapping objects;
		/// for example, a count of 2 set to 4 adds indexes 2 and 3.
		/// </summary>
		protected internal void SetCount(int Value)
		{
			if (Value < FList.Count)
			{
				while (FList.Count > Value)
				{
					TElPolicyMapping obj = FList[FList.Count - 1] as TElPolicyMapping;
					FList.RemoveAt(FList.Count - 1);
					object holder = obj;
					FreeAndNil(ref holder);
				}
			}
			else
			{
				while (FList.Count < Value)
				{
					FList.Add(new TElPolicyMapping());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = CloneArray(__Global.SB_CERT_OID_POLICY_MAPPINGS);
			return result;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Expects one SEQUENCE of SEQUENCEs, each holding exactly two OBJECT IDENTIFIERs (tag 6):
		/// issuerDomainPolicy, then subjectDomainPolicy. Any other shape raises the extension
		/// error, and pairs read before that point stay in the list.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag obj;
			int i;
			int j;
			obj = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				{
					if (obj.LoadFromBuffer(Value))
					{
						if ((obj.Count == 1) && (obj.GetField(0).CheckType(48, true)))
						{
							for (i = 0, j = ((TElASN1ConstrainedTag)obj.GetField(0)).Count - 1; i <= j; i++)
							{
								if (((TElASN1ConstrainedTag)obj.GetField(0)).GetField(i).CheckType(48, true))
								{
									TElASN1ConstrainedTag tmp = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)obj.GetField(0)).GetField(i);
									if ((tmp.Count == 2) && (tmp.GetField(0)).CheckType(6, false) && (tmp.GetField(1)).CheckType(6, false))
									{
										// Growing Count by one creates the entry at index _ind,
										// which the next two lines fill.
										int _ind = Count;
                                        Count = _ind + 1;
										this[_ind].IssuerDomainPolicy = ((TElASN1SimpleTag)tmp.GetField(0)).Content;
										this[_ind].SubjectDomainPolicy = ((TElASN1SimpleTag)tmp.GetField(1)).Content;
									}
									else
									{
										RaiseInvalidExtensionError();
									}
								}
								else
								{
									RaiseInvalidExtensionError();
								}
							}
						}
						else
						{
							RaiseInvalidExtensionError();
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
			}
			finally
			{
				// The temporary ASN.1 tree is freed even when parsing raises the extension error.
				object holder = obj;
				FreeAndNil(ref holder);
			}
		}

		public TElPolicyMapping GetPolicies(int Index)
		{
			TElPolicyMapping result;
			result = FList[Index] as TElPolicyMapping;
			return result;
		}

		public TElPolicyMappingsExtension()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			ClearList();
			object list = FList;
			FreeAndNil(ref list);
			FList = (ArrayList)list;
			base.Destroy();
		}

		/// <summary>
		/// Index goes straight to the ArrayList, so an out-of-range index throws; the entry is
		/// freed before it is removed.
		/// </summary>
		public void Remove(int Index)
		{
			TElPolicyMapping obj = FList[Index] as TElPolicyMapping;
			object holder = obj;
			FreeAndNil(ref holder);
			FList.RemoveAt(Index);
		}

		/// <summary>
		/// Contains the list of policy mappings.
		/// </summary>
		[IndexerName("Policies")]
		public TElPolicyMapping this[int Index]
		{
			get
			{
				{
					TElPolicyMapping Result = GetPolicies(Index);
					return Result;
				}
				
			}

		}
	}
}
