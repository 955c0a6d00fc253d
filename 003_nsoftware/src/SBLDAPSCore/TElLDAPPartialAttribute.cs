/*
 * Represents one LDAP attribute: a type name plus a list of values. It can be read from or written
 * to an ASN.1 tag tree. The tag constructor parses a SEQUENCE of the type string and a SET of
 * value strings into TElLDAPAttributeValue objects. The string constructor starts an empty
 * attribute, optionally tagged with a modify operation. Add appends values, and Save writes them
 * back through EncodeValues. When an operation is set, Save first writes the operation code and
 * then nests the attribute encoding. The values list owns its elements, and Destroy frees each
 * one.
 */
using System;

using SBASN1Tree;
using SBBaseClasses;
using SBLists;
using SBUtils;
using SBStrUtils;

namespace SBLDAPSCore
{
public class TElLDAPPartialAttribute : TSBDisposableBase
{
    internal string FType;
    internal ArrayList FVals;
    /// <summary>
    /// Set only by the tag constructor. The string constructor always leaves it false.
    /// </summary>
    internal bool FBinary;
    internal TSBLDAPModifyOperation FOperation;
    
    internal int GetValuesCount() 
    {
        int Result = FVals.Count;
        
        return Result;
    }

    internal TElLDAPAttributeValue GetValue( int Index) 
    {
        // Index must be in 0..Count-1, otherwise the ArrayList lookup throws.
        TElLDAPAttributeValue Result = (FVals[Index] as TElLDAPAttributeValue);
        
        
        return Result;
    }

    public TElLDAPPartialAttribute( string Type_, TSBLDAPModifyOperation Operation = TSBLDAPModifyOperation.moNone ) : base()
    {

        FType = Type_;
        FBinary = false;
        FOperation = Operation;
        FVals = new ArrayList();
    }

    public TElLDAPPartialAttribute( ref TElASN1ConstrainedTag Tag ) : base()
    {

        try 
        {
            // Expects a SEQUENCE (tag 48) with exactly two fields: the type name, then a SET of
            // values.
            if ((Tag.Count != 2) || 
					(!(Tag.CheckType(48, true))))
			{
				throw new EElLDAPSClientError(82, "Wrong message content");
			}
			TElASN1SimpleTag Tag1;
			TElASN1ConstrainedTag Tag2;
			Tag1 = Tag.GetField(0) as TElASN1SimpleTag;
			Tag2 = Tag.GetField(1) as TElASN1ConstrainedTag;
			if (!(Tag2.CheckType(49, true)))
			{
				throw new EElLDAPSClientError(82, "Wrong message content");
			}
			FType = SBUtils.__Global.StringOfBytes( Tag1.Content);
			FVals = new ArrayList();
			// FBinary is true when StringIndexOf reports ";binary" at a position greater than
			// zero.
			FBinary = SBStrUtils.__Global.StringIndexOf(FType, ";binary") > 0;
			for (int I = 0; I <= Tag2.Count - 1; I++)
			{
				// Each SET member's raw content becomes one value, in wire order.
				Tag1 = Tag2.GetField(I) as TElASN1SimpleTag;
				FVals.Add(new TElLDAPAttributeValue(Tag1.Content));
			}
		}
		catch (Exception E)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				throw;
			else
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
		}
    }

    public override void Destroy() 
    {

        TElLDAPAttributeValue V;
        object TempObj;
        // Every value in the list is freed, including objects handed in through
        // Add(TElLDAPAttributeValue). Callers must not free those themselves.
        for (int I = 0; I <= FVals.Count - 1; I++)
        {
            V = (FVals[I] as TElLDAPAttributeValue);
            TempObj = V;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            V = (TElLDAPAttributeValue)(TempObj);
        }
        TempObj = FVals;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FVals = (ArrayList)(TempObj);
        
        base.Destroy();
    }

    public void Add( byte[] Value ) 
    {
        FVals.Add(new TElLDAPAttributeValue(Value));
    }

    /// <summary>
    /// Stores the given object itself, not a new wrapper, so this attribute takes ownership of it.
    /// </summary>
    public void Add( TElLDAPAttributeValue Value ) 
    {
        FVals.Add(Value);
    }

    public void Add( string Value ) 
    {
        // Unlike the byte[] overload, this converts the text with BytesOfString before wrapping
        // it.
        FVals.Add(new TElLDAPAttributeValue(SBUtils.__Global.BytesOfString(Value)));
    }

    public void Save( ref TElASN1ConstrainedTag Tag ) 
    {

        try 
        {
            // With moNone the type and value tags go straight into Tag. Otherwise an operation
            // entry and a nested constructed tag are added first.
            if (FOperation == TSBLDAPModifyOperation.moNone)
			{
				EncodeValues(ref Tag);
			}
			else
			{
				TElASN1SimpleTag Tag1;
				TElASN1ConstrainedTag Tag2;
				Tag1 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				// Tag 10 is ASN.1 ENUMERATED. Add, delete and replace are written as 0, 1 and 2.
				Tag1.TagId = 10;
				switch (FOperation)
				{
				case TSBLDAPModifyOperation.moAdd :
					SBASN1Tree.__Global.ASN1WriteInteger(Tag1, 0);
					break;
				case TSBLDAPModifyOperation.moDelete :
					SBASN1Tree.__Global.ASN1WriteInteger(Tag1, 1);
					break;
				case TSBLDAPModifyOperation.moReplace :
					SBASN1Tree.__Global.ASN1WriteInteger(Tag1, 2);
					break;
				}
				// The attribute's own encoding goes inside this new constructed child. For
				// example, moReplace on type "cn" with value "a" yields ENUMERATED 2 followed by a
				// child holding OCTET STRING "cn" and SET{OCTET STRING "a"}.
				Tag2 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				EncodeValues(ref Tag2);
			}
		}
		catch (Exception E)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				throw;
			else
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
		}
    }

    public TSBLDAPModifyOperation Operation 
    { 
        get 
        { 
            return FOperation;
        }
    }

    public bool Binary 
    { 
        get 
        { 
            return FBinary;
        }
    }

    public string Type_ 
    { 
        get 
        { 
            return FType;
        }
    }

    public int Count
    { 
        get 
        { 
            TElLDAPPartialAttribute t = this;
            return t.GetValuesCount();
        }
    }

    [System.Runtime.CompilerServices.IndexerName("Values")]
    public TElLDAPAttributeValue this[int Index]
    { 
        get 
        { 
            TElLDAPPartialAttribute t = this;
            return t.GetValue(Index);
        }
    }

    /// <summary>
    /// Appends two fields to Tag: the type as an OCTET STRING (tag 4), then a SET (tag 49) with one
    /// OCTET STRING per value, in list order. An attribute with no values still gets an empty SET.
    /// </summary>
    internal void EncodeValues( ref TElASN1ConstrainedTag Tag )
    {
        TElASN1ConstrainedTag Tag1;
        TElASN1SimpleTag Tag2;

        Tag2 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
        Tag2.TagId = 4;
        Tag2.Content = SBUtils.__Global.BytesOfString(FType);
        Tag1 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
        Tag1.TagId = 49;
        for (int I = 0; I <= FVals.Count - 1; I++)
        {
            Tag2 = Tag1.GetField(Tag1.AddField(false)) as TElASN1SimpleTag;
            Tag2.TagId = 4;
            Tag2.Content = (FVals[I] as TElLDAPAttributeValue).Value;
        }
    }
}
}
