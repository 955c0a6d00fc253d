/*
 * Models a certificate-issuer attribute as one distinguished-name byte array and an ordered list
 * of alternative-name byte arrays, and converts it to and from a KMIP node tree. SaveToNode and
 * LoadFromNode both depend on IsSet, which requires the base attribute to be set and the
 * distinguished name to be non-empty. Setters, the two-argument constructor, Assign and
 * AddIssuerAlternativeName pass incoming arrays through CloneArray, while LoadFromNode stores node
 * values as returned. The list grows one slot per add and is emptied through
 * ClearIssuerAlternativeNames, which Clear and Assign both call.
 */
using System;
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPAttributes 
{

    /// <summary>Represents a X.509 Certificate Issuer KMIP Attribute. </summary> 
    public class  TElKMIPX509CertificateIssuerAttribute : TElKMIPAttribute
    {
	protected internal byte[] FIssuerDistinguishedName;
	protected internal byte[][] FIssuerAlternativeName;

	protected internal void SetIssuerDistinguishedName(byte[] Value)
	{
		FIssuerDistinguishedName = CloneArray(Value);
	}

	/// <summary>
	/// No range check of its own: an index outside 0..IssuerAlternativeNameCount-1 fails on the
	/// array access itself.
	/// </summary>
	protected internal byte[] GetIssuerAlternativeNames(int Index)
	{
		byte[] result = FIssuerAlternativeName[Index];
		return result;
	}

	protected internal int GetIssuerAlternativeNameCount()
	{
		// A null array counts as zero names, so the count can be asked for before any name exists.
		int result = (FIssuerAlternativeName == null ? 0 : ((System.Array)FIssuerAlternativeName).Length);
		return result;
	}

	/// <summary>
	/// Runs from the parameterless constructor and at the start of LoadFromNode, so a load never
	/// keeps names from an earlier state.
	/// </summary>
	protected internal override void Clear()
	{
		base.Clear();
		FIssuerDistinguishedName = SBUtils.__Global.EmptyArray();
		ClearIssuerAlternativeNames();
	}

	public  TElKMIPX509CertificateIssuerAttribute() : base()
	{
		// Clear runs before the name and read-only flag are set; the two-argument constructor
		// chains here first, so its values are applied to a cleared object.
		Clear();
		FName = "X.509 Certificate Issuer";
		FReadOnly = true;
	}

	public  TElKMIPX509CertificateIssuerAttribute(byte[] IssuerDistinguishedName, byte[][] IssuerAlternativeName) : this()
	{
		FIssuerDistinguishedName = CloneArray(IssuerDistinguishedName);
		{
			// A null list yields zero names; otherwise the array is sized to the input and each
			// entry is filled in order.
			SBUtils.__Global.SetLength(ref FIssuerAlternativeName, (IssuerAlternativeName == null ? 0 : ((System.Array)IssuerAlternativeName).Length));
			if (IssuerAlternativeName != null)
				for (int i = 0; i < IssuerAlternativeName.Length; i++)
					 FIssuerAlternativeName[i] = CloneArray(IssuerAlternativeName[i]);
		}
	}



	public override  bool IsSet()
	{
		// A null or zero-length distinguished name makes the attribute unset, whatever the
		// alternative names hold.
		bool result = base.IsSet() && (FIssuerDistinguishedName == null ? 0 : ((System.Array)FIssuerDistinguishedName).Length) > 0;
		return result;
	}


	public override  void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
	{
		if (!IsSet())
			throw new EElKMIPError("Invalid Attribute");
		base.SaveToNode(ANode, SaveIndex);
		int i = 0;
		// n is the index of the new value node; the distinguished name is written first and the
		// alternative names after it, in list order.
		int n = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
		ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME, 8, FIssuerDistinguishedName));
		int i1 = (FIssuerAlternativeName == null ? 0 : ((System.Array)FIssuerAlternativeName).Length) - 1;
		for (i = 0; i <= i1; i++)
		{
			ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME, 8, FIssuerAlternativeName[i]));
		}
	}

	public override  void LoadFromNode(TElKMIPNode ANode)
	{
		TElKMIPNode TempNode;
		int i = 0;
		int j = 0;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
		{
			this.Clear();
			// LoadFromBaseNode returns the index of the child that carries the value; a negative
			// result means none was found and raises "Invalid Attribute".
			j = this.LoadFromBaseNode(ANode);
			if (j >= 0)
			{
				TempNode = ANode[j];
				int i1 = TempNode.ChildNodesCount - 1;
				for (i = 0; i <= i1; i++)
				{
					// The two tag checks are independent: a repeated distinguished name simply
					// overwrites the earlier one, and children with other tags are ignored without
					// error.
					if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME))
						FIssuerDistinguishedName = TempNode[i].ValueAsByteArray;
					if (CompareContent(TempNode[i].TagName, SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME))
						this.AddIssuerAlternativeName(TempNode[i].ValueAsByteArray);
				}
			}
			else
				throw new EElKMIPError("Invalid Attribute");
			// Checked after the loop, so a value node without a non-empty distinguished name is
			// rejected even though its alternative names were read.
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
		}
		else
			throw new EElKMIPError("Wrong Tag Name");
	}

	public override  bool IsSupportedObject(int ObjectType)
	{
		// Only object type 1 is accepted; every other value returns false.
		bool result = ObjectType == 1;
		return result;
	}

	public override  void Assign(TElKMIPAttribute Source)
	{
		if (!(Source is TElKMIPX509CertificateIssuerAttribute))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		SetIssuerDistinguishedName((Source as TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName);
		// Clearing first makes Assign replace the list rather than append to it; with a source
		// holding two names the target ends with exactly those two.
		ClearIssuerAlternativeNames();
		int i = 0;
		int i1 = (Source as TElKMIPX509CertificateIssuerAttribute).IssuerAlternativeNameCount - 1;
		for (i = 0; i <= i1; i++)
		{
			AddIssuerAlternativeName((Source as TElKMIPX509CertificateIssuerAttribute)[i]);
		}
	}

	/// <summary>Issuer Distinguished Name. </summary> 
	public byte[] IssuerDistinguishedName
	{
		get { return FIssuerDistinguishedName; }
		set { SetIssuerDistinguishedName(value); }
}

	/// <summary>Issuer Alternative Name.</summary> 
	[System.Runtime.CompilerServices.IndexerName("IssuerAlternativeNames")]
	public byte[] this[int Index] { get { return GetIssuerAlternativeNames( Index); } }
		
	public int IssuerAlternativeNameCount { get { return GetIssuerAlternativeNameCount(); } }

	/// <summary>Adds a new Issuer Alternative Name to the end of the list. </summary> 
	public int AddIssuerAlternativeName(byte[] IssuerAlternativeName)
	{
		// The new index equals the old count: with two names stored, this returns 2 and the array
		// grows to three entries.
		int result = (FIssuerAlternativeName == null ? 0 : ((System.Array)FIssuerAlternativeName).Length);
		SBUtils.__Global.SetLength(ref FIssuerAlternativeName, result + 1);
		FIssuerAlternativeName[result] = CloneArray(IssuerAlternativeName);
		return result;
	}

	/// <summary>Clears the Issuer Alternative Names list. </summary> 
	public void ClearIssuerAlternativeNames()
	{
		int i = 0;
		int i1 = (FIssuerAlternativeName == null ? 0 : ((System.Array)FIssuerAlternativeName).Length) - 1;
		for (i = 0; i <= i1; i++)
		{
			// Each entry is released before the array is shrunk to zero length.
			SBUtils.__Global.ReleaseArray(ref FIssuerAlternativeName[i]);
		}
		SBUtils.__Global.SetLength(ref FIssuerAlternativeName, 0);
	}
}
}
