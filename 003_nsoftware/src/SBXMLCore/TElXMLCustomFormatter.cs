using System;

using SBConstants;
using SBUtils;

using SBBaseClasses;

namespace SBXMLCore 
{
	/// <summary>
	/// A base class for all XML elements and documents' formatters.
	/// </summary>
	public class TElXMLCustomFormatter : TSBDisposableBase
    {
		/// <summary>
		/// The default formatter appends directly; subclasses override these hooks to add layout
		/// such as indentation.
		/// </summary>
		protected internal virtual void InternalAppendElement(TElXMLDOMElement Parent, TElXMLDOMElement Child)
		{
			Parent.AppendChild(Child);
		}

		protected internal virtual TElXMLDOMElement InternalAppendElement(TElXMLDOMElement Parent, TElXMLCustomElement Child, TElXMLDOMDocument Document)
		{ 
			// The child element is serialized with this formatter passed in, so its own children
			// are laid out by the same formatter.
			TElXMLDOMElement result = Child.SaveToXML(Document, this);
			// With a null parent, the element is still built and returned but left unattached, and
			// the caller must place it.
			if (Parent != null && result != null)
				Parent.AppendChild(result);

			return result;
		}

		/// <summary>
		/// ChildTextType is ignored by the default implementation; text is always added in the same
		/// way, whatever the type.
		/// </summary>
		protected internal virtual void InternalAppendElementWithText(TElXMLDOMElement Parent, TElXMLDOMElement Child, string ChildText, short ChildTextType)
		{
			SBXMLUtils.__Global.AddTextToXMLElement(ChildText, Child);
			Parent.AppendChild(Child);
		}
        
		protected internal virtual void InternalAppendText(TElXMLDOMElement Parent, string Text, short TextType)
		{
			// TextType has no effect here either; only overriding formatters can act on it.
			SBXMLUtils.__Global.AddTextToXMLElement(Text, Parent);
		}

		protected internal virtual void InternalInsertBefore(TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLDOMElement Child)
		{
			Parent.InsertBefore(Child, ChildRef);
		}

		protected internal virtual TElXMLDOMElement InternalInsertBefore(TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLCustomElement Child, TElXMLDOMDocument Document)
		{ 
			// As with appending, a null parent or a null result means nothing is inserted, but the
			// result is still returned.
			TElXMLDOMElement result = Child.SaveToXML(Document, this);
			if (Parent != null && result != null)
				Parent.InsertBefore(result, ChildRef);

			return result;
		}

		/// <summary>
		/// Clear, Push and Pop do nothing by default, so calling them on a plain formatter is
		/// harmless.
		/// </summary>
		protected internal virtual void InternalClear()
		{}

		protected internal virtual void InternalPush(TElXMLDOMElement Element)
		{}

		protected internal virtual void InternalPop()
		{}

		/// <summary>
		/// Appends a XML fragment as a child to a specified element. If no formatter
		/// is passed as a parameter, the current formatter is used, otherwise a
		/// customized representation is formed.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that determines how an XML fragment
		/// should appended to a specified element. If <B>Formatter</B> parameter
		/// is <B>null</B> value, the current formatter is used.
		/// </param>
		/// <param name="Parent">A TElXMLDOMElement class to which a child fragment should be appended.</param>
		/// <param name="Child">A TElXMLDOMElement object representing a XML fragment, appended to a specified element.</param>
		public static void AppendElement(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMElement Child)
		{
			// Without a formatter this does the same as the default InternalAppendElement, so
			// behaviour matches a base formatter.
			if (Formatter != null)
				Formatter.InternalAppendElement(Parent, Child);
			else
				Parent.AppendChild(Child);
		}

		/// <summary>
		/// Appends a XML fragment as a child to a specified element. If no formatter
		/// is passed as a parameter, the current formatter is used, otherwise a
		/// customized representation is formed.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that determines how an XML fragment
		/// should appended to a specified element. If <B>Formatter</B> parameter
		/// is <B>null</B> value, the current formatter is used.
		/// </param>
		/// <param name="Parent">A TElXMLDOMElement class to which a child fragment should be appended.</param>
		/// <param name="Child">A TElXMLCustomElement class representing a XML fragment.</param>
		/// <param name="Document">A TElXMLDOMDocument class to which a child fragment should be appended.</param> 
		public static TElXMLDOMElement AppendElement(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLCustomElement Child, TElXMLDOMDocument Document)
		{ 
			TElXMLDOMElement result;

			if (Formatter != null)
				result = Formatter.InternalAppendElement(Parent, Child, Document);
			else
			{
				// Here Formatter is null, so the child is serialized with no formatter at all, and
				// nested elements are also written without layout.
				result = Child.SaveToXML(Document, Formatter);
				if (Parent != null && result != null)
					Parent.AppendChild(result);
			}

			return result;
		}

		/// <summary>
		/// Appends a XML fragment with text attached as a child to a specified element. If no formatter
		/// is passed as a parameter, the current formatter is used, otherwise a
		/// customized representation is formed.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that determines how an XML fragment
		/// should appended to a specified element. If <B>Formatter</B> parameter
		/// is <B>null</B> value, the current formatter is used.
		/// </param>
		/// <param name="Parent">A TElXMLRDOMElement class to which a child fragment should be appended.</param>
		/// <param name="Child">A TElXMLDOMElement object representing a XML fragment, appended to a specified element.</param>
		/// <param name="ChildText">A String value representing a text, which should be attached to a child fragment.</param>
		/// <param name="ChildTextType">One of the following values: <B>xtpPlainText</B>, <B>xtpEncodedText</B>, or <B>xtpCDATA</B>.</param>
		public static void AppendElementWithText(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMElement Child, string ChildText, short ChildTextType)
		{
			// Parent and Child must both be non-null on this path; unlike the custom-element
			// overloads, there is no null check.
			if (Formatter != null)
				Formatter.InternalAppendElementWithText(Parent, Child, ChildText, ChildTextType);
			else
			{
				// Text is added to the child before the child is attached to the parent.
				SBXMLUtils.__Global.AddTextToXMLElement(ChildText, Child);
				Parent.AppendChild(Child);
			}
		}

		/// <summary>
		/// Appends a text value as a child to a specified element. If no formatter
		/// is passed as a parameter, the current formatter is used, otherwise a
		/// customized representation is formed.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that determines how an XML fragment
		/// should appended to a specified element. If <B>Formatter</B> parameter
		/// is <B>null</B> value, the current formatter is used.
		/// </param>
		/// <param name="Parent">A TElXMLDOMElement class to which a text should be appended.</param>
		/// <param name="Text">A String value representing a text, which should be appended to a specified element.</param>
		/// <param name="TextType">One of the following values: <B>xtpPlainText</B>, <B>xtpEncodedText</B>, or <B>xtpCDATA</B>.</param>
		public static void AppendText(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, string Text, short TextType)
		{
			if (Formatter != null)
				Formatter.InternalAppendText(Parent, Text, TextType);
			else
			{
				// The text type is dropped on this path as well.
				SBXMLUtils.__Global.AddTextToXMLElement(Text, Parent);
			}
		}

		/// <summary>
		/// Appends a XML fragment as a child to a specified node's left sibling. If no formatter
		/// is passed as a parameter, the current formatter is used, otherwise a
		/// customized representation is formed.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that determines how an XML fragment
		/// should inserted to a specified element. If <B>Formatter</B> parameter
		/// is <B>null</B> value, the current formatter is used.
		/// </param>
		/// <param name="Parent">A TElXMLDOMElement class to which a child fragment should be appended.</param>
		/// <param name="ChildRef">A TElXMLDOMNode representing a node before which operation should be done.</param>
		/// <param name="Child">A TElXMLDOMElement object representing an inserted XML fragment.</param>
		public static void InsertBefore(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLDOMElement Child)
		{
			// Passing a null ChildRef leaves placement to the DOM's InsertBefore.
			if (Formatter != null)
				Formatter.InternalInsertBefore(Parent, ChildRef, Child);
			else
				Parent.InsertBefore(Child, ChildRef);
		}

		/// <summary>
		/// Inserts a XML fragment to a specified element to the left of a child sibbling. If no formatter
		/// is passed as a parameter, the current formatter is used, otherwise a
		/// customized representation is formed.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that determines how an XML fragment
		/// should inserted to a specified element. If <B>Formatter</B> parameter
		/// is <B>null</B> value, the current formatter is used.
		/// </param>
		/// <param name="Parent">A TElXMLDOMElement class to which a child fragment should be appened.</param>
		/// <param name="ChildRef">A TElXMLDOMNode representing a child sibling before which operation should be done.</param>
		/// <param name="Child">A TElXMLCustomElement class representing a inserted XML fragment.</param>
		/// <param name="Document">A TElXMLDOMDocument in which operation should be done.</param>
		public static TElXMLDOMElement InsertBefore(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLCustomElement Child, TElXMLDOMDocument Document)
		{
			TElXMLDOMElement result;

			if (Formatter != null)
				result = Formatter.InternalInsertBefore(Parent, ChildRef, Child, Document);
			else
			{
				// As in AppendElement, the child is saved with a null formatter when none is
				// given.
				result = Child.SaveToXML(Document, Formatter); 
				if (Parent != null && result != null)
					Parent.InsertBefore(result, ChildRef);
			}

			return result;
		}

		/// <summary>
		/// Clears all internal structures of the formatter. Used when cleaning up.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that represents the formatter whose internal
		/// structures should be cleared.
		/// </param>
		public static void Clear(TElXMLCustomFormatter Formatter)
		{
			// A null formatter makes Clear, Push and Pop no-ops, so callers need not check for
			// null first.
			if (Formatter != null)
				Formatter.InternalClear();
		}
    
		/// <summary>
		/// Notifies the formatter that subelements should be properly formatted, such as
		/// indented, moved to the new line and other.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that represents the formatter to be notified.
		/// </param>
		/// <param name="Element">The element being formatted.</param>
		public static void Push(TElXMLCustomFormatter Formatter, TElXMLDOMElement Element)
		{
			// Push and Pop should be called in matched pairs around writing an element's children,
			// so that formatters which track depth stay balanced.
			if (Formatter != null)
				Formatter.InternalPush(Element);
		}

		/// <summary>
		/// Notifies the formatter that subelements formatting was done.
		/// </summary>
		/// <param name="Formatter">
		/// A TElXMLCustomFormatter object that represents the formatter to be notified.
		/// </param>
		public static void Pop(TElXMLCustomFormatter Formatter)
		{
			if (Formatter != null)
				Formatter.InternalPop();
		}
	}
}
