/*
 * Parses and writes XML entity references, runs XPath queries over a DOM node, keeps named XPath
 * variables, orders attributes, and defines a notation node, a few string-holder records and four
 * XML exception types. An entity reference reads '&name;' or '&#...;' from the document's shared
 * parser and stores a name, decimal digits or '$'-prefixed hex digits. On save it either writes
 * that escaped form back or expands it, depending on the method and on whether its parent is an
 * attribute. An XPath query has tab, CR and LF turned into spaces outside quoted literals, is
 * parsed into a tree, and is then evaluated against a one-node context list. The namespace map and
 * variable map given to ProcessQuery stay in fields that FindNamespace and GetVariableValue read,
 * and the variable map disposes its values when they are replaced, deleted or cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using SBUtils;
using SBXMLDefs;
using SBStrUtils;

namespace SBXMLCore
{
/// <summary>
/// DOM node for one '&amp;...;' reference, reporting node type 5, the DOM code for entity
/// references. Parsing fills fNodeValue, and saving reads it back to either rebuild the reference
/// or expand it.
/// </summary>
public class TElXMLDOMEntityReference : TElXMLDOMNode
{
	/// <summary>
	/// Returned as the local name; the constructor and Destroy are the only members here that touch
	/// it.
	/// </summary>
	protected internal string fNodeName;
	/// <summary>
	/// Text between '&amp;' and ';' without the '#': an entity name such as "amp", decimal digits
	/// such as "65", or "$" followed by hex digits.
	/// </summary>
	protected internal string fNodeValue;
	protected internal override int GetNodeType()
	{
		int Result = 5;
		return Result;
	}
	
	protected internal override string GetLocalName()
	{
		string Result = fNodeName;
		return Result;
	}
	
	protected internal override string GetNodeValue()
	{
		string Result = fNodeValue;
		return Result;
	}
	
	protected internal override void SetNodeValue(string aValue)
	{
		fNodeValue = aValue;
	}
	
	/// <summary>
	/// Both strings start as the shared empty XML string, so an unparsed reference has an empty
	/// name and value.
	/// </summary>
	protected internal TElXMLDOMEntityReference(TElXMLDOMDocument aOwner) : base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
	}
	
	/// <summary>
	/// Returns true only when the input starts with '&amp;'. Malformed references are reported
	/// through RaiseExc, and fLenInStream is set on both the true and the false path.
	/// </summary>
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		TElXMLDOMEntityReference Self = this;
		bool Result = false;
		if (aReload)
		{
			// On reload the parser is moved back to where this node started, and NextChar is
			// called before reading resumes; on a first read the current position is recorded so a
			// later reload can return here.
			Self.Parser().sPos = fPosInStream;
			Self.Parser().NextChar();
		}
		else
			fPosInStream = (int) Self.Parser().LastPos;
		if (Self.Parser().CheckFor(new string('&', 1), false))
		{
			// After '&#' a following 'x' selects the hex form. For example "&#x20;" is stored as
			// "$20" and "&#32;" as "32", so the save code can tell the two forms apart.
			if (Self.Parser().CheckFor(new string('#', 1), false))
			{
				// parse custom character entities like '#x6f4c'
				if (Self.Parser().CheckFor("x", false))
					fNodeValue = "$" + Self.Parser().GetWhile(8192);
				else
					fNodeValue = Self.Parser().GetWhile(4096);
				// A decimal reference with no digits, such as "&#;", stops here with an error.
				if (SBStrUtils.__Global.Length(fNodeValue) < 1)
					Self.Parser().RaiseExc("TElXMLDOMEntityReference: entity is empty");
			}
			else
			{
				// A named reference stores only its name, so "&lt;" leaves "lt" in fNodeValue.
				if (!(Self.Parser().GetNMtok(ref fNodeValue)))
					Self.Parser().RaiseExc("TElXMLDOMEntityReference: entity name expected");
			}
			// The reference must end with ';', otherwise parsing reports through ExpectString.
			Self.Parser().ExpectString(new string(';', 1));
			Result = true;
		}
		// Stored length is the distance from the recorded start to the parser's last position,
		// counted whether or not a reference was found.
		fLenInStream = (int) (Self.Parser().LastPos - fPosInStream);
		return Result;
	}
	
	/// <summary>
	/// Methods 0 and 5 write the reference back in escaped form. Every other method writes the
	/// expanded character or a fixed escape, chosen by code point and by whether the parent node is
	/// an attribute.
	/// </summary>
	protected internal override void InternalSaveToStream(short aMethod)
	{
		TElXMLDOMEntityReference Self = this;
		string S;
		int CharCode;

		S = "";
		try
		{
			if ((aMethod == 0) || (aMethod == 5))
			{
				// A value that StrToIntDef reads as a non-negative number becomes a character
				// reference; anything else is a name and is written as is, so "amp" gives "&amp;".
				if (SBStrUtils.__Global.StrToIntDef(fNodeValue, - 1) >= 0)
				{
					// The "$" marker added while parsing turns the reference back into hex form,
					// so "$41" is written as "&#x41;".
					if (fNodeValue[0] == '$')
					{
						S = "#x" + SBStrUtils.__Global.StringSubstring(fNodeValue, 1, SBStrUtils.__Global.Length(fNodeValue) - 1);
					}
					else
					{
						// Decimal values keep their digits, so "65" is written as "&#65;".
						S = "#" + fNodeValue;
					}
				}
				else
					S = fNodeValue;
				// All three pieces are written one after another, so the output always has the
				// form '&', body, ';'.
				Self.Parser().Write('&');
				Self.Parser().Write(S);
				Self.Parser().Write(';');
				return ;
			}
			else
			{
				// A value of -1 here means the stored text is a name rather than a number.
				CharCode = SBStrUtils.__Global.StrToIntDef(fNodeValue, - 1);
				if (CharCode >= 0)
				{
					// A line feed in an attribute is kept as "&#xA;", because XML attribute value
					// normalization would turn a literal newline into a space on the next read; in
					// element text it is written literally.
					if (CharCode == 10)
					{
						if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
						{
							S = "&#xA;";
						}
						else
						{
							S = "\n";
						}
					}
					else
					{
						// Tab follows the same rule as line feed: "&#x9;" inside attributes, a
						// literal tab in text.
						if (CharCode == 9)
						{
							if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
							{
								S = "&#x9;";
							}
							else
							{
								S = "\t";
							}
						}
						else
						{
							// Everything below 32 other than tab and LF reaches this branch,
							// including CR in both contexts.
							if (CharCode < 32)
							{
								// Other control characters are always written as uppercase hex
								// references. For example, code 13 becomes "&#xD;".
								S = "&#x" + SBUtils.__Global.IntToHex(CharCode, 0).ToUpper(CultureInfo.InvariantCulture) + (";");
							}
							else
							{
								// '&' and '<' must be escaped in both text and attribute values,
								// so codes 38 and 60 never depend on the parent.
								if (CharCode == 38)
								{
									S = "&amp;";
								}
								else
								{
									if (CharCode == 60)
									{
										S = "&lt;";
									}
									else
									{
										// A double quote is escaped only inside an attribute; in
										// text "&#34;" is written as a plain '"'.
										if (CharCode == 34)
										{
											if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
											{
												S = "&quot;";
											}
											else
											{
												S = "\"";
											}
										}
										else
										{
											// '>' is the reverse of the quote case: literal inside
											// an attribute, "&gt;" in text, so "&#62;" in element
											// text writes "&gt;".
											if (CharCode == 62)
											{
												if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
												{
													S = ">";
												}
												else
												{
													S = "&gt;";
												}
											}
											else
											{
												// Any other code is emitted as one UTF-16 unit. A
												// value above 0xFFFF becomes a surrogate pair.
												if ((CharCode > 0xFFFF) && (CharCode <= 0x10FFFF))
													S = char.ConvertFromUtf32(CharCode);
												else
													S = new string((char) (short) CharCode, 1);
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// The five predefined names follow the same context rules as their numeric
					// codes; "apos" always becomes a literal apostrophe.
					if (fNodeValue == "apos")
					{
						S = "\'";
					}
					else
					{
						// "amp" and "lt" are written back unchanged as "&amp;" and "&lt;".
						if ((fNodeValue == "amp") || (fNodeValue == "lt"))
						{
							S = "&" + fNodeValue + (";");
						}
						else
						{
							// "quot" is escaped only when the parent is an attribute.
							if (fNodeValue == "quot")
							{
								if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
								{
									S = "&quot;";
								}
								else
								{
									S = "\"";
								}
							}
							else
							{
								// "gt" is written as '>' in an attribute and as "&gt;" in text.
								if (fNodeValue == "gt")
								{
									if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
									{
										S = ">";
									}
									else
									{
										S = "&gt;";
									}
								}
								else
								{
									// Any other name is resolved by the owner document, and
									// whatever text it returns is written as is.
									S = fOwnerDocument.LookupEntityByRef(fNodeValue);
								}
							}
						}
					}
				}
				// The expanded branch writes one string; the escaped branch has already returned.
				Self.Parser().Write(S);
			}
		}
		finally
		{
			// The finally block also runs after the early return in the escaped branch, so S is
			// released on every path.
			SBUtils.__Global.ReleaseString(ref S);
		}
	}
	
	/// <summary>
	/// Releases both strings before the base class tears down the node.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeName);
		SBUtils.__Global.ReleaseString(ref fNodeValue);
		base.Destroy();
	}
	
	/// <summary>
	/// Deep has no effect because a reference holds no children here. Only fNodeValue is copied, so
	/// the clone's fNodeName is the constructor's empty value and the clone belongs to aCloneOwner.
	/// </summary>
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode Result = default(TElXMLDOMNode);
		Result = new TElXMLDOMEntityReference(aCloneOwner);
		(Result as TElXMLDOMEntityReference).fNodeValue = this.fNodeValue;
		return Result;
	}
	
}

}

namespace SBXMLPath
{
/// <summary>
/// Evaluates XPath queries against a DOM node. The maps given to ProcessQuery stay in fields after
/// it returns, until the next query or Destroy replaces them.
/// </summary>
public class TElXPath : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// May be null; both FindNamespace overloads then skip the map.
	/// </summary>
	protected internal SBXMLCore.TElXMLNamespaceMap m_NSList;
	/// <summary>
	/// May be null, in which case GetVariableValue always returns null.
	/// </summary>
	protected internal TElXMLVarMap m_VarMap;
	/// <summary>
	/// Backing delegate for OnCustomFunction, built with Delegate.Combine and Delegate.Remove.
	/// </summary>
	protected internal TSBXPathCustomFunctionEvent FOnCustomFunction;
	/// <summary>
	/// Returns "" when no namespace map is set; otherwise whatever the map returns for the prefix.
	/// </summary>
	protected internal string FindNamespace(string sNodeTestNamePrefix)
	{
		string Result = "";
		if (m_NSList != null)
		{
			Result = m_NSList.FindNamespace(sNodeTestNamePrefix);
		}
		return Result;
	}
	
	/// <summary>
	/// Checks the map first and, only if that gives "", looks at the xmlns: declarations on
	/// LookInNode itself when it is an element (node type 1). For example, prefix "ds" with
	/// attribute xmlns:ds="urn:x" on that element yields "urn:x"; ancestors are not searched.
	/// </summary>
	protected internal string FindNamespace(string sNodeTestNamePrefix, SBXMLCore.TElXMLDOMNode LookInNode)
	{
		SBXMLCore.TElXMLDOMElement Element;
		SBXMLCore.TElXMLDOMNode Attribute;
		int i;
		string Result = "";
		if (m_NSList != null)
		{
			Result = m_NSList.FindNamespace(sNodeTestNamePrefix);
		}
		if ((Result == "") && ((LookInNode != null) && (LookInNode.NodeType == 1)))
		{
			Element = LookInNode as SBXMLCore.TElXMLDOMElement;
			{
				// Loop idiom used throughout: stop is Count - 1, and the do-while runs only when
				// stop is at least 0, so an empty collection skips the body.
				int stop = Element.Attributes.Count - 1;
				i = 0;
				if (i <= stop)
					do
					{
						Attribute = Element.Attributes[i];
						// The first matching declaration wins and the loop stops there.
						if ((Attribute.Prefix == "xmlns") && (Attribute.LocalName == sNodeTestNamePrefix))
						{
							Result = Attribute.NodeValue;
							break;
						}
						i++;
					}
					while ((stop - i) >= 0x0);
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Returns the stored object itself, not a copy, or null when there is no map or no variable of
	/// that name.
	/// </summary>
	protected internal object GetVariableValue(string VarName)
	{
		object Result = null;
		if (m_VarMap != null)
		{
			Result = m_VarMap.GetValue(VarName);
		}
		return Result;
	}
	
	/// <summary>
	/// Only drops the references; the namespace and variable maps belong to the caller and are not
	/// disposed here.
	/// </summary>
	public override void Destroy()
	{
		m_NSList = null;
		m_VarMap = null;
		base.Destroy();
	}
	
	/// <summary>
	/// Parses the query, evaluates it from Node, and appends the resulting nodes to List, which is
	/// added to rather than cleared. If parsing yields no tree, nothing is added.
	/// </summary>
	public void ProcessQuery(string XPathQuery, SBXMLCore.TElXMLNodeSet List, SBXMLCore.TElXMLDOMNode Node, SBXMLCore.TElXMLNamespaceMap NSList, TElXMLVarMap VarMap = null)
	{
		m_NSList = NSList;
		m_VarMap = VarMap;
		TElXPathNode Tree;
		SBLists.ArrayList Result = null;
		SBXMLCore.TElXMLDOMNode ResultNode;
		int i;
		Tree = ParseQuery(XPathQuery);
		if (Tree != null)
		{
			Result = EvaluateQuery(Tree, Node);
		}
		if (Result != null)
		{
			{
				int stop = Result.Count - 1;
				i = 0;
				if (i <= stop)
					do
					{
						ResultNode = (SBXMLCore.TElXMLDOMNode) Result[i];
						// Compound text results are not added directly; each one passes its
						// content to List through AppendTo.
						if (ResultNode.NodeType == 65539)
						{
							// node with type ntXPathCompound
							(ResultNode as TElXPathCompoundTextNode).AppendTo(List);
						}
						else
						{
							List.Add(ResultNode);
						}
						i++;
					}
					while ((stop - i) >= 0x0);
			}
		}
		// FreeAndNil takes an object by ref, so the typed list goes through TempObj and back; this
		// releases the temporary result list after its nodes have been handed to List.
		object TempObj = Result;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		Result = (SBLists.ArrayList) TempObj;
		// The parsed tree is destroyed once evaluation and copying are done.
		TElXPathNode.DestroyNode(Tree);
	}
	
	/// <summary>
	/// Handlers are combined into FOnCustomFunction; removing a handler that was never added leaves
	/// the delegate unchanged.
	/// </summary>
	public event TSBXPathCustomFunctionEvent OnCustomFunction
	{
		add
		{
			FOnCustomFunction = System.Delegate.Combine(FOnCustomFunction, value) as TSBXPathCustomFunctionEvent;
		}
		remove
		{
			FOnCustomFunction = System.Delegate.Remove(FOnCustomFunction, value) as TSBXPathCustomFunctionEvent;
		}
	}
	
	public TElXPath() : base()
	{
	}
	
	internal TElXPathNode ParseQuery(string XPathQuery)
	{
		int i;
		int SQuote;
		int DQuote;
		TElXPathNode Result = null;

		// Each holds the index of the quote that opened the current literal, or -1 when none is
		// open; a double quote inside a single-quoted literal does not close it, and the reverse
		// also holds.
		SQuote = - 1;
		DQuote = - 1;
		{
			int stop = __Global.ElLength(XPathQuery) - 1;
			i = 0;
			if (i <= stop)
				do
				{
					if (SQuote != - 1)
					{
						// Цикл по строке запроса в поисках завершающей кавычки единичных кавычек
						if (XPathQuery[i] == '\'')
						{
							SQuote = - 1;
						}
					}
					else
					{
						if (DQuote != - 1)
						{
							// Цикл по строке запроса в поисках завершающей кавычки двойных кавычек
							if (XPathQuery[i] == '"')
							{
								DQuote = - 1;
							}
						}
						else
						{
							if (XPathQuery[i] == '\'')
							{
								SQuote = i;
							}
							else
							{
								if (XPathQuery[i] == '"')
								{
									DQuote = i;
								}
								else
								{
									// XElSetChar updates only this method's copy of the query
									// string, because the parameter is passed by value.
									if (((XPathQuery[i] == '\t') || (XPathQuery[i] == '\r')) || (XPathQuery[i] == '\n'))
										__Global.XElSetChar(ref XPathQuery, i, ' ');
								}
							}
						}
					}
					i++;
				}
				while ((stop - i) >= 0x0);
		}
		try
		{
			Result = TElUnionExprNode.CreateNode(XPathQuery, this);
		}
		catch (System.Exception E)
		{
			// When the default handler returns true the exception is rethrown with its stack;
			// otherwise Result stays null and ProcessQuery adds nothing to its list.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
			{
				throw;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Wraps the context node in a one-element list for GetResultList; the returned list belongs to
	/// the caller, and ProcessQuery frees it.
	/// </summary>
	internal SBLists.ArrayList EvaluateQuery(TElXPathNode XPathTree, SBXMLCore.TElXMLDOMNode ContextNode)
	{
		SBLists.ArrayList ContextList = default(SBLists.ArrayList);
		SBLists.ArrayList Result = default(SBLists.ArrayList);

		ContextList = new SBLists.ArrayList();
		try
		{
			ContextList.Add(ContextNode);
			Result = XPathTree.GetResultList(ContextList);
			return Result;
		}
		finally
		{
			// The context list is freed even when GetResultList throws.
			object TempObj = ContextList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			ContextList = (SBLists.ArrayList) TempObj;
		}
	}
	
}

/// <summary>
/// Keeps XPath variables in two parallel lists, where FNames[i] names FValues[i]. Lookups are
/// linear and match names with ordinal, case-sensitive string equality.
/// </summary>
public class TElXMLVarMap : SBBaseClasses.TSBDisposableBase
{
	protected internal SBLists.ArrayList FNames;
	protected internal SBLists.ArrayList FValues;
	public TElXMLVarMap() : base()
	{
		FNames = new SBLists.ArrayList();
		FValues = new SBLists.ArrayList();
	}
	
	public override void Destroy()
	{
		TElXMLVarMap Self = this;
		Self.Clear();
		object TempObj = FNames;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FNames = (SBLists.ArrayList) TempObj;
		TempObj = FValues;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FValues = (SBLists.ArrayList) TempObj;
		base.Destroy();
	}
	
	public void Add(string VarName, object Value)
	{
		// Only node sets, booleans, numbers and strings are accepted; null or any other type
		// throws EElXMLPathError.
		if ((Value == null) || (!(Value is SBXMLCore.TElXMLNodeSet) && !(Value is TElBoolean) && !(Value is TElNumber) && !(Value is TElString)))
			throw new SBXMLDefs.EElXMLPathError(725083, "Incorrect value");
		int i;
		// Вначале ищем, уже есть ли такое имя в списке
		int stop = FNames.Count - 1;
		i = 0;
		if (i <= stop)
			do
			{
				// Names stay unique because a repeated name overwrites the value in place instead
				// of adding a second entry.
				if (((string) FNames[i]) == VarName)
				{
					// есть такая переменная, перезаписываем значение
					if (FValues[i] is System.IDisposable)
						((System.IDisposable) FValues[i]).Dispose();
					// Any old value that implements IDisposable has already been disposed; values
					// handed to Add belong to the map from then on.
					FValues[i] = Value;
					return;
				}
				i++;
			}
			while ((stop - i) >= 0x0);
		// не нашли такую переменную, добавляем в список
		FNames.Add(VarName);
		// Both lists grow together, which keeps their indices aligned.
		FValues.Add(Value);
	}
	
	/// <summary>
	/// Stores the given node set itself, not a copy.
	/// </summary>
	public void AddNodeList(string VarName, SBXMLCore.TElXMLNodeSet Value)
	{
		TElXMLVarMap Self = this;
		Self.Add(VarName, Value);
	}
	
	/// <summary>
	/// Wraps the value in a new TElBoolean marked as not NaN before storing it.
	/// </summary>
	public void AddBoolean(string VarName, bool Value)
	{
		TElXMLVarMap Self = this;
		TElBoolean TmpBool = new TElBoolean();
		TmpBool.m_bValue = Value;
		TmpBool.m_bIsNaN = false;
		Self.Add(VarName, TmpBool);
	}
	
	/// <summary>
	/// Stores the double through SetReal on a new TElNumber marked as not NaN.
	/// </summary>
	public void AddNumber(string VarName, double Value)
	{
		TElXMLVarMap Self = this;
		TElNumber TmpNum = new TElNumber();
		TmpNum.SetReal(Value);
		TmpNum.m_bIsNaN = false;
		Self.Add(VarName, TmpNum);
	}
	
	/// <summary>
	/// Wraps the string in a new TElString marked as not NaN.
	/// </summary>
	public void AddString(string VarName, string Value)
	{
		TElXMLVarMap Self = this;
		TElString TmpStr = new TElString();
		TmpStr.m_sValue = Value;
		TmpStr.m_bIsNaN = false;
		Self.Add(VarName, TmpStr);
	}
	
	public void Clear()
	{
		int i;
		// Вначале освобождаем отдельные значения, хранящиеся в списке.
		int stop = FValues.Count - 1;
		i = 0;
		if (i <= stop)
			do
			{
				// Each value is disposed and its slot nulled before the lists are emptied, so no
				// disposed object stays reachable through the map.
				if (FValues[i] is System.IDisposable)
					((System.IDisposable) FValues[i]).Dispose();
				FValues[i] = null;
				i++;
			}
			while ((stop - i) >= 0x0);
		FValues.Clear();
		FNames.Clear();
	}
	
	/// <summary>
	/// Removes the first entry with this name, disposing its value; an unknown name does nothing.
	/// </summary>
	public void Delete(string VarName)
	{
		int i;
		int stop = FNames.Count - 1;
		i = 0;
		if (i <= stop)
			do
			{
				if (((string) FNames[i]) == VarName)
				{
					if (FValues[i] is System.IDisposable)
						((System.IDisposable) FValues[i]).Dispose();
					// Both lists drop the same index, so later entries shift together and stay
					// paired.
					FValues.RemoveAt(i);
					FNames.RemoveAt(i);
					break;
				}
				i++;
			}
			while ((stop - i) >= 0x0);
	}
	
	/// <summary>
	/// Returns the stored object itself, or null when the name is absent.
	/// </summary>
	public object GetValue(string VarName)
	{
		int i;
		object Result = null;
		int stop = FNames.Count - 1;
		i = 0;
		if (i <= stop)
			do
			{
				if (((string) FNames[i]) == VarName)
				{
					Result = FValues[i];
					break;
				}
				i++;
			}
			while ((stop - i) >= 0x0);
		return Result;
	}
	
}

}

namespace SBXMLCore
{
/// <summary>
/// Adds a third string to tRandomData; Destroy releases it, then the base releases the other two.
/// </summary>
internal class tRandomData2 : tRandomData
{
	internal string ThirdValue;
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref ThirdValue);
		base.Destroy();
	}
}

/// <summary>
/// Holds two strings that Destroy releases before base teardown.
/// </summary>
internal class tRandomData : SBBaseClasses.TSBDisposableBase
{
	internal string FirstValue;
	internal string SecondValue;
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FirstValue);
		SBUtils.__Global.ReleaseString(ref SecondValue);
		base.Destroy();
	}
}

/// <summary>
/// Orders attributes: when prefixes differ, an "xmlns" prefix sorts first, otherwise namespace URIs
/// are compared ordinally. When prefixes are equal, or URIs tie, local names decide. Both items
/// must be TElXMLDOMAttr, because 'as' gives null for anything else and reading Prefix would then
/// throw.
/// </summary>
internal class TAttCmp : IComparer
{
	[ExcludeFromCodeCoverage]
	public int Compare(object Item1, object Item2)
	{
		TElXMLDOMAttr a;
		TElXMLDOMAttr b;
		int Result;
		string Na;
		string Nb;

		a = Item1 as TElXMLDOMAttr;
		b = Item2 as TElXMLDOMAttr;
		Na = a.Prefix;
		Nb = b.Prefix;
		try
		{
			// Equal prefixes skip the URI comparison completely, so two "p:" attributes are
			// ordered by local name alone.
			if (Na != Nb)
			{
				// Namespace declarations come first.
				if (Na == "xmlns")
				{
					Result = - 1;
				}
				else
				{
					if (Nb == "xmlns")
					{
						Result = 1;
					}
					else
					{
						// Example: prefixes "a" and "b" bound to the same URI compare as 0 here,
						// so local names "z" and "y" put the "b:y" attribute first.
						Result = string.CompareOrdinal(a.NamespaceURI, b.NamespaceURI);
					}
				}
			}
			else
			{
				Result = 0;
			}
		}
		finally
		{
			// Releasing the prefix copies in finally also covers a throw from the comparison
			// above.
			SBUtils.__Global.ReleaseString(ref Na);
			SBUtils.__Global.ReleaseString(ref Nb);
		}
		if (Result == 0)
		{
			Result = string.CompareOrdinal(a.LocalName, b.LocalName);
		}
		return Result;
	}
	
}

/// <summary>
/// Notation node with DOM node type 12. It holds a name and public and system IDs, but its parse
/// step always returns false and its save step writes nothing.
/// </summary>
public class TElXMLDOMNotation : TElXMLDOMNode
{
	protected internal string fNodeName;
	protected internal string fPublicID;
	protected internal string fSystemID;
	protected internal override int GetNodeType()
	{
		int Result = 12;
		return Result;
	}
	
	protected internal override string GetLocalName()
	{
		string Result = fNodeName;
		return Result;
	}
	
	/// <summary>
	/// Read-only; only the constructor and CloneNode set the backing field.
	/// </summary>
	public string PublicID
	{
		get
		{
			return fPublicID;
		}
	}
	
	public string SystemID
	{
		get
		{
			return fSystemID;
		}
	}
	
	protected internal TElXMLDOMNotation(TElXMLDOMDocument aOwner) : base(aOwner)
	{
		fNodeName = SBXMLDefs.__Global.EmptyXMLString;
		fPublicID = SBXMLDefs.__Global.EmptyXMLString;
		fSystemID = SBXMLDefs.__Global.EmptyXMLString;
	}
	
	protected internal override bool ParseFromStream(short Mode, bool aReload)
	{
		bool Result = false;
		return Result;
	}
	
	protected internal override void InternalSaveToStream(short aMethod)
	{
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref fNodeName);
		SBUtils.__Global.ReleaseString(ref fPublicID);
		SBUtils.__Global.ReleaseString(ref fSystemID);
		base.Destroy();
	}
	
	/// <summary>
	/// Copies all three strings into a new notation owned by aCloneOwner; Deep has no effect.
	/// </summary>
	public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
	{
		TElXMLDOMNode Result = default(TElXMLDOMNode);
		Result = new TElXMLDOMNotation(aCloneOwner);
		((TElXMLDOMNotation) Result).fNodeName = fNodeName;
		((TElXMLDOMNotation) Result).fPublicID = fPublicID;
		((TElXMLDOMNotation) Result).fSystemID = fSystemID;
		return Result;
	}
	
}

/// <summary>
/// Holds two strings and three positions. Destroy releases only the strings, because the integers
/// need no release.
/// </summary>
internal class TPushedData : SBBaseClasses.TSBDisposableBase
{
	internal string Data;
	internal string Marker;
	internal int Pos;
	internal int LastPos;
	internal int StoredPos;
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref Data);
		SBUtils.__Global.ReleaseString(ref Marker);
		base.Destroy();
	}
}

}

namespace SBXMLDefs
{
/// <summary>
/// Adds no members; static members of __Global can also be reached through the name Unit.
/// </summary>
public class Unit : SBXMLDefs.__Global
{
}

/// <summary>
/// Four exception classes follow, each a subclass of EElXMLError with no fields or behavior of its
/// own. Every constructor passes its arguments unchanged to the base overload of the same shape, so
/// callers can catch each kind separately while message handling stays in the base class.
/// </summary>
[SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Design", "CA1067:OverrideObjectEqualsWhenImplementingIEquatable", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2226:OperatorsShouldHaveSymmetricalOverloads", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Performance", "CA1896:DoNotCompareFlagsUsingArithmeticOperators", Justification = "Compatibility.")]
public class EElXMLDecryptionError : EElXMLError
{
	public EElXMLDecryptionError(string AMessage) : base(AMessage) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
	public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLDecryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
	public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLDecryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}
/// <summary>
/// Same constructor set as the type above, so both can be raised with the same argument shapes.
/// </summary>
[SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Design", "CA1067:OverrideObjectEqualsWhenImplementingIEquatable", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2226:OperatorsShouldHaveSymmetricalOverloads", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Performance", "CA1896:DoNotCompareFlagsUsingArithmeticOperators", Justification = "Compatibility.")]
public class EElXMLEncryptionError : EElXMLError
{
	public EElXMLEncryptionError(string AMessage) : base(AMessage) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
	public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
	public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}
/// <summary>
/// Separate type with the same constructor set, so this error can be caught apart from the other
/// EElXMLError subclasses.
/// </summary>
[SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Design", "CA1067:OverrideObjectEqualsWhenImplementingIEquatable", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2226:OperatorsShouldHaveSymmetricalOverloads", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Performance", "CA1896:DoNotCompareFlagsUsingArithmeticOperators", Justification = "Compatibility.")]
public class EElXMLEncryptedDataStructureError : EElXMLError
{
	public EElXMLEncryptedDataStructureError(string AMessage) : base(AMessage) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLEncryptedDataStructureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}
/// <summary>
/// Last of the four subclasses; like the others, it only forwards each constructor to EElXMLError.
/// </summary>
[SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Design", "CA1067:OverrideObjectEqualsWhenImplementingIEquatable", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Usage", "CA2226:OperatorsShouldHaveSymmetricalOverloads", Justification = "Compatibility.")]
[SuppressMessageAttribute("Microsoft.Performance", "CA1896:DoNotCompareFlagsUsingArithmeticOperators", Justification = "Compatibility.")]
public class EElXMLSecurityError : EElXMLError
{
	public EElXMLSecurityError(string AMessage) : base(AMessage) {}
	public EElXMLSecurityError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
	public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
	public EElXMLSecurityError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
	public EElXMLSecurityError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
	public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}
}
