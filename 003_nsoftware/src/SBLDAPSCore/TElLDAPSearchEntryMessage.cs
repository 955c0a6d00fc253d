/*
 * Decodes an LDAP search result entry: a distinguished object name plus its attributes. The
 * constructor runs the base LoadFromBuffer first, then reads the operation element that the base
 * class left in FOpTag. That element must be constructed, with two fields, and Code must be 100.
 * The second field is a list of attribute SEQUENCEs, each parsed by the TElLDAPPartialAttribute
 * tag constructor. Attributes are then available by position or by case-insensitive type name, and
 * the message owns and frees them.
 */
using System;

using SBASN1Tree;
using SBBaseClasses;
using SBLists;
using SBUtils;
using SBStrUtils;

namespace SBLDAPSCore
{
public class TElLDAPSearchEntryMessage : TElLDAPMessage
{
    internal string FObjectName;
    internal ArrayList FAttributes;
    
    internal int GetAttributesCount() 
    {
        int Result = FAttributes.Count;
        
        return Result;
    }
    
    internal TElLDAPPartialAttribute GetAttribute( int Index) 
    {
        TElLDAPPartialAttribute Result = (FAttributes[Index] as TElLDAPPartialAttribute);
        
        
        return Result;
    }

    /// <summary>
    /// Compares lowercased type names and returns the first match. It returns null when none
    /// matches, including when the list is empty.
    /// </summary>
    internal TElLDAPPartialAttribute GetAttributeByType( string Index) 
    {

        int I;
        TElLDAPPartialAttribute FCurrent;
        TElLDAPPartialAttribute Result = null;
        for (int I1 = 0; I1 <= FAttributes.Count - 1; I1++)
        {
            I = I1;
            FCurrent = (FAttributes[I] as TElLDAPPartialAttribute);
            // "CN" and "cn" match here, but "cn;binary" does not match "cn", since the whole type
            // string is compared.
            if (SBStrUtils.__Global.LowerCase( FCurrent.Type_) == SBStrUtils.__Global.LowerCase(Index))
            {
                Result = FCurrent;
                return Result;
            }
        }
        
        return Result;
    }

    public TElLDAPSearchEntryMessage( ref byte[] Buf, int StartIndex, int Size ) : base()
    {

        // Runs outside the try block, so a parse failure here escapes directly and is not passed
        // through the handler below.
        LoadFromBuffer(ref Buf, StartIndex, Size);
        try 
        {
            TElLDAPPartialAttribute Attr;
            TElASN1ConstrainedTag ResponseTag;
            ResponseTag = FOpTag as TElASN1ConstrainedTag;
            // ResponseTag is FOpTag cast as constructed, and Code is the tag id taken from it in
            // DoLoad. Any other message type fails here with error 82.
            if ((ResponseTag.Count != 2) || (FCode != 100))
            {
                throw new EElLDAPSClientError(82, "Wrong message content");
            }
            TElASN1SimpleTag Tag;
            TElASN1ConstrainedTag Attributes;
            TElASN1ConstrainedTag Attribute;
            Tag = ResponseTag.GetField(0) as TElASN1SimpleTag;
            Attributes = ResponseTag.GetField(1) as TElASN1ConstrainedTag;
            FObjectName = SBUtils.__Global.StringOfBytes(Tag.Content);
            FAttributes = new ArrayList();
            for (int I = 0; I <= Attributes.Count - 1; I++)
            {
                Attribute = Attributes.GetField(I) as TElASN1ConstrainedTag;
                // If one attribute is malformed, the whole constructor fails. Attributes already
                // parsed stay in FAttributes until Destroy.
                Attr = new TElLDAPPartialAttribute(ref Attribute);
                FAttributes.Add(Attr);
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

        object TempObj;
        // FAttributes is still null if the constructor threw before creating the list. This check
        // skips freeing in that case and still reaches the base teardown.
        if (FAttributes != null)
        {
            TElLDAPPartialAttribute Attr;
            for (int I = 0; I <= FAttributes.Count - 1; I++)
            {
                Attr = (FAttributes[I] as TElLDAPPartialAttribute);
                TempObj = Attr;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Attr = (TElLDAPPartialAttribute)(TempObj);
            }
            SBUtils.__Global.SetLength(ref FObjectName, 0);
            FObjectName = "";
            TempObj = FAttributes;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttributes = (ArrayList)(TempObj);
        }
        base.Destroy();
    }

    public string ObjectName 
    { 
        get 
        { 
            return FObjectName;
        }
    }

    public int Count
    { 
        get 
        { 
            TElLDAPSearchEntryMessage t = this;
            return t.GetAttributesCount();
        }
    }

    [System.Runtime.CompilerServices.IndexerName("Attributes")]
    public TElLDAPPartialAttribute this[int Index]
    { 
        get 
        { 
            TElLDAPSearchEntryMessage t = this;
            return t.GetAttribute(Index);
        }
    }

    /// <summary>
    /// Looks up an attribute by type name through GetAttributeByType and returns null when it is
    /// absent.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public TElLDAPPartialAttribute get_ByType(string Index)
    {
        TElLDAPSearchEntryMessage t = this;
return t.GetAttributeByType(Index);
    }
}
}
