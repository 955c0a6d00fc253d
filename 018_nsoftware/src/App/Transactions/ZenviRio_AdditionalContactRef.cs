/*
 * Wraps contact entries and several transaction-link lists as XML-building field objects. Single
 * records hold child TextFields and render them between their own tags. Each list class keeps its
 * entries in a NativeList named Lines: AddLine fills it from raw XML, and BuildXml, where
 * overridden, concatenates the entries' output. Contact records made by AddLine keep the incoming
 * XML as a cached value and return it unchanged until marked included; after that,
 * AdditionalContactRef rebuilds from its fields and ContactsRet yields nothing. ContactFieldGroup
 * splits one composite string into five text fields, joins them back, and adjusts their levels
 * after each parse.
 */
using System;
using System.Web;
namespace App.Transactions {
internal sealed   class AdditionalContactRef
	: AddModField
	, System.ICloneable
{
private
  TextField contactName;
private
  TextField contactValue;
public AdditionalContactRef()
{
this.Initialize("AdditionalContactRef", 1, 1, 2); 
}
/// <summary>
/// MemberwiseClone is a shallow copy, so the clone shares the same contactName and contactValue
/// TextField objects as the original; setting a value on one shows up in the other.
/// </summary>
public object Clone()
{
return MemberwiseClone()
;
}
public override string GetTagBase()
{
return "AdditionalContactRef"; 
}
/// <summary>
/// The order children are added fixes their indexes: contactName is 0 and contactValue is 1, and
/// BuildChildren relies on index 1 for its inclusion exception.
/// </summary>
protected internal override void InitFields()
{
this.contactName = new TextField((object)null,"","ContactName","ContactName",0,0,2); 
contactValue = new TextField((object)null,"","ContactValue","ContactValue",0,1,2); 
// ChildCount is reset to zero so the two post-increments below leave it at exactly 2, matching the
// array size.
ChildCount = 0; 
Children = new QbField[2]; 
Children[ChildCount++] = contactName; 
Children[ChildCount++] = contactValue; 
}
/**
 * <p>The contact's name as a string.</p>
 **/
public string GetContactName()
{
	return contactName.GetText();
}
/**
 * <p>The contact's name as a string.</p>
 **/
public void SetContactName(string value)
{
	contactName.AssignValue(value);
}
/**
 * <p>The contact's value as a string.</p>
 **/
public string GetContactValue()
{
	return contactValue.GetText();
}
/**
 * <p>The contact's value as a string.</p>
 **/
public void SetContactValue(string value)
{
	contactValue.AssignValue(value);
}
/// <summary>
/// Walks the children in index order and appends each one's rendering for CurrentOperation.
/// ResolveReturn decides the mode. Mode 0 combined with a false IsEmpty() raises status 201 naming
/// the field. Modes 0 and 1 emit a child when CanEmit allows it for the operation. contactValue, at
/// index 1, is also emitted whenever it is marked included. Any other mode contributes nothing.
/// </summary>
protected internal override string BuildChildren()
{
	string xml = "";
	int index = 0;
	while (index < ChildCount)
	{
		if (Children[index] != null)
		{
			int mode = Children[index].ResolveReturn(CurrentOperation);
			if (mode == 0 && !Children[index].IsEmpty())
			{
				throw new QbStatus(201,"Required field " + Children[index].GetFieldName() + " not specified.");
			}
			if ((mode == 1 || mode == 0) && (Children[index].CanEmit(CurrentOperation) || (index == 1 && Children[index].IsIncluded())))
			{
				xml += Children[index].RenderFor(CurrentOperation);
			}
		}
		index++;
	}
	return xml;
}
/// <summary>
/// A record loaded from XML and not marked included returns its cached text verbatim. Otherwise the
/// cache is cleared, so later calls rebuild too, and the base output is wrapped in
/// AdditionalContactRef tags.
/// </summary>
internal override string BuildXml()
{
	if ((CachedValue.Length > 0) && !IsIncluded())
	{
		return CachedValue;
	}
	CachedValue = "";
	return "<" + GetTagBase() + ">" + base.BuildXml() + "</" + GetTagBase() + ">";
}
}
internal sealed   class AdditionalContactRefList
	: LineGroupBase
{internal AdditionalContactRefList(object owner,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions)
	: base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
}
/// <summary>
/// Lines is created lazily on the first add. Each line is a new contact tagged with version 12.0
/// that holds the raw XML as its cached value instead of parsing it into fields.
/// </summary>
public override void AddLine(string xml)
{
if (Lines == null) Lines = new NativeList();
AdditionalContactRef contact = new AdditionalContactRef();
contact.SetRequiredVersion("12.0");
contact.SetOptionalVersion("12.0");
contact.SetCachedValue(xml);
Lines.Add((object)contact);
}
/// <summary>
/// Only contacts whose IsEmpty() returns true are rendered; the loop skips every other entry.
/// Output is the plain concatenation with no wrapping tag, and a list that never received a line
/// yields an empty string.
/// </summary>
internal override string BuildXml()
{
if (Lines == null) return "";
string xml = @"";
for (int index = 0; index < Lines.Count(); index++)
{
 AdditionalContactRef contact = (AdditionalContactRef)Lines.ItemAt(index);
if (!contact.IsEmpty())
{
continue;
}
xml += contact.BuildXml();
}
return xml;
}
public int Count()
{
	return Lines.Count();
}
/// <summary>
/// Shrinking truncates to count entries. Growing appends blank 12.0 contacts that have no cached
/// XML. For example, Count() 1 and Resize(3) gives a difference of 2, so two contacts are appended.
/// </summary>
public void Resize(int count)
{
	int difference = count - Count();
	if (difference < 0)
	{
		Lines.Truncate(count);
		return;
	}
	while (difference > 0)
	{
		AdditionalContactRef contact = new AdditionalContactRef();
		contact.SetRequiredVersion("12.0");
		contact.SetOptionalVersion("12.0");
		Lines.Add((object)contact);
		difference--;
	}
}
public AdditionalContactRef GetAt(int index)
{
	// A negative index or one at or past Count() returns null.
	if (index < 0 || index >= Count()) return null;
	return (AdditionalContactRef)Lines.ItemAt(index);
}
/**
 * <p>The contact's name as a string.</p>
 **/
public string GetContactName(int index)
{
	AdditionalContactRef contact = this.GetAt(index);
	if (contact == null) return "";
	return contact.GetContactName();
}
/**
 * <p>The contact's value as a string.</p>
 **/
public string GetContactValue(int index)
{
	AdditionalContactRef contact = this.GetAt(index);
	if (contact == null) return "";
	return contact.GetContactValue();
}
/**
 * <p>The contact's name as a string.</p>
 **/
public void SetContactName(int index, string value)
{
	AdditionalContactRef contact = this.GetAt(index);
	if (contact != null) contact.SetContactName(value);
}
/**
 * <p>The contact's value as a string.</p>
 **/
public void SetContactValue(int index, string value)
{
	AdditionalContactRef contact = this.GetAt(index);
	if (contact != null) contact.SetContactValue(value);
}
}
internal sealed   class ContactsRet
	: AddModField
	, System.ICloneable
{
public ContactsRet()
{
this.Initialize("ContactsRet", 1, 1, 2); 
}
public object Clone()
{
return MemberwiseClone()
;
}
public override string GetTagBase()
{
return "ContactsRet"; 
}
/// <summary>
/// Only the cached XML is ever emitted. Once the record is marked included, or if nothing was
/// cached, it contributes an empty string.
/// </summary>
internal override string BuildXml()
{
if ((CachedValue.Length > 0) && !IsIncluded())
{
return CachedValue;
}
return "";
}
}
internal sealed   class ContactsRetList
	: LineGroupBase
{internal ContactsRetList(object owner,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions)
	: base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
}
/// <summary>
/// Works like the contact list's AddLine, but entries are tagged with version 13.0.
/// </summary>
public override void AddLine(string xml)
{
if (Lines == null) Lines = new NativeList();
ContactsRet contacts = new ContactsRet();
contacts.SetRequiredVersion("13.0");
contacts.SetOptionalVersion("13.0");
contacts.SetCachedValue(xml);
Lines.Add((object)contacts);
}
internal override string BuildXml()
{
if (Lines == null) return "";
string xml = @"";
for (int index = 0; index < Lines.Count(); index++)
{
 ContactsRet contacts = (ContactsRet)Lines.ItemAt(index);
xml += contacts.BuildXml();
}
return xml;
}
/// <summary>
/// Always reports non-empty, whatever Lines holds.
/// </summary>
internal override bool IsEmpty()
{
return false;
}
public int Count()
{
	return Lines.Count();
}
public void Resize(int count)
{
	int difference = count - Count();
	if (difference < 0)
	{
		Lines.Truncate(count);
		return;
	}
	while (difference > 0)
	{
		ContactsRet contacts = new ContactsRet();
		contacts.SetRequiredVersion("13.0");
		contacts.SetOptionalVersion("13.0");
		Lines.Add((object)contacts);
		difference--;
	}
}
public ContactsRet GetAt(int index)
{
	if (index < 0 || index >= Count()) return null;
	return (ContactsRet)Lines.ItemAt(index);
}
/// <summary>
/// GetText and SetText read and write the cached XML directly, so a value set here is what BuildXml
/// later returns, unless the entry has been marked included.
/// </summary>
public string GetText(int index)
{
	ContactsRet contacts = GetAt(index);
	if (contacts == null) return "";
	return contacts.CachedValue;
}
public void SetText(int index, string value)
{
	ContactsRet contacts = GetAt(index);
	if (contacts != null) contacts.CachedValue = value;
}
}
/// <summary>
/// Each raw XML line is wrapped whole in a LinkedTransaction2. Lines is created on the first add.
/// </summary>
internal sealed   class TextElementList
	: LineGroupBase
{internal TextElementList(object owner,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions)
	: base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
}
public override void AddLine(string xml)
{
if (Lines == null) Lines = new NativeList();
Lines.Add((object)new LinkedTransaction2(xml));
}
}
/**
 * LinkToTxn structure.
 **/
internal sealed   class LinkToTxn
	: CompositeField
{
private
  TextField txnId;
private
  TextField txnLineId;
/// <summary>
/// Both IDs share the owner passed in. Children has fixed slots: txnId at 0 and txnLineId at 1.
/// </summary>
public LinkToTxn(object owner,string prefix,string name,int returnMode,int defaultMode,int subscriptions) : base(owner,prefix,name,returnMode,defaultMode,subscriptions)
{
txnId = new TextField(owner,"","TxnId","TxnID",0,2,1); 
txnLineId = new TextField(owner,"","TxnLineId","TxnLineID",0,2,1); 
ChildCount = 2; 
Children = new QbField[2]; 
Children[0] = txnId; 
Children[1] = txnLineId; 
}
/// <summary>
/// Reports empty as soon as either ID is empty, so both must be non-empty for this to return false.
/// </summary>
internal override bool IsEmpty()
{
return txnId.IsEmpty() || txnLineId.IsEmpty();
}
public override string OpenTag()
{
return "<LinkToTxn>"; 
}
public override string CloseTag()
{
return "</LinkToTxn>"; 
}
public string GetTxnId()
{
	return txnId.GetText();
}
public string GetTxnLineId()
{
	return txnLineId.GetText();
}
public void SetTxnId(string value)
{
	txnId.AssignValue(value);
}
public void SetTxnLineId(string value)
{
	txnLineId.AssignValue(value);
}
}
/// <summary>
/// Each raw XML line is wrapped whole in an ItemLine2.
/// </summary>
internal sealed   class TextReferenceList
	: LineGroupBase
{internal TextReferenceList(object owner,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions)
	: base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
}
public override void AddLine(string xml)
{
if (Lines == null) Lines = new NativeList();
Lines.Add((object)new ItemLine2(xml));
}
}
/// <summary>
/// Each raw XML line is wrapped whole in an AppliedToTxn.
/// </summary>
internal sealed   class DateValueList
	: LineGroupBase
{public DateValueList(object owner,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions)
	: base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
}
public override void AddLine(string xml)
{
if (Lines == null) Lines = new NativeList();
Lines.Add((object)new AppliedToTxn(xml));
}
}
internal sealed   class LinkToTxnIdList
	: LineGroupBase
{
/// <summary>
/// Cursor that GetCurrentValue and SetCurrentValue use. SetIndex stores any value without range
/// checking.
/// </summary>
private
  int currentIndex = 0;
public LinkToTxnIdList(object owner,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions) : base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
currentIndex = 0; 
Lines = new NativeList(); 
}
/// <summary>
/// Each rendered field first receives this list's CurrentOperation. Fields whose IsEmpty() is false
/// are skipped, and the rest are concatenated without an enclosing tag.
/// </summary>
internal override string BuildXml()
{
	if (Lines == null) return "";
	string xml = @"";
	for (int index = 0; index < Lines.Count(); index++)
	{
		TextField field = (TextField)Lines.ItemAt(index);
		if (!field.IsEmpty())
		{
			continue;
		}
		field.CurrentOperation = CurrentOperation;
		xml += field.BuildXml();
	}
	return xml;
}
public override void AddLine(string xml)
{
// Each call appends one LinkToTxnID to the list.
if (Lines == null) Lines = new NativeList(); 
TextField field = new TextField((object)GetOwner(),"","LinkToTxnID","LinkToTxnID",this.GetReturnMode(),this.GetDefaultMode(),base.Subscriptions()); 
string openTag = "<" + field.GetTagName() + ">"; 
string closeTag = "</" + field.GetTagName() + ">"; 
// The value is the span from just after the first opening tag to the start of the first closing
// tag. For "<LinkToTxnID>42</LinkToTxnID>", start is 13, the opening tag's length, and end is 15.
int start = xml.IndexOf(openTag) + openTag.Length; 
int end = xml.IndexOf(closeTag); 
field.SetValue(TextUtility.Extract(xml,start,end)); 
Lines.Add((object)field); 
}
public string GetCurrentValue()
{
	// Reads the entry at the cursor set by SetIndex; past the end it returns an empty string.
	return this.GetValue(currentIndex);
}
public string GetValue(int index)
{
	if (index < Lines.Count())
	{
		return ((TextField)Lines.Get(index)).GetText();
	}
	else
	{
		return "";
	}
}
public void SetCurrentValue(string value)
{
	this.SetValue(currentIndex, value);
}
/// <summary>
/// Writing past the end grows the list first. On an empty list, SetValue(3, "x") calls
/// EnsureCount(4), which adds four blank fields, and then assigns "x" to the one at index 3.
/// </summary>
public void SetValue(int index, string value)
{
	if (!(index < Lines.Count()))
	{
		EnsureCount(index + 1);
	}
	((TextField)Lines.Get(index)).AssignValue(value);
}
/// <summary>
/// Truncates when count is smaller than the current size. Otherwise it appends blank LinkToTxnID
/// fields until the size equals count.
/// </summary>
public void EnsureCount(int count)
{
	
	if (count < Lines.Count())
	{
		Lines.Truncate(count);
		return;
	}
	while (Lines.Count() < count)
	{
		TextField field = new TextField((object)GetOwner(),"","LinkToTxnID","LinkToTxnID",this.GetReturnMode(),this.GetDefaultMode(),base.Subscriptions()); 
		Lines.Add((object)field);
	}
}
public int GetIndex()
{
	return currentIndex;
}
public void SetIndex(int index)
{
	currentIndex = index;
}
public int Count()
{
	return Lines.Count();
}
}
internal sealed   class LineItemList2
	: LineGroupBase
{public LineItemList2(object owner,string fieldName,string prefix,string name,string tag,string typeKey,int returnMode,int defaultMode,int subscriptions) : base(owner,prefix,name,tag,typeKey,returnMode,defaultMode,subscriptions)
{
FieldName = fieldName; 
Lines = new NativeList(); 
}
internal override string BuildXml()
{
	if (Lines == null) return "";
	string xml = @"";
	for (int index = 0; index < Lines.Count(); index++)
	{
		ReferenceField field = (ReferenceField)Lines.ItemAt(index);
		if (!field.IsEmpty())
		{
			continue;
		}
		field.CurrentOperation = CurrentOperation;
		xml += field.BuildXml();
	}
	return xml;
}
/// <summary>
/// Unlike the other lists, Lines is always created in the constructor, so no null check is made
/// here. The whole xml string is handed to the new field's SetValue without extracting a tag body.
/// </summary>
public override void AddLine(string xml)
{
ReferenceField field = new ReferenceField(GetOwner(),"",this.TypeKey,this.TypeKey,this.GetReturnMode(),this.GetDefaultMode(),Subscriptions()); 
field.SetValue(xml); 
Lines.Add((object)field); 
}
public string GetValue(int index)
{
	if (index >= Lines.Count()) return "";
	return ((ReferenceField)Lines.Get(index)).GetListId();
}
public string GetName(int index)
{
	if (index >= Lines.Count()) return "";
	return ((ReferenceField)Lines.Get(index)).GetFullName();
}
public void SetName(int index, string value)
{
	if (!(index < Lines.Count()))
	{
		EnsureCount(index + 1);
	}
	((ReferenceField)Lines.Get(index)).SetListId(value);
}
public void SetValue(int index, string value)
{
	if (!(index < Lines.Count()))
	{
		EnsureCount(index + 1);
	}
	((ReferenceField)Lines.Get(index)).SetFullName(value);
}
/// <summary>
/// Grows or shrinks to count. New entries use ElementTag, while AddLine builds its entries from
/// TypeKey.
/// </summary>
public void EnsureCount(int count)
{
	
	if (count < Lines.Count())
	{
		Lines.Truncate(count);
		return;
	}
	while (Lines.Count() < count)
	{
		ReferenceField field = new ReferenceField(GetOwner(),"",ElementTag,ElementTag,this.GetReturnMode(),this.GetDefaultMode(),Subscriptions()); 
		Lines.Add((object)field);
	}
}
public int Count()
{
	return Lines.Count();
}
}
internal sealed   class ContactFieldGroup
	: FieldKinds
{
internal
  TextField idField;
internal
  TextField typeField;
internal
  TextField numberField;
internal
  TextField textField;
internal
  TextField prefixField;
internal ContactFieldGroup(TextField id,TextField prefix,TextField type,TextField number,TextField text)
{
idField = id;
typeField = type;
numberField = number;
textField = text;
prefixField = prefix;
}
/// <summary>
/// A non-empty ID wins outright. Otherwise the non-empty prefix, type and number parts are joined
/// with a space after each, and the text part is appended. For example, prefix "A", type "", number
/// "7" and text "x" give "A 7 x"; with an empty text the result is "A 7 ".
/// </summary>
internal   string   BuildFullValue()
{
string full;
if (!idField.GetText().Equals("")) return idField.GetText();
full = ""; 
if (!prefixField.GetText().Equals("")) full = full + prefixField.GetText() + " ";
if (!typeField.GetText().Equals("")) full = full + typeField.GetText() + " ";
if (!numberField.GetText().Equals("")) full = full + numberField.GetText() + " ";
full += textField.GetText(); 
return full;
}
/// <summary>
/// Null or empty input blanks all five fields. Otherwise the parser's full name, prefix, first,
/// middle and last parts go to the ID, prefix, type, number and text fields in that order.
/// Afterwards an empty ID, together with a type level other than 0, sets level 2 on the four non-ID
/// fields. A non-empty ID sets level 1. In any other case the levels stay as they were.
/// </summary>
internal   void   ParseFrom(string value)
{
ValueParser parser = new ValueParser();
if (value == null || value.Length == 0)
{
idField.AssignValue("");
prefixField.AssignValue("");
typeField.AssignValue("");
numberField.AssignValue("");
textField.AssignValue("");
}
else
{
bool parsed = parser.Parse(value);
idField.AssignValue(parser.GetFullName());
prefixField.AssignValue(parser.GetPrefix());
typeField.AssignValue(parser.GetFirstName());
numberField.AssignValue(parser.GetMiddleName());
textField.AssignValue(parser.GetLastName());
}
if (idField.IsEmpty() && typeField.GetLevel() != 0) SetLevel(2);
else if (!idField.IsEmpty()) SetLevel(1);}
/// <summary>
/// All five fields are marked included before parsing, so every one of them takes part in output
/// even if parsing leaves it blank.
/// </summary>
internal   void   ClearAndParse(string value)
{
idField.SetIncluded(true);
typeField.SetIncluded(true);
numberField.SetIncluded(true);
textField.SetIncluded(true);
prefixField.SetIncluded(true);
ParseFrom(value);
}
/// <summary>
/// Leaves idField's level untouched; SetLevelAndId covers all five fields.
/// </summary>
public   void   SetLevel(int level)
{
typeField.SetLevel(level);
numberField.SetLevel(level);
textField.SetLevel(level);
prefixField.SetLevel(level);
}
public   void   SetLevelAndId(int level)
{
SetLevel(level);
idField.SetLevel(level);
}
}
}
