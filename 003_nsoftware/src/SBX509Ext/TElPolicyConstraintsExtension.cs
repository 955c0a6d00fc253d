/*
 * Holds the two skip counts of an X.509 Policy Constraints extension and fills them from the DER
 * value: one SEQUENCE with an optional primitive [0] for requireExplicitPolicy and an optional [1]
 * for inhibitPolicyMapping.
 */
using System;

using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBBaseClasses;
using SBASN1Tree;
using SBConstants;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBASN1Tree.__Global;

namespace SBX509Ext
{
	/// <summary>
	/// The object that provides management of the Policy Constraints extension.
	/// </summary>
	public class TElPolicyConstraintsExtension : TElCustomExtension
	{
		protected internal int FRequireExplicitPolicy;

		protected internal int FInhibitPolicyMapping;

		protected internal override void Clear()
		{
			FRequireExplicitPolicy = 0;
			FInhibitPolicyMapping = 0;
		}

		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = CloneArray(__Global.SB_CERT_OID_POLICY_CONSTRAINTS);
			return result;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Tags 128 and 129 are the context-specific [0] and [1]. [1] is looked for at index 0 or
		/// 1, depending on whether [0] was present, and a field whose tag is absent keeps its
		/// current value. A value without exactly one outer SEQUENCE raises the extension error.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag obj;
			TElASN1ConstrainedTag mainTag;
			int i;
			obj = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				{
					if (obj.LoadFromBuffer(Value))
					{
						if ((obj.Count == 1) && (obj.GetField(0).CheckType(48, true)))
						{
							mainTag = (TElASN1ConstrainedTag)obj.GetField(0);
							i = 0;
							if (((i < mainTag.Count) && (mainTag.GetField(i)).CheckType(128, false)))
							{
								FRequireExplicitPolicy = ASN1ReadInteger((TElASN1SimpleTag)mainTag.GetField(i));
								i++;
							}
							if (((i < mainTag.Count) && (mainTag.GetField(i)).CheckType(129, false)))
							{
								FInhibitPolicyMapping = ASN1ReadInteger((TElASN1SimpleTag)mainTag.GetField(i));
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

		public int RequireExplicitPolicy
		{
			get
			{
				{
					return FRequireExplicitPolicy;
				}
				
			}

			set
			{
				FRequireExplicitPolicy = value;
			}

		}

		public int InhibitPolicyMapping
		{
			get
			{
				{
					return FInhibitPolicyMapping;
				}
				
			}

			set
			{
				FInhibitPolicyMapping = value;
			}

		}
	}
}
