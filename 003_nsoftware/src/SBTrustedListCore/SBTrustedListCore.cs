/*
 * Models the language-tagged parts of a trusted service list as TElTSLNode subclasses that load
 * from and save to an XML DOM. The list classes own their TElTSLMultiLangURI or
 * TElTSLMultiLangString entries: they free them on delete, clear and destroy, and Assign rebuilds
 * them as fresh copies. Loading walks an element's children and builds one entry per matching
 * child. Saving first lets the base class produce the node's element, then stamps each child with
 * the parent's FTSLVersion and appends it through the formatter. Some output depends on that
 * version: community rules become a plain URI list for versions 4 to 6, and the next-update date
 * is bare text for version 1 but a dateTime child otherwise.
 */
namespace SBTrustedListCore {
using System;
using SBTypes;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;

//**************** TElTSLMultiLangURIList ****************

public partial class TElTSLMultiLangURIList :  TElTSLNode {
/// <summary>
/// Holds TElTSLMultiLangURI entries that this list owns; GetURI, Delete and ClearURIs cast each
/// slot back to that type.
/// </summary>
protected internal  SBLists.ArrayList FURIs;
/// <summary>
/// Frees every entry and nulls its slot before emptying the list, so no freed object stays
/// reachable through FURIs; Clear, Destroy and Assign all go through here.
/// </summary>
protected internal  void ClearURIs() 
{
	int i;
	int stop;
	// Loop idiom used throughout: with Count 0, stop is -1 and the body is skipped; with Count 3,
	// stop becomes 3 after the increment and the body runs for i = 0, 1, 2.
	stop = FURIs.Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			(FURIs[i] as TElTSLMultiLangURI).Free();
			FURIs[i] = null;
			i++;
		} while (i != stop);
	}
	FURIs.Clear();
} /* ClearURIs() */

protected internal  int GetCount() 
{
	int  Result;
	Result = FURIs.Count;
	return Result;
} /* GetCount() */

/// <summary>
/// Valid indexes are 0 to Count-1; with two entries, index 2 or -1 throws EElTSLError carrying the
/// bad index.
/// </summary>
protected internal  TElTSLMultiLangURI GetURI(int Index) 
{
	TElTSLMultiLangURI  Result;
	if ((Index >= 0) && (Index < Count))
		Result = FURIs[Index] as TElTSLMultiLangURI;
	else
		throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
	return Result;
} /* GetURI() */

/// <summary>
/// A list built this way has an empty XML name; subclasses and owners pass the element name through
/// the other constructor.
/// </summary>
public TElTSLMultiLangURIList() : this("")
{
	
} /* Create() */

public TElTSLMultiLangURIList(string AXMLName) : base(AXMLName)
{
	FURIs = new SBLists.ArrayList();
} /* Create() */

/// <summary>
/// Entries must be freed before the list that holds them. The list goes through an object-typed
/// temporary because the ref parameter is object-typed, and whatever FreeAndNil leaves there is
/// written back to the field.
/// </summary>
public override void Destroy() 
{
	ClearURIs();
	object Tmp = FURIs;
	SBUtils.__Global.FreeAndNil(ref Tmp);
	FURIs = (SBLists.ArrayList)Tmp;
	base.Destroy();
} /* Destroy() */

/// <summary>
/// Rejects any other node type, then replaces the current entries with new TElTSLMultiLangURI
/// copies of the source's entries, so the two lists never share entry objects.
/// </summary>
public override void Assign(TElTSLNode Source) 
{
	TElTSLMultiLangURI  newElement;
	int i;
	int stop;
	if (!(Source is TElTSLMultiLangURIList))
		throw new EElTSLError(741381, "Invalid type cast");
	base.Assign(Source);
	ClearURIs();
	stop = (Source as TElTSLMultiLangURIList).Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			newElement = new TElTSLMultiLangURI();
			newElement.Assign((Source as TElTSLMultiLangURIList)[i]);
			FURIs.Add(newElement);
			i++;
		} while (i != stop);
	}
} /* Assign() */

public override void Clear() 
{
	base.Clear();
	ClearURIs();
} /* Clear() */

/// <summary>
/// Looks only at the entry count, not at whether the entries themselves hold text.
/// </summary>
public override bool IsEmpty() 
{
	bool  Result;
	Result = FURIs.Count == 0;
	return Result;
} /* IsEmpty() */

/// <summary>
/// Creates an entry with the default XML name "URI"; the return value is what FURIs.Add reports for
/// the new position.
/// </summary>
public  int Add(string URI, string Lang) 
{
	int  Result;
	TElTSLMultiLangURI  NewURI;
	NewURI = new TElTSLMultiLangURI();
	NewURI.URI = URI;
	NewURI.Language = Lang;
	Result = FURIs.Add(NewURI);
	return Result;
} /* Add() */

/// <summary>
/// A null argument adds nothing and returns -1. Otherwise the list takes ownership of the given
/// object, which will be freed by Delete, Clear or Destroy.
/// </summary>
public  int Add(TElTSLMultiLangURI MultiURI) 
{
	int  Result;
	if (MultiURI == null)
	{
		Result = -1;
		return Result;
	}
	// The element name is forced to "URI" whatever the caller built; owners that need another tag
	// rename entries again just before saving.
	MultiURI.FXMLName = "URI";
	Result = FURIs.Add(MultiURI);
	return Result;
} /* Add() */

/// <summary>
/// Builds the entry as the two-string Add does, then hands it to FURIs.Insert at Index.
/// </summary>
public  void Insert(int Index, string URI, string Lang) 
{
	TElTSLMultiLangURI  NewURI;
	NewURI = new TElTSLMultiLangURI();
	NewURI.URI = URI;
	NewURI.Language = Lang;
	FURIs.Insert(Index, NewURI);
} /* Insert() */

/// <summary>
/// Frees the entry before removing it, since the list owns it; out-of-range indexes throw the same
/// error as GetURI.
/// </summary>
public  void Delete(int Index) 
{
	if ((Index >= 0) && (Index < Count))
	{
		(FURIs[Index] as TElTSLMultiLangURI).Free();
		FURIs.RemoveAt(Index);
	}
	else
	{
		throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
	}
} /* Delete() */

/// <summary>
/// Entries are appended to whatever the list already holds; children that are not elements named
/// "URI" are skipped.
/// </summary>
public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion) 
{
	// 1 is the DOM node type for elements, so text, comment and other nodes are passed over.
	const int ElementNodeType = 1;
	TElXMLDOMNode  URIElement;
	base.LoadFromXML(Element, ATSLVersion);
	for (URIElement = Element.FirstChild; URIElement != null; URIElement = URIElement.NextSibling)
	{
		if ((URIElement.NodeType == ElementNodeType) && (URIElement.LocalName == "URI"))
		{
			TElTSLMultiLangURI URI = new TElTSLMultiLangURI();
			try
			{
				URI.LoadFromXML(URIElement as TElXMLDOMElement, ATSLVersion);
				FURIs.Add(URI);
			}
			catch
			{
				URI.Free();
				throw;
			}
		}
	}
} /* LoadFromXML() */

/// <summary>
/// Each entry gets this list's FTSLVersion before it is appended, so entries are written in the
/// same version as their parent.
/// </summary>
public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	TElXMLDOMElement  Result;
	TElTSLMultiLangURI  UriElement;
	int i;
	int stop;
	Result = base.SaveToXML(Document, Formatter);
	stop = FURIs.Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			UriElement = FURIs[i] as TElTSLMultiLangURI;
			UriElement.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, UriElement, Document);
			i++;
		} while (i != stop);
	}
	return Result;
} /* SaveToXML() */

/// <summary>
/// Same value as GetCount, and the upper bound used by the indexer.
/// </summary>
public  int Count 
{
	get { return GetCount(); }
}


/// <summary>
/// IndexerName sets the name other .NET languages see for this indexer; reads go through GetURI's
/// range check.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("URIs")]
public  TElTSLMultiLangURI this[int Index]
{
	get { return GetURI(Index); }
}

/// <summary>
/// Returns the shared descriptor for this class rather than a new object.
/// </summary>
public override TElTSLNode.MetaClass GetMetaClass() => TElTSLMultiLangURIList.MetaClass.Instance;

public class MetaClass : TElTSLNode.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLMultiLangURIList);
  public new object @new() => new TElTSLMultiLangURIList();
  public override object @new(string AXMLName) => new TElTSLMultiLangURIList(AXMLName);
}

} /* TElTSLMultiLangURIList.Methods */

//**************** TElTSLSchemeTypeCommunityRules ****************

public partial class TElTSLSchemeTypeCommunityRules :  TElTSLMultiLangURIList {
/// <summary>
/// Fixes the XML element name to "SchemeTypeCommunityRules" for the default constructor.
/// </summary>
public TElTSLSchemeTypeCommunityRules() : base("SchemeTypeCommunityRules")
{
	
} /* Create() */

public TElTSLSchemeTypeCommunityRules(string AXMLName) : base(AXMLName)
{
	
} /* Create() */

// 'Smart' comparison ignoring upper/lower case
public  bool ContainsURI(string URI) 
{
	int i;
	bool  Result;
	Result = false;
	int stop;
	stop = Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			// Returns on the first case-insensitive match; an empty list gives false.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(this[i].URI, URI))
			{
				Result = true;
				return Result;
			}
			i++;
		} while (i != stop);
	}
	return Result;
} /* ContainsURI() */

// 'Smart' comparison ignoring upper/lower case
// with a language restriction ("en" only)
public  bool ContainsEnglishURI(string URI) 
{
	int i;
	bool  Result;
	Result = false;
	int stop;
	stop = Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			// Both the URI and the language must match, each compared case-insensitively, so "EN"
			// also counts.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(this[i].URI, URI) && SBStrUtils.__Global.StringEqualsIgnoreCase(this[i].Language, "en"))
			{
				Result = true;
				return Result;
			}
			i++;
		} while (i != stop);
	}
	return Result;
} /* ContainsEnglishURI() */

// Checks if all URIs have the language identifier "en"
public  bool ContainsOnlyEnglishURIs() 
{
	int i;
	bool  Result;
	// Starting from Count > 0 makes an empty list answer false; with entries, any language other
	// than "en" clears the result and returns at once.
	Result = Count > 0;
	int stop;
	stop = Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			if (!SBStrUtils.__Global.StringEqualsIgnoreCase(this[i].Language, "en"))
			{
				Result = false;
				return Result;
			}
			i++;
		} while (i != stop);
	}
	return Result;
} /* ContainsOnlyEnglishURIs() */

public  bool ContainsEUCommonAndTerritory(string Territory) 
{
	bool  Result;
	// True only when every entry is English, the fixed EU common scheme-rules URI is present in
	// English, and so is the URI that TSLGetSchemeRulesTerritoryURI gives for Territory; the &&
	// chain stops at the first failing test.
	Result = ContainsOnlyEnglishURIs() && ContainsEnglishURI("http://uri.etsi.org/TrstSvc/TrustedList/schemerules/EUcommon") && ContainsEnglishURI(__Global.TSLGetSchemeRulesTerritoryURI(Territory));
	return Result;
} /* ContainsEUCommonAndTerritory() */

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	TElXMLDOMElement  Result;
	TElTSLURIList  NewURIList;
	TElTSLMultiLangURI  URI;
	int i;
	int stop;
	// For versions 4, 5 and 6 the rules are written as a plain URI list, so the language tags are
	// dropped from the output; any other version uses the multi-language form of the base class.
	if ((FTSLVersion == 4) || (FTSLVersion == 5) || (FTSLVersion == 6))
	{
		// The temporary list gets the same element name so the written element keeps the expected
		// tag.
		NewURIList = new TElTSLURIList("SchemeTypeCommunityRules");
		try
		{
			NewURIList.FTSLVersion = FTSLVersion;
			stop = Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do {
					URI = this[i];
					NewURIList.Add(URI.URI);
					i++;
				} while (i != stop);
			}
			// The element produced by the temporary list is stored in this node's FXMLElement, so
			// this node, not the freed helper, refers to it after the call.
			FXMLElement = NewURIList.SaveToXML(Document, Formatter);
			Result = FXMLElement;
		}
		finally
		{
			// The helper is freed even if saving throws; only the XML element it produced is kept.
			NewURIList.Free();
		}
	}
	else
		Result = base.SaveToXML(Document, Formatter);
	return Result;
} /* SaveToXML() */

public override TElTSLNode.MetaClass GetMetaClass() => TElTSLSchemeTypeCommunityRules.MetaClass.Instance;

public new class MetaClass : TElTSLMultiLangURIList.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLSchemeTypeCommunityRules);
  public new object @new() => new TElTSLSchemeTypeCommunityRules();
  public override object @new(string AXMLName) => new TElTSLSchemeTypeCommunityRules(AXMLName);
}

} /* TElTSLSchemeTypeCommunityRules.Methods */

//**************** TElTSLPolicyOrLegalNotice ****************

public partial class TElTSLPolicyOrLegalNotice :  TElTSLNode {
/// <summary>
/// Owned list of policy URIs; each entry is written as a TSLPolicy element.
/// </summary>
protected internal TElTSLMultiLangURIList FTSLPolicies;
/// <summary>
/// Owned list of legal notice texts; each entry is written as a TSLLegalNotice element.
/// </summary>
protected internal TElTSLMultiLangStringList FTSLLegalNotices;
public TElTSLPolicyOrLegalNotice() : this("PolicyOrLegalNotice")
{
	
} /* Create() */

public TElTSLPolicyOrLegalNotice(string AXMLName) : base(AXMLName)
{
	FTSLPolicies = new TElTSLMultiLangURIList();
	FTSLLegalNotices = new TElTSLMultiLangStringList();
} /* Create() */

/// <summary>
/// Both owned lists are released here, and the entries inside them are freed by their own Destroy.
/// </summary>
public override void Destroy() 
{
	object Tmp = FTSLPolicies;
	SBUtils.__Global.FreeAndNil(ref Tmp);
	FTSLPolicies = (TElTSLMultiLangURIList)Tmp;
	Tmp = FTSLLegalNotices;
	SBUtils.__Global.FreeAndNil(ref Tmp);
	FTSLLegalNotices = (TElTSLMultiLangStringList)Tmp;
	base.Destroy();
} /* Destroy() */

/// <summary>
/// Copies by delegating to each list's Assign, so the policies and notices become separate copies
/// of the source's entries.
/// </summary>
public override void Assign(TElTSLNode Source) 
{
	if (!(Source is TElTSLPolicyOrLegalNotice))
		throw new EElTSLError(741381, "Invalid type cast");
	base.Assign(Source);
	FTSLPolicies.Assign((Source as TElTSLPolicyOrLegalNotice).FTSLPolicies);
	FTSLLegalNotices.Assign((Source as TElTSLPolicyOrLegalNotice).FTSLLegalNotices);
} /* Assign() */

public override void Clear() 
{
	base.Clear();
	FTSLPolicies.Clear();
	FTSLLegalNotices.Clear();
} /* Clear() */

/// <summary>
/// Empty only when both lists have no entries.
/// </summary>
public override bool IsEmpty() 
{
	bool  Result;
	Result = FTSLPolicies.IsEmpty() && FTSLLegalNotices.IsEmpty();
	return Result;
} /* IsEmpty() */

/// <summary>
/// Children are sorted by local name: TSLPolicy elements go to the policy list and TSLLegalNotice
/// elements to the notice list, and any other child is ignored; on a failed child the partial entry
/// is freed and the error rethrown.
/// </summary>
public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion) 
{
	const int ElementNodeType = 1;
	TElXMLDOMNode  CurNode;
	TElTSLMultiLangURI  URI;
	TElTSLMultiLangString  LegalNotice;
	base.LoadFromXML(Element, ATSLVersion);
	for (CurNode = Element.FirstChild; CurNode != null; CurNode = CurNode.NextSibling)
	{
		if ((CurNode.NodeType == ElementNodeType) && (CurNode.LocalName == "TSLPolicy"))
		{
			URI = new TElTSLMultiLangURI("TSLPolicy");
			try
			{
				URI.LoadFromXML(CurNode as TElXMLDOMElement, ATSLVersion);
				// Add renames the entry's XML name to "URI", which is why SaveToXML restores
				// "TSLPolicy" before writing.
				FTSLPolicies.Add(URI);
			}
			catch
			{
				URI.Free();
				throw;
			}
		}
		else
		{
			if ((CurNode.NodeType == ElementNodeType) && (CurNode.LocalName == "TSLLegalNotice"))
			{
				LegalNotice = new TElTSLMultiLangString("TSLLegalNotice");
				try
				{
					LegalNotice.LoadFromXML(CurNode as TElXMLDOMElement, ATSLVersion);
					// Add renames this entry to "String"; SaveToXML sets "TSLLegalNotice" back
					// before writing.
					FTSLLegalNotices.Add(LegalNotice);
				}
				catch
				{
					LegalNotice.Free();
					throw;
				}
			}
		}
	}
} /* LoadFromXML() */

/// <summary>
/// All policies are written first, then all legal notices, whatever order they had in the loaded
/// XML.
/// </summary>
public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	TElXMLDOMElement  Result;
	TElTSLMultiLangURI  URI;
	TElTSLMultiLangString  LegalNotice;
	int i;
	int stop;
	Result = base.SaveToXML(Document, Formatter);
	stop = FTSLPolicies.Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			URI = FTSLPolicies[i];
			// Needed because the list's Add stored the entry under the name "URI"; without this
			// the policies would be written with the wrong tag.
			URI.FXMLName = "TSLPolicy";
			URI.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, URI, Document);
			i++;
		} while (i != stop);
	}
	stop = FTSLLegalNotices.Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			LegalNotice = FTSLLegalNotices[i];
			// Restores the tag that the string list's Add replaced with "String".
			LegalNotice.FXMLName = "TSLLegalNotice";
			LegalNotice.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, LegalNotice, Document);
			i++;
		} while (i != stop);
	}
	return Result;
} /* SaveToXML() */

public  TElTSLMultiLangURIList TSLPolicies 
{
	get { return FTSLPolicies; }
}


public  TElTSLMultiLangStringList TSLLegalNotices 
{
	get { return FTSLLegalNotices; }
}

public override TElTSLNode.MetaClass GetMetaClass() => TElTSLPolicyOrLegalNotice.MetaClass.Instance;

public class MetaClass : TElTSLNode.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLPolicyOrLegalNotice);
  public new object @new() => new TElTSLPolicyOrLegalNotice();
  public override object @new(string AXMLName) => new TElTSLPolicyOrLegalNotice(AXMLName);
}

} /* TElTSLPolicyOrLegalNotice.Methods */

//**************** TElTSLMultiLangURI ****************

public partial class TElTSLMultiLangURI :  TElTSLNode {
/// <summary>
/// The URI text; with FLanguage it makes up the node's whole state.
/// </summary>
protected internal string FURI;
protected internal string FLanguage;
public TElTSLMultiLangURI() : this("URI")
{
	
} /* Create() */

public TElTSLMultiLangURI(string AXMLName) : base(AXMLName)
{
	// Both fields start as EmptyString, so IsEmpty is true for a new instance.
	FURI = SBStrUtils.__Global.EmptyString;
	FLanguage = SBStrUtils.__Global.EmptyString;
} /* Create() */

public override void Destroy() 
{
	SBUtils.__Global.ReleaseString(ref FURI);
	SBUtils.__Global.ReleaseString(ref FLanguage);
	base.Destroy();
} /* Destroy() */

public override void Assign(TElTSLNode Source) 
{
	if (!(Source is TElTSLMultiLangURI))
		throw new EElTSLError(741381, "Invalid type cast");
	base.Assign(Source);
	// Copies only the language and URI, after base.Assign has handled the base part.
	FLanguage = (Source as TElTSLMultiLangURI).FLanguage;
	FURI = (Source as TElTSLMultiLangURI).FURI;
} /* Assign() */

public override void Clear() 
{
	base.Clear();
	SBUtils.__Global.ReleaseString(ref FURI);
	SBUtils.__Global.ReleaseString(ref FLanguage);
} /* Clear() */

public override bool IsEmpty() 
{
	bool  Result;
	// Null and zero-length strings both count as empty, so the node is empty only when neither
	// field has text; for example, URI "x" with no language is not empty.
	Result = (((FURI != null) ? (FURI.Length) : (0)) == 0) && (((FLanguage != null) ? (FLanguage.Length) : (0)) == 0);
	return Result;
} /* IsEmpty() */

public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion) 
{
	base.LoadFromXML(Element, ATSLVersion);
	// Reads the xml:lang attribute from the standard XML namespace; this must stay in step with
	// the attribute SaveToXML writes.
	FLanguage = SBXMLUtils.__Global.XMLStringToString(Element.GetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang"));
	// The URI is taken from the element's own text.
	FURI = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
} /* LoadFromXML() */

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	TElXMLDOMElement  Result;
	Result = base.SaveToXML(Document, Formatter);
	// Writes the language as xml:lang before appending the URI as the element's text.
	Result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", SBXMLUtils.__Global.StringToXMLString(FLanguage));
	SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, Result, SBXMLUtils.__Global.StringToXMLString(FURI), 0);
	return Result;
} /* SaveToXML() */

public  string Language 
{
	get { return FLanguage; }
	set { FLanguage = value; }
}

public  string URI 
{
	get { return FURI; }
	set { FURI = value; }
}

public override TElTSLNode.MetaClass GetMetaClass() => TElTSLMultiLangURI.MetaClass.Instance;

public class MetaClass : TElTSLNode.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLMultiLangURI);
  public new object @new() => new TElTSLMultiLangURI();
  public override object @new(string AXMLName) => new TElTSLMultiLangURI(AXMLName);
}

} /* TElTSLMultiLangURI.Methods */

//**************** TElTSLMultiLangStringList ****************

public partial class TElTSLMultiLangStringList :  TElTSLNode {
/// <summary>
/// Holds TElTSLMultiLangString entries that this list owns, used as GetString, Delete and
/// ClearStrings expect.
/// </summary>
protected internal  SBLists.ArrayList FStrings;
/// <summary>
/// Frees each entry and nulls its slot before emptying the list; same pattern as ClearURIs.
/// </summary>
protected internal  void ClearStrings() 
{
	int i;
	int stop;
	stop = FStrings.Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			(FStrings[i] as TElTSLMultiLangString).Free();
			FStrings[i] = null;
			i++;
		} while (i != stop);
	}
	FStrings.Clear();
} /* ClearStrings() */

protected internal  int GetCount() 
{
	int  Result;
	Result = FStrings.Count;
	return Result;
} /* GetCount() */

protected internal  TElTSLMultiLangString GetString(int Index) 
{
	TElTSLMultiLangString  Result;
	if ((Index >= 0) && (Index < Count))
		Result = FStrings[Index] as TElTSLMultiLangString;
	else
		throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
	return Result;
} /* GetString() */

/// <summary>
/// An empty XML name is used when no name is given.
/// </summary>
public TElTSLMultiLangStringList() : this("")
{
	
} /* Create() */

public TElTSLMultiLangStringList(string AXMLName) : base(AXMLName)
{
	FStrings = new SBLists.ArrayList();
} /* Create() */

/// <summary>
/// Entries are freed before the list that holds them, then the list is released through an
/// object-typed temporary.
/// </summary>
public override void Destroy() 
{
	ClearStrings();
	object Tmp = FStrings;
	SBUtils.__Global.FreeAndNil(ref Tmp);
	FStrings = (SBLists.ArrayList)Tmp;
	base.Destroy();
} /* Destroy() */

/// <summary>
/// Replaces the current entries with new copies of the source's entries; each copy's Assign also
/// carries over the normalization flag.
/// </summary>
public override void Assign(TElTSLNode Source) 
{
	TElTSLMultiLangString  newElement;
	int i;
	int stop;
	if (!(Source is TElTSLMultiLangStringList))
		throw new EElTSLError(741381, "Invalid type cast");
	base.Assign(Source);
	ClearStrings();
	stop = (Source as TElTSLMultiLangStringList).Count - 1;
	i = 0;
	if (i <= stop)
	{
		stop++;
		do {
			newElement = new TElTSLMultiLangString();
			newElement.Assign((Source as TElTSLMultiLangStringList)[i]);
			FStrings.Add(newElement);
			i++;
		} while (i != stop);
	}
} /* Assign() */

public override void Clear() 
{
	base.Clear();
	ClearStrings();
} /* Clear() */

public override bool IsEmpty() 
{
	bool  Result;
	Result = FStrings.Count == 0;
	return Result;
} /* IsEmpty() */

/// <summary>
/// New entries are named "String" and created with normalization off.
/// </summary>
public  int Add(string Value, string Lang) 
{
	int  Result;
	TElTSLMultiLangString  NewString;
	NewString = new TElTSLMultiLangString("String", false);
	NewString.Value = Value;
	NewString.Language = Lang;
	Result = FStrings.Add(NewString);
	return Result;
} /* Add() */

/// <summary>
/// A null argument returns -1 and adds nothing; otherwise the list takes ownership and renames the
/// entry to "String".
/// </summary>
public  int Add(TElTSLMultiLangString Str) 
{
	int  Result;
	if (Str == null)
	{
		Result = -1;
		return Result;
	}
	Str.FXMLName = "String";
	Result = FStrings.Add(Str);
	return Result;
} /* Add() */

public  void Insert(int Index, string Value, string Lang) 
{
	TElTSLMultiLangString  NewString;
	NewString = new TElTSLMultiLangString("String", false);
	NewString.Value = Value;
	NewString.Language = Lang;
	FStrings.Insert(Index, NewString);
} /* Insert() */

public  void Delete(int Index) 
{
	if ((Index >= 0) && (Index < Count))
	{
		(FStrings[Index] as TElTSLMultiLangString).Free();
		FStrings.RemoveAt(Index);
	}
	else
	{
		throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
	}
} /* Delete() */

public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion) 
{
	throw new EElTSLError(741378, "Not implemented");
} /* LoadFromXML() */

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	throw new EElTSLError(741378, "Not implemented");
} /* SaveToXML() */

public  int Count 
{
	get { return GetCount(); }
}


[System.Runtime.CompilerServices.IndexerName("Strings")]
public  TElTSLMultiLangString this[int Index]
{
	get { return GetString(Index); }
}

public override TElTSLNode.MetaClass GetMetaClass() => TElTSLMultiLangStringList.MetaClass.Instance;

public class MetaClass : TElTSLNode.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLMultiLangStringList);
  public new object @new() => new TElTSLMultiLangStringList();
  public override object @new(string AXMLName) => new TElTSLMultiLangStringList(AXMLName);
}

} /* TElTSLMultiLangStringList.Methods */

//**************** TElTSLMultiLangString ****************

public partial class TElTSLMultiLangString :  TElTSLNode {
/// <summary>
/// The string text itself; FLanguage holds its language tag.
/// </summary>
protected internal string FValue;
protected internal string FLanguage;
/// <summary>
/// Passed to XMLStringToString when the text is loaded, so it controls how the loaded value is
/// converted.
/// </summary>
protected internal bool FNormalizedString;
public TElTSLMultiLangString() : this("", false)
{
	
} /* Create() */

public TElTSLMultiLangString(string AXMLName) : this(AXMLName, false)
{
	
} /* Create() */

/// <summary>
/// The other constructors end here, with normalization off unless they ask for it.
/// </summary>
public TElTSLMultiLangString(string AXMLName, bool ANormalizedString) : base(AXMLName)
{
	FValue = SBStrUtils.__Global.EmptyString;
	FLanguage = SBStrUtils.__Global.EmptyString;
	FNormalizedString = ANormalizedString;
} /* Create() */

public override void Destroy() 
{
	SBUtils.__Global.ReleaseString(ref FValue);
	SBUtils.__Global.ReleaseString(ref FLanguage);
	base.Destroy();
} /* Destroy() */

public override void Assign(TElTSLNode Source) 
{
	if (!(Source is TElTSLMultiLangString))
		throw new EElTSLError(741381, "Invalid type cast");
	base.Assign(Source);
	FLanguage = (Source as TElTSLMultiLangString).FLanguage;
	FValue = (Source as TElTSLMultiLangString).FValue;
	// The normalization flag is copied as well, so a copy loads text the same way as its source.
	FNormalizedString = (Source as TElTSLMultiLangString).FNormalizedString;
} /* Assign() */

public override void Clear() 
{
	base.Clear();
	SBUtils.__Global.ReleaseString(ref FValue);
	SBUtils.__Global.ReleaseString(ref FLanguage);
	// Clear also turns normalization off, not just the text and language.
	FNormalizedString = false;
} /* Clear() */

public override bool IsEmpty() 
{
	bool  Result;
	// As for URIs, null and zero-length strings both count as empty, and both fields must be
	// empty.
	Result = (((FValue != null) ? (FValue.Length) : (0)) == 0) && (((FLanguage != null) ? (FLanguage.Length) : (0)) == 0);
	return Result;
} /* IsEmpty() */

public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion) 
{
	base.LoadFromXML(Element, ATSLVersion);
	// The element text is converted according to FNormalizedString.
	FValue = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element), FNormalizedString);
	FLanguage = SBXMLUtils.__Global.XMLStringToString(Element.GetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang"));
} /* LoadFromXML() */

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	TElXMLDOMElement  Result;
	Result = base.SaveToXML(Document, Formatter);
	// The text is appended first, then the xml:lang attribute is set on the same element.
	SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, Result, SBXMLUtils.__Global.StringToXMLString(FValue), 0);
	Result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", SBXMLUtils.__Global.StringToXMLString(FLanguage));
	return Result;
} /* SaveToXML() */

public  string Language 
{
	get { return FLanguage; }
	set { FLanguage = value; }
}

public  string Value 
{
	get { return FValue; }
	set { FValue = value; }
}

public override TElTSLNode.MetaClass GetMetaClass() => TElTSLMultiLangString.MetaClass.Instance;

public class MetaClass : TElTSLNode.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLMultiLangString);
  public new object @new() => new TElTSLMultiLangString();
  public override object @new(string AXMLName) => new TElTSLMultiLangString(AXMLName);
  /// <summary>
  /// Extra factory that also sets the normalization flag, which the by-name factory leaves off.
  /// </summary>
  public object @new(string AXMLName, bool ANormalizedString) => new TElTSLMultiLangString(AXMLName, ANormalizedString);
}

} /* TElTSLMultiLangString.Methods */

//**************** TElTSLNextUpdate ****************

public partial class TElTSLNextUpdate :  TElTSLNode {
/// <summary>
/// Holds the next-update time; the library's empty DateTime value means it is not set.
/// </summary>
protected internal System.DateTime FValue;
public TElTSLNextUpdate() : this("NextUpdate")
{
	
} /* Create() */

public TElTSLNextUpdate(string AXMLName) : base(AXMLName)
{
	// Starts empty, so IsEmpty is true until a value is loaded or assigned.
	FValue = SBDateUtils.__Global.EmptyDateTime();
} /* Create() */

public override void Destroy() 
{
	base.Destroy();
} /* Destroy() */

public override void Assign(TElTSLNode Source) 
{
	if (!(Source is TElTSLNextUpdate))
		throw new EElTSLError(741381, "Invalid type cast");
	base.Assign(Source);
	FValue = (Source as TElTSLNextUpdate).FValue;
} /* Assign() */

public override void Clear() 
{
	base.Clear();
	FValue = SBDateUtils.__Global.EmptyDateTime();
} /* Clear() */

/// <summary>
/// Empty is judged only by the date, through IsEmptyDateTime.
/// </summary>
public override bool IsEmpty() 
{
	bool  Result;
	Result = SBDateUtils.__Global.IsEmptyDateTime(FValue);
	return Result;
} /* IsEmpty() */

public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion) 
{
	TElXMLDOMElement  DateTimeElement;
	base.LoadFromXML(Element, ATSLVersion);
	// Version 1 keeps the date as the element's own text; later versions wrap it in a dateTime
	// child.
	if (ATSLVersion == 1)
	{
		FValue = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
	}
	else
	{
		// The child is looked up in the TSL namespace for the given version, so a dateTime element
		// in another namespace is not found.
		DateTimeElement = SBXMLUtils.__Global.FindChildElement(Element, "dateTime", __Global.GetTSLNamespaceURI(ATSLVersion));
		// If there is no dateTime child, FValue is left as it was before the load.
		if (DateTimeElement != null)
		{
			FValue = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(DateTimeElement));
		}
	}
} /* LoadFromXML() */

public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) 
{
	TElXMLDOMElement  Result;
	TElXMLDOMElement  DateTimeElement;
	string TimeStr;
	Result = base.SaveToXML(Document, Formatter);
	// Formatted with seconds before the version is checked, since both branches write the same
	// string.
	TimeStr = SBXMLUtils.__Global.DateTimeToXMLString(FValue, SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
	// For version 1 the text is appended even when the date is empty.
	if (FTSLVersion == 1)
		SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, Result, TimeStr, 0);
	else
	{
		// For later versions an empty date produces no dateTime child, leaving the element without
		// content.
		if (!SBDateUtils.__Global.IsEmptyDateTime(FValue))
		{
			DateTimeElement = Document.CreateElementNS(__Global.GetTSLNamespaceURI(FTSLVersion), "dateTime");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, DateTimeElement, TimeStr, 0);
		}
	}
	return Result;
} /* SaveToXML() */

public  System.DateTime Value 
{
	get { return FValue; }
	set { FValue = value; }
}

public override TElTSLNode.MetaClass GetMetaClass() => TElTSLNextUpdate.MetaClass.Instance;

public class MetaClass : TElTSLNode.MetaClass {  
  public static readonly MetaClass Instance = new MetaClass();        
  protected internal MetaClass() {}
  
  public override System.Type ActualType() => typeof(TElTSLNextUpdate);
  public new object @new() => new TElTSLNextUpdate();
  public override object @new(string AXMLName) => new TElTSLNextUpdate(AXMLName);
}

} /* TElTSLNextUpdate.Methods */

} /* SBTrustedListCore */
