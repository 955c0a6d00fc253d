/*
 * Holds a KMIP nonce as two byte arrays, an ID and a value, and converts it to and from a
 * TElKMIPNode tree. The constructor, setters and LoadFromNode pass every incoming array through
 * CloneArray before storing it. SaveToNode and LoadFromNode both refuse a nonce unless IsSet finds
 * both arrays non-empty.
 */
using System;

using SBBaseClasses;
using SBBufferUtils;
using SBKMIPConstants;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	///
	/// Represents the Nonce Structure defined in the KMIP protocol.
	///
	public class TElKMIPNonce : TSBDisposableBase
	{
		// Attribute Required in Request Message - can be set during creation
		protected internal byte[] FID;
		// Attribute Required in Request Message - can be set during creation
		protected internal byte[] FValue;

		protected internal void SetID(byte[] Value)
		{
			FID = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetValue(byte[] Value)
		{
			FValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElKMIPNonce( byte[] ID = null, byte[] Value = null)
		{
			FID = SBBufferUtils.__Global.CloneArray(ID);
			FValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		public void Clear()
		{
			FID = SBUtils.__Global.EmptyArray<byte>();
			FValue = SBUtils.__Global.EmptyArray<byte>();
		}

		public bool IsSet()
		{
			// A null array counts as length zero, so a null or empty ID or value leaves the nonce
			// unset.
			bool result = ((((FID) != null) ? ((FID).Length) : (0)) > 0 && (((FValue) != null) ? ((FValue).Length) : (0)) > 0);
			return result;
		}

		public void SaveToNode(TElKMIPNode ANode)
		{
			// The check runs before ANode is touched, so a failed save leaves the node unchanged.
			if (this.IsSet() == false)
				throw new EElKMIPError("Invalid Nonce");

			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE;
			ANode.TagType = 1;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_ID, 8, FID));
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_VALUE, 8, FValue));
		}

		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE)) 
			{
				// Clearing first keeps values from an earlier load from surviving when this node
				// lacks one of the children.
				Clear();
				// Children with other tags are skipped, and if a tag repeats, the last child with
				// that tag wins.
				for (int i = 0; i <= (ANode.ChildNodesCount - 1); i++)
				{
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_ID))
						FID = SBBufferUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_VALUE))
						FValue = SBBufferUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
				}

				// For example, a node with only an ID child replaces FID, leaves FValue empty and
				// then throws, so the object stays partly loaded.
				if (this.IsSet() == false)
					throw new EElKMIPError("Invalid Nonce");

			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}

		public void Assign(TElKMIPNonce Source )
		{
			// This goes through the setters, so the source arrays pass through CloneArray as well.
			SetID(Source.ID);
			SetValue(Source.Value);
		}

		public byte[] ID
		{
			get
			{
				// Returns the stored array itself, with no CloneArray on read.
				return FID;
			}
			set
			{
				SetID(value);
			}
		}

		public byte[] Value
		{
			get
			{
				return FValue;
			}
			set
			{
				SetValue(value);
			}
		}

	};
}
