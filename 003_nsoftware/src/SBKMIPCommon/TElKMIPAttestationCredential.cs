/*
 * Models a KMIP attestation credential made of a nonce, an attestation type limited to 1 through
 * 3, and optional measurement and assertion byte arrays. Clear puts it back to an unset state.
 * IsSet needs both a set nonce and a nonzero type, and it gates saving and the end of loading.
 * SaveToNode and LoadFromNode write and read the same shape: a Credential node with a credential
 * type and a Credential Value structure.
 */
using System;
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBStrUtils;
using SBUtils;

namespace SBKMIPCommon
{
	public class TElKMIPAttestationCredential : TElKMIPCredential
	{
		protected internal TElKMIPNonce FNonce;

		/// <summary>
		/// Zero means unset. SetAttestationType accepts only 1, 2 or 3.
		/// </summary>
		protected internal int FAttestationType;

		protected internal byte[] FAttestationMeasurement;

		protected internal byte[] FAttestationAssertion;

		protected internal void SetAttestationType(int Value)
		{
			// Out-of-range input throws and keeps the previous value. For example, 4 raises
			// "Unknown Attestation Type" and 0 cannot be set this way.
			if (Value >= 1 && Value <= 3)
			{
				FAttestationType = Value;
				return;
			}
			throw new EElKMIPError("Unknown Attestation Type");
		}

		protected internal void SetAttestationMeasurement(byte[] Value)
		{
			FAttestationMeasurement = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetAttestationAssertion(byte[] Value)
		{
			FAttestationAssertion = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Called by the constructor and at the start of LoadFromNode. Resetting the type to zero
		/// makes IsSet false. FNonce must already exist, which is why the constructor creates it
		/// before calling this.
		/// </summary>
		protected internal override void Clear()
		{
			FNonce.Clear();
			FAttestationType = 0;
			FAttestationMeasurement = SBUtils.__Global.EmptyArray();
			FAttestationAssertion = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPAttestationCredential()
			: base(3)
		{
			FNonce = new TElKMIPNonce();
			Clear();
		}

		/// <summary>
		/// The parameterless constructor runs first, so the nonce exists before its ID and Value
		/// are assigned. An out-of-range type then throws after the nonce is already filled.
		/// </summary>
		public TElKMIPAttestationCredential(byte[] NonceID, byte[] NonceValue, int AttestationType, byte[] AttestationMeasurement = null, byte[] AttestationAssertion = null)
			: this()
		{
			FNonce.ID = NonceID;
			FNonce.Value = NonceValue;
			SetAttestationType(AttestationType);
			FAttestationMeasurement = SBBufferUtils.__Global.CloneArray(AttestationMeasurement);
			FAttestationAssertion = SBBufferUtils.__Global.CloneArray(AttestationAssertion);
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object reference, so the nonce goes through a local. Whatever it
			// leaves there is cast back into FNonce before the base is destroyed.
			object Obj = FNonce;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNonce = (TElKMIPNonce)Obj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			return FNonce.IsSet() && FAttestationType > 0;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Credential");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL;
			ANode.TagType = 1;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE, 5, FCredentialType));
			int Index = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_VALUE));
			// Adds an empty child to the value structure and lets the nonce fill it through its
			// own SaveToNode.
			FNonce.SaveToNode(ANode[Index][ANode[Index].AddChildNode(null)]);
			ANode[Index].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE, 5, FAttestationType));
			// A null or empty measurement is left out rather than written as an empty element. The
			// assertion below follows the same rule.
			byte[] buffer = this.FAttestationMeasurement;
			int measurementLength;
			if (buffer != null)
			{
				measurementLength = buffer.Length;
			}
			else
			{
				measurementLength = 0;
			}
			if (measurementLength > 0)
			{
				ANode[Index].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_MEASUREMENT, 7, this.FAttestationMeasurement));
			}
			buffer = this.FAttestationAssertion;
			int assertionLength;
			if (buffer != null)
			{
				assertionLength = buffer.Length;
			}
			else
			{
				assertionLength = 0;
			}
			if (assertionLength > 0)
			{
				ANode[Index].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_ASSERTION, 7, this.FAttestationAssertion));
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			// The first loop only records where the credential type and value sit. If a tag
			// repeats, the last one wins.
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL))
			{
				// Clearing first means fields missing from the node end up unset. A load that
				// throws partway leaves the object cleared or only partly filled.
				Clear();
				int valueIndex = -1;
				int credentialType = -1;
				int lastIndex = ANode.ChildNodesCount - 1;
				int i = 0;
				while (true)
				{
					if (i > lastIndex)
					{
						// Example: children CredentialType 3 and CredentialValue at index 1 give
						// credentialType 3 and valueIndex 1. Parsing goes on only if
						// FCredentialType is also 3. A missing value or a different type throws
						// "Invalid Credential".
						if (credentialType == FCredentialType && valueIndex > -1)
						{
							lastIndex = ANode[valueIndex].ChildNodesCount - 1;
							i = 0;
							while (true)
							{
								if (i > lastIndex)
								{
									// The value children must have supplied both a set nonce and a
									// type. Otherwise the break leads to "Invalid Attestation
									// Information".
									if (!IsSet())
									{
										break;
									}
									return;
								}
								if (SBBufferUtils.__Global.CompareContent(ANode[valueIndex][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE))
								{
									FNonce.LoadFromNode(ANode[valueIndex][i]);
								}
								if (SBBufferUtils.__Global.CompareContent(ANode[valueIndex][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE))
								{
									int attestationType = ANode[valueIndex][i].ValueAsInteger;
									if (attestationType >= 1 && attestationType <= 3)
									{
										SetAttestationType(attestationType);
									}
									else
									{
										throw new EElKMIPError("Unknown Attestation Type");
									}
								}
								if (SBBufferUtils.__Global.CompareContent(ANode[valueIndex][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_MEASUREMENT))
								{
									FAttestationMeasurement = SBBufferUtils.__Global.CloneArray(ANode[valueIndex][i].ValueAsByteArray);
								}
								if (SBBufferUtils.__Global.CompareContent(ANode[valueIndex][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_ASSERTION))
								{
									FAttestationAssertion = SBBufferUtils.__Global.CloneArray(ANode[valueIndex][i].ValueAsByteArray);
								}
								i++;
							}
							throw new EElKMIPError("Invalid Attestation Information");
						}
						throw new EElKMIPError("Invalid Credential");
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE))
					{
						credentialType = ANode[i].ValueAsInteger;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_VALUE))
					{
						valueIndex = i;
					}
					i++;
				}
			}
			throw new EElKMIPError("Wrong Tag Name");
		}

		public override void Assign(TElKMIPCredential Source)
		{
			if (!(Source is TElKMIPAttestationCredential))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FNonce.Assign((Source as TElKMIPAttestationCredential).Nonce);
			// This goes through the validating setter. Copying from a source whose type is still
			// zero therefore throws, after the base fields and the nonce have already been copied.
			SetAttestationType((Source as TElKMIPAttestationCredential).AttestationType);
			SetAttestationMeasurement((Source as TElKMIPAttestationCredential).AttestationMeasurement);
			SetAttestationAssertion((Source as TElKMIPAttestationCredential).AttestationAssertion);
		}

		public TElKMIPNonce Nonce => FNonce;

		public int AttestationType
		{
			get
			{
				return FAttestationType;
			}
			set
			{
				SetAttestationType(value);
			}
		}

		public byte[] AttestationMeasurement
		{
			get
			{
				return FAttestationMeasurement;
			}
			set
			{
				SetAttestationMeasurement(value);
			}
		}

		public byte[] AttestationAssertion
		{
			get
			{
				return FAttestationAssertion;
			}
			set
			{
				SetAttestationAssertion(value);
			}
		}
	}
}
