/*
 * Builds RSS channel and item elements as a tree of named elements and turns them into XML text,
 * and separately buffers bytes on their way through a crypto transform into another stream.
 * FeedElement is a list of child FeedElements plus a name, a text and an attribute list. Values
 * are addressed by paths such as "title" or "category@domain", and SetValue creates missing
 * children as it goes. RssChannel and RssItem wrap those paths in getters and setters, and output
 * runs WriteTo → WriteStartTag, WriteContent (own text, then every child recursively in the
 * parent's output mode), WriteEndTag. Children named "image/..." or "textInput/..." are skipped by
 * that generic path and come out only through WriteImage and WriteTextInput. BufferedCryptoStream
 * fills a fixed buffer, transforms full buffers as blocks and the rest as a final block on flush.
 */
using System;

using System.Globalization;
using Buffers;
using System.Security.Cryptography;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace TlsHandshake {
	/// <summary>
	/// The channel element, named "channel". In its field paths a "/" marks a child that LoadFrom
	/// renamed because it sat under an image or textinput parent, and "@" selects an attribute of a
	/// child.
	/// </summary>
	internal class RssChannel:FeedElement {
		private const string CategoryTag = "category";
		private const string CategoryDomainTag = "category@domain";
		private const string CopyrightTag = "copyright";
		private const string DescriptionTag = "description";
		private const string DocsTag = "docs";
		private const string GeneratorTag = "generator";
		private const string ImageDescriptionTag = "image/description";
		private const string ImageHeightTag = "image/height";
		private const string ImageLinkTag = "image/link";
		private const string ImageTitleTag = "image/title";
		private const string ImageUrlTag = "image/url";
		private const string ImageWidthTag = "image/width";
		private const string LanguageTag = "language";
		private const string LastBuildDateTag = "lastBuildDate";
		private const string LinkTag = "link";
		private const string ManagingEditorTag = "managingEditor";
		private const string PubDateTag = "pubDate";
		private const string SkipDaysTag = "skipDays";
		private const string SkipHoursTag = "skipHours";
		private const string TextInputDescriptionTag = "textInput/description";
		private const string TextInputLinkTag = "textInput/link";
		private const string TextInputNameTag = "textInput/name";
		private const string TextInputTitleTag = "textInput/title";
		private const string TitleTag = "title";
		private const string TtlTag = "ttl";
		private const string WebMasterTag = "webMaster";

		/// <summary>
		/// Even with empty strings, the title and description children are still created, because
		/// SetValue adds a child whenever none exists.
		/// </summary>
		public RssChannel ():this ("", "")
		{
		}

		/// <summary>
		/// Reset runs first, so the children are added in the order generator, docs, title,
		/// description. Reset also sets isDirty to false, which is why isDirty is set to true again
		/// afterwards.
		/// </summary>
		public RssChannel(string title, string description):base ("channel", "")
		{
			Reset ();

			isDirty = true;
			SetTitle (title);
			SetDescription (description);
		}

		/// <summary>
		/// The base Reset clears all children, attributes and text but keeps the name "channel".
		/// The two defaults are then added back, so a reset channel still has generator and docs
		/// children.
		/// </summary>
		public override void Reset ()
		{
			base.Reset ();
			SetGenerator ("IPWorks Version 8.0 RSS Component");
			SetDocs ("http://backend.userland.com/rss2");
		}

		public string GetCategory()
		{
			return GetValue (CategoryTag);
		}

		/// <summary>
		/// Reads the "domain" attribute of the category child. It yields "" when either the child
		/// or the attribute is missing.
		/// </summary>
		public string GetCategoryDomain()
		{
			return GetValue (CategoryDomainTag);
		}

		public string GetCopyright()
		{
			return GetValue (CopyrightTag);
		}

		public string GetDescription()
		{
			return GetValue (DescriptionTag);
		}

		public string GetDocs()
		{
			return GetValue (DocsTag);
		}

		public string GetGenerator()
		{
			return GetValue (GeneratorTag);
		}

		public string GetImageDescription()
		{
			// The image and textInput getters and setters use children literally named "image/..."
			// or "textInput/...". The generic writer skips those children, so their values reach
			// the output only through WriteImage and WriteTextInput.
			return GetValue (ImageDescriptionTag);
		}

		public string GetImageHeight()
		{
			return GetValue (ImageHeightTag);
		}

		public string GetImageLink()
		{
			return GetValue (ImageLinkTag);
		}

		public string GetImageTitle()
		{
			return GetValue (ImageTitleTag);
		}

		public string GetImageUrl()
		{
			return GetValue (ImageUrlTag);
		}

		public string GetImageWidth()
		{
			return GetValue (ImageWidthTag);
		}

		public string GetLanguage()
		{
			return GetValue (LanguageTag);
		}

		public string GetLastBuildDate()
		{
			return GetValue (LastBuildDateTag);
		}

		public string GetLink()
		{
			return GetValue (LinkTag);
		}

		public string GetManagingEditor()
		{
			return GetValue (ManagingEditorTag);
		}

		public string GetPubDate()
		{
			return GetValue (PubDateTag);
		}

		public string GetSkipDays()
		{
			return GetValue (SkipDaysTag);
		}

		public string GetSkipHours()
		{
			return GetValue (SkipHoursTag);
		}

		public string GetTextInputDescription()
		{
			return GetValue (TextInputDescriptionTag);
		}

		public string GetTextInputLink()
		{
			return GetValue (TextInputLinkTag);
		}

		public string GetTextInputName()
		{
			return GetValue (TextInputNameTag);
		}

		public string GetTextInputTitle()
		{
			return GetValue (TextInputTitleTag);
		}

		public string GetTitle()
		{
			return GetValue (TitleTag);
		}

		public string GetTtl()
		{
			return GetValue (TtlTag);
		}

		public string GetWebMaster()
		{
			return GetValue (WebMasterTag);
		}

		public void SetCategory (string value)
		{
			SetValue (CategoryTag, value);
		}

		public void SetCategoryDomain (string value)
		{
			SetValue (CategoryDomainTag, value);
		}

		public void SetCopyright (string value)
		{
			SetValue (CopyrightTag, value);
		}

		public void SetDescription (string value)
		{
			SetValue (DescriptionTag, value);
		}

		public void SetDocs (string value)
		{
			SetValue (DocsTag, value);
		}

		public void SetGenerator (string value)
		{
			SetValue (GeneratorTag, value);
		}

		public void SetImageDescription (string value)
		{
			SetValue (ImageDescriptionTag, value);
		}

		public void SetImageHeight (string value)
		{
			SetValue (ImageHeightTag, value);
		}

		public void SetImageLink (string value)
		{
			SetValue (ImageLinkTag, value);
		}

		public void SetImageTitle (string value)
		{
			SetValue (ImageTitleTag, value);
		}

		public void SetImageUrl (string value)
		{
			SetValue (ImageUrlTag, value);
		}

		public void SetImageWidth (string value)
		{
			SetValue (ImageWidthTag, value);
		}

		public void SetLanguage (string value)
		{
			SetValue (LanguageTag, value);
		}

		public void SetLastBuildDate (string value)
		{
			SetValue (LastBuildDateTag, value);
		}

		public void SetLink (string value)
		{
			SetValue (LinkTag, value);
		}

		public void SetManagingEditor (string value)
		{
			SetValue (ManagingEditorTag, value);
		}

		public void SetPubDate (string value)
		{
			SetValue (PubDateTag, value);
		}

		public void SetSkipDays (string value)
		{
			SetValue (SkipDaysTag, value);
		}

		public void SetSkipHours (string value)
		{
			SetValue (SkipHoursTag, value);
		}

		public void SetTextInputDescription (string value)
		{
			SetValue (TextInputDescriptionTag, value);
		}

		public void SetTextInputLink (string value)
		{
			SetValue (TextInputLinkTag, value);
		}

		public void SetTextInputName (string value)
		{
			SetValue (TextInputNameTag, value);
		}

		public void SetTextInputTitle (string value)
		{
			SetValue (TextInputTitleTag, value);
		}

		public void SetTitle (string value)
		{
			SetValue (TitleTag, value);
		}

		public void SetTtl (string value)
		{
			SetValue (TtlTag, value);
		}

		public void SetWebMaster (string value)
		{
			SetValue (WebMasterTag, value);
		}

		/// <summary>
		/// Writes nothing unless the title, url and link are all non-empty. For example, with title
		/// "Logo", url "" and any link, there is no output at all.
		/// </summary>
		public void WriteImage (CommandBuilder builder)
		{
			if ( GetImageTitle ().Length == 0  ||
				GetImageUrl ().Length == 0  ||
				GetImageLink ().Length == 0 )
				return;

			// These values are escaped like text passed through WriteContent (EscapeText).
			builder._ITH ( "<image>\r\n<title>" + EscapeText ( GetImageTitle () ) + "</title>\r\n" );
			builder._ITH ( "<url>" + EscapeText ( GetImageUrl () ) + "</url>\r\n" );
			builder._ITH ( "<link>" + EscapeText ( GetImageLink () ) + "</link>\r\n" );

			// Description, height and width are optional and written only when non-empty. Height
			// and width go out as stored, without EscapeText.
			if ( GetImageDescription ().Length > 0 )
				builder._ITH ( "<description>" + EscapeText ( GetImageDescription () ) + "</description>\r\n" );

			if ( GetImageHeight ().Length > 0 )
				builder._ITH ( "<height>" + GetImageHeight () + "</height>\r\n" );

			if ( GetImageWidth ().Length > 0 )
				builder._ITH ( "<width>" + GetImageWidth () + "</width>\r\n" );

			builder._ITH ( "</image>\r\n" );
		}

		/// <summary>
		/// All four textInput values must be non-empty, or the block is left out. The element is
		/// written with the lowercase tag "textinput".
		/// </summary>
		public void WriteTextInput (CommandBuilder builder)
		{
			if ( GetTextInputDescription ().Length == 0  ||
				GetTextInputLink().Length == 0  ||
				GetTextInputName ().Length == 0  ||
				GetTextInputTitle ().Length == 0 )
				return;

			builder._ITH ( "<textinput>\r\n<description>" + EscapeText ( GetTextInputDescription () ) + "</description>\r\n" );
			builder._ITH ( "<link>" + EscapeText ( GetTextInputLink () ) + "</link>\r\n" );
			builder._ITH ( "<name>" + EscapeText ( GetTextInputName () ) + "</name>\r\n" );
			builder._ITH ( "<title>" + EscapeText ( GetTextInputTitle () ) + "</title>\r\n</textinput>\r\n" );
		}

		// Same rule as element text: escaped mode (0) escapes, any other mode writes verbatim.
		private string EscapeText (string value)
		{
			return outputMode == 0 ? Escape ( value, false ) : value;
		}

		/// <summary>
		/// The new RssChannel's constructor adds default children, and Clear is called so those are
		/// not kept beside the copied ones. Children that implement ICloneable are cloned; any
		/// others are added to the copy as the same instances.
		/// </summary>
		public override object Clone2 ()
		{
			RssChannel copy = new RssChannel();
			copy.Clear();
			for ( int i = 0; i < _1ld (); i++ ) {
				if (_r (i) is ICloneable)
					copy.Add (((FeedElement)_r (i)).Clone ());
				else
					copy.Add (_r (i));
			}
			return copy;
		}
	}

	/// <summary>
	/// The item element, named "item". It keeps its XML text in xml and rebuilds that text only
	/// while isDirty is set.
	/// </summary>
	internal class RssItem:FeedElement {
		public const string ItemTitleTag = "title";
		public const string ItemDescriptionTag = "description";
		public const string ItemLinkTag = "link";
		public const string AuthorTag = "author";
		public const string CommentsTag = "comments";
		public const string ItemPubDateTag = "pubDate";
		public const string SourceTag = "source";
		public const string SourceUrlTag = "source@url";
		public const string ItemCategoryTag = "category";
		public const string ItemCategoryDomainTag = "category@domain";
		public const string GuidTag = "guid";
		public const string GuidIsPermaLinkTag = "guid@isPermaLink";
		public const string EnclosureLengthTag = "enclosure@length";
		public const string EnclosureTypeTag = "enclosure@type";
		public const string EnclosureUrlTag = "enclosure@url";

		public RssItem ():this ("", "", "")
		{
		}

		public RssItem(string title, string description):this (title, description, "")
		{
		}

		/// <summary>
		/// Holds the item's XML text. It is filled by the reader constructor, by LoadXml or by
		/// GetXml.
		/// </summary>
		private string xml = "";
		/// <summary>
		/// Raw markup appended after the item's content on output. It is never escaped.
		/// </summary>
		private string extraXml = "";
		/// <summary>
		/// Used when no isPermaLink attribute exists yet. Its default is true.
		/// </summary>
		private bool permaLink = true;

		/// <summary>
		/// A new item always starts with title, description and link children, in that order, even
		/// when the values are empty.
		/// </summary>
		public RssItem(string title, string description, string link):base ("item", "")
		{
			isDirty = true;

			SetItemTitle (title);
			SetItemDescription (description);
			SetItemLink (link);
		}

		/// <summary>
		/// Rebuilds the item's text from the parsed node. Each entry of node._dsF becomes an xmlns
		/// declaration, prefixed with ns._8c() when that is non-empty and otherwise as the default
		/// namespace. isDirty stays false here, so GetXml returns this text until a setter changes
		/// the item.
		/// </summary>
		internal RssItem(XmlResponseReader reader, XmlNode node, bool withChildren):base (reader, node, withChildren)
		{
			CommandBuilder builder = new CommandBuilder ( "<item" );
			ObjectList namespaces = node._dsF;
			for ( int i = 0; i < namespaces.Count; i++ ) {
				HeaderEntry ns = (HeaderEntry)namespaces[i];
				if ( ns._8c().Length > 0 )
					builder._ITH ( " xmlns:" + ns._8c() + "=\"" + ns._Irb () + "\"" );
				else
					builder._ITH ( " xmlns=\"" + ns._Irb () + "\"" );
			}
			// The text that reader._nMB returns for node._m2A and node._atd is placed between the
			// item's start and end tags.
			builder._ITH ( ">" + reader._nMB ( node._m2A, node._atd ) + "</item>" );
			xml = builder._DUd ();
		}

		/// <summary>
		/// A dirty item is written out again, and WriteTo then clears isDirty. A newly constructed
		/// item is dirty, so the first call always builds the XML.
		/// </summary>
		public string GetXml ()
		{
			if (isDirty) {
				CommandBuilder builder = new CommandBuilder ();
				WriteTo (builder);
				xml = builder._DUd ();
			}
			return xml;
		}

		/// <summary>
		/// Reset empties the name because it is "item", and LoadFrom then takes the name from the
		/// root node. Passing false keeps the root's own text free of child text; each child node
		/// becomes a FeedElement of its own that carries its children's text. The input is cached
		/// verbatim and isDirty is cleared, so GetXml returns exactly the given text until a setter
		/// is called.
		/// </summary>
		public void LoadXml (string text)
		{
			Reset ();

			XmlResponseReader reader = new XmlResponseReader ( this, new object () );
			reader._o5F (text, true);
			XmlNode root = reader._wDH;
			LoadFrom ( reader, root, false );
			for (XmlNode child = root._b8F (); child != null; child = child._YLF ()) {
				FeedElement element = new FeedElement ( reader, child, true );
				if (element != null )
					Add ( element );
			}
			xml = text;
			isDirty = false;
		}

		public string GetAuthor()
		{
			return GetValue ( AuthorTag );
		}

		public string GetItemCategory ()
		{
			return GetValue ( ItemCategoryTag );
		}

		public string GetItemCategoryDomain ()
		{
			return GetValue ( ItemCategoryDomainTag );
		}

		public string GetComments ()
		{
			return GetValue ( CommentsTag );
		}

		public string GetItemDescription ()
		{
			return GetValue ( ItemDescriptionTag );
		}

		public string GetEnclosureLength ()
		{
			return GetValue ( EnclosureLengthTag );
		}

		public string GetEnclosureType ()
		{
			return GetValue ( EnclosureTypeTag );
		}

		public string GetEnclosureUrl ()
		{
			return GetValue ( EnclosureUrlTag );
		}

		public string GetGuid ()
		{
			return GetValue ( GuidTag );
		}

		/// <summary>
		/// When the attribute is present, only the exact string "true" counts as true ("True" gives
		/// false), and the result is stored in permaLink. When it is absent, the last stored value
		/// is returned, which starts as true.
		/// </summary>
		public bool IsPermaLink ()
		{
			if ( GetValue ( GuidIsPermaLinkTag ).Length > 0 )
				permaLink = GetValue ( GuidIsPermaLinkTag ).Equals ( "true" );
			return permaLink;
		}

		public string GetItemLink ()
		{
			return GetValue ( ItemLinkTag );
		}

		public string GetItemPubDate ()
		{
			return GetValue ( ItemPubDateTag );
		}

		public string GetSource ()
		{
			return GetValue ( SourceTag );
		}

		public string GetSourceUrl ()
		{
			return GetValue ( SourceUrlTag );
		}

		public string GetItemTitle ()
		{
			return GetValue ( ItemTitleTag );
		}

		public void SetAuthor (string value)
		{
			SetValue ( AuthorTag, value );
		}

		public void SetItemCategory (string value)
		{
			SetValue ( ItemCategoryTag, value );
		}

		public void SetItemCategoryDomain (string value)
		{
			SetValue ( ItemCategoryDomainTag, value );
		}

		public void SetComments (string value)
		{
			SetValue ( CommentsTag, value );
		}

		public void SetItemDescription (string value)
		{
			SetValue ( ItemDescriptionTag, value );
		}

		public void SetEnclosureLength (string value)
		{
			SetValue ( EnclosureLengthTag, value );
		}

		public void SetEnclosureType (string value)
		{
			SetValue ( EnclosureTypeTag, value );
		}

		public void SetEnclosureUrl (string value)
		{
			SetValue ( EnclosureUrlTag, value );
		}

		/// <summary>
		/// Setting an empty guid sets the attribute to "" rather than removing it, and IsPermaLink
		/// then falls back to the stored flag. A non-empty guid writes "true" or "false" from
		/// permaLink, so a flag set earlier through SetPermaLink is applied here.
		/// </summary>
		public void SetGuid (string value)
		{
			SetValue ( GuidTag, value );
			if ( value.Length == 0 )
				SetValue ( GuidIsPermaLinkTag, "" );
			else
				SetValue ( GuidIsPermaLinkTag, permaLink ? "true" : "false" );
		}

		/// <summary>
		/// The attribute is written only while a guid exists. Otherwise the flag just waits for a
		/// later SetGuid.
		/// </summary>
		public void SetPermaLink (bool value)
		{
			permaLink = value;
			if ( GetGuid().Length > 0 )
				SetValue ( GuidIsPermaLinkTag, value ? "true" : "false" );
		}

		public void SetItemLink (string value)
		{
			SetValue ( ItemLinkTag, value );
		}

		public void SetItemPubDate (string value)
		{
			SetValue ( ItemPubDateTag, value );
		}

		public void SetSource (string value)
		{
			SetValue ( SourceTag, value );
		}

		public void SetSourceUrl (string value)
		{
			SetValue ( SourceUrlTag, value );
		}

		public void SetItemTitle (string value)
		{
			SetValue ( ItemTitleTag, value );
		}

		/// <summary>
		/// Marks the item dirty so that the next GetXml includes the new markup.
		/// </summary>
		public void SetExtraXml (string value)
		{
			extraXml = value;
			isDirty = true;
		}

		/// <summary>
		/// Copies the children the same way as the channel copy, then extraXml. SetExtraXml leaves
		/// the copy dirty, so its GetXml serializes fresh.
		/// </summary>
		public override object Clone2 ()
		{
			RssItem copy = new RssItem();
			copy.Clear();
			for ( int i = 0; i < _1ld (); i++ ) {
				if (_r (i) is ICloneable)
					copy.Add (((FeedElement)_r (i)).Clone ());
				else
					copy.Add (_r (i));
			}
			copy.SetExtraXml ( extraXml );
			return copy;
		}

		/// <summary>
		/// extraXml goes after the base content and before the end tag that WriteTo writes. It is
		/// not affected by outputMode.
		/// </summary>
		public override void WriteContent (CommandBuilder builder)
		{
			base.WriteContent (builder);
			if ( extraXml.Length > 0 )
				builder._ITH ( extraXml + "\r\n" );
		}
	}

	internal class FeedElement : ObjectList {
		//set to true when the element tree has been changed since it was last written
		internal bool isDirty = false;

		private string name = "";
		private string text = "";
		/// <summary>
		/// The code checks only for 0, so any mode other than 0 writes text verbatim.
		/// </summary>
		public const int EscapedMode = 0;
		public const int RawMode = 1;
		/// <summary>
		/// Defaults to 0, which means escaped. During output each parent passes its mode down to
		/// its children, so the mode of the element being written applies to the whole subtree.
		/// </summary>
		public int outputMode;

		internal ObjectList attributes = new ObjectList();
		internal ObjectList reservedAttributes = new ObjectList();

		/// <summary>
		/// Both arguments are stored as given, and no children or attributes are created.
		/// </summary>
		public FeedElement (string elementName, string elementText)
		{
			name = elementName;
			text = elementText;
		}

		public FeedElement (XmlResponseReader reader, XmlNode node, bool withChildren)
		{
			LoadFrom (reader, node, withChildren);
		}

		//loads the name, attributes and text from a parsed node.
		protected internal void LoadFrom(XmlResponseReader reader, XmlNode node, bool withChildren)
		{
			// The name is set before the parent check, so the prefixing below applies to the
			// node's own name.
			name = node._Zob ();
			XmlNode parent = node._nXG ();
			// Children of image and textinput get a prefixed name so they match the channel's
			// "image/..." and "textInput/..." paths. Both checks ignore case.
			if ( parent != null && parent._Zob ().ToLower(CultureInfo.InvariantCulture).Equals("image") )
				name = "image/" + name;
			else if ( parent != null && parent._Zob ().ToLower(CultureInfo.InvariantCulture).Equals ("textinput") )
				name = "textInput/" + name;
			// Loading replaces the attribute list with node._lsA instead of merging into it.
			attributes = node._lsA;
			XmlNode source = node;
			// 16 is the starting capacity when only the node's own text is read. With children it
			// is node._fSc - node._3tH.
			int capacity = 16;
			if ( withChildren )
				capacity = source._fSc - source._3tH;
			CommandBuilder builder = new CommandBuilder ( capacity );
			builder._ITH ( source._L6h.ToString() );
			// Child nodes are added to text, not to the child list. LoadXml creates child elements
			// separately.
			if ( withChildren )
				for ( XmlNode child = source._b8F (); child != null; child = child._YLF () )
					builder._ITH ( reader._nMB ( child._m2A, child._atd ) );
			text = builder._DUd ();
		}

		//counts the child elements with the given name
		public string CountChildren (string childName)
		{
			int count = 0;
			for ( int i = 0; i < _1ld (); i++ ) {
				if ( GetChild ( i ).GetName ().Equals ( childName ) )
					count++;
			}
			// The match is exact and case-sensitive. Two "category" children give "2", and none
			// give "0".
			string result = count.ToString() ?? "";
			return result;
		}

		//returns the text or attribute value at a given address ("name" or "name@attribute").
		//capitalization matters.
		public string GetValue (string path)
		{
			// ByteArrayUtil._rbA splits the path at "@". For example, "category@domain" looks up
			// the child "category" and then its attribute "domain", and a missing attribute gives
			// "" rather than null.
			string[] parts = ByteArrayUtil._rbA ( path, "@" );
			FeedElement element = FindChild ( parts [0] );
			if ( (object)element == null )
				return "";
			if ( parts.Length > 1 )
				return element.GetAttribute ( parts [1] ) ?? "";
			else
				return element.GetText ();
		}

		//writes the text or attribute value at a given address ("name" or "name@attribute"),
		//adding the child element when it does not exist.
		public void SetValue (string path, string value)
		{
			// SetValue("guid@isPermaLink", "true") on an item without a guid adds a guid child
			// with empty text that carries only the attribute.
			string[] parts = ByteArrayUtil._rbA ( path, "@" );
			FeedElement element = FindChild ( parts [0] );
			if ( (object)element == null ) {
				element = new FeedElement ( parts [0], "" );
				Add ( element );
			}
			if ( parts.Length > 1 )
				element.SetAttribute ( parts [1], value );
			else
				element.SetText ( value );
			// Only this element is marked dirty, not the child that changed.
			isDirty = true;
		}

		//read element name
		public string GetName ()
		{
			return name;
		}

		//read content string
		public string GetText ()
		{
			return text;
		}

		//write content string
		public void SetText (string value)
		{
			text = value;
		}

		//read attribute value
		public string GetAttribute (string attributeName)
		{
			// Returns null when the attribute is absent, unlike GetValue, which turns that case
			// into "".
			NodeItem item = FindAttribute ( attributeName );
			if ( item == null )
				return null;
			return item._EGh;
		}

		private NodeItem FindAttribute(string attributeName)
		{
			// A linear scan compares each _KNE() with the given name, case-sensitively, and
			// returns the first match.
			for ( int i = 0; i < attributes.Count; i++ )
				if ( ((NodeItem)attributes [i])._KNE ().Equals ( attributeName ) )
					return (NodeItem)attributes [i];
			return null;
		}

		//write attribute value
		public void SetAttribute (string attributeName, string value)
		{
			// An unknown name adds a new NodeItem with _n1h set to that name, and the value is
			// then stored in it. This does not change isDirty.
			NodeItem item = FindAttribute ( attributeName );
			if ( item == null ) {
				attributes.Add ( item = new NodeItem () );
				item._n1h = attributeName;
			}
			item._EGh = value;
		}

		//read embedded element
		public FeedElement GetChild (int index)
		{
			return (FeedElement)_r ( index );
		}

		//read by name
		public FeedElement FindChild (string childName)
		{
			for ( int i = 0; i < _1ld (); i++ ) {
				FeedElement element = GetChild ( i );
				if ( element.GetName ().Equals ( childName ) )
					return element;
				if ( childName.StartsWith ( element.GetName (), StringComparison.InvariantCulture ) && childName.EndsWith ( "]", StringComparison.InvariantCulture ) )
					return GetChild ( i + int.Parse( ByteArrayUtil._6db ( childName, childName.IndexOf ( "[", StringComparison.InvariantCulture ) + 1, childName.Length - 1 ) ) );
			}
			return null;
		}

		public void WriteStartTag (CommandBuilder builder)
		{
			// The "image/" check is case-sensitive, while the "textinput/" check ignores case.
			if ( name.StartsWith ( "image/", StringComparison.InvariantCulture ) || name.ToLower(CultureInfo.InvariantCulture).StartsWith ( "textinput/", StringComparison.InvariantCulture ) )
				return;
			builder._ITH ( "<" + name );
			WriteAttributes ( builder );
			// With text, the closing ">" stays on the same line as the text. With only children, a
			// line break follows. With neither, the element is written self-closed as "/>".
			if ( HasContent () )
				builder._ITH ( text.Length > 0 ? ">" : ">\r\n" );
			else
				builder._ITH ( "/>\r\n" );
		}

		public bool HasContent ()
		{
			return text.Length > 0 || _1ld () > 0;
		}

		//writes the attributes of the start tag
		public void WriteAttributes (CommandBuilder builder)
		{
			for ( int i = 0; i < attributes.Count; i++ ) {
				NodeItem item = (NodeItem)attributes [i];
				builder._ITH ( " " );
				// The prefix _Fof is written before a colon only when it is non-empty. Values are
				// always escaped in attribute style, whatever outputMode is.
				if ( item._Fof.Length > 0 )
					builder._ITH ( item._Fof + ":" );
				builder._ITH ( item._n1h + "=\"" + Escape ( item._EGh, true ) + "\"" );
			}
		}

		public void WriteEndTag (CommandBuilder builder)
		{
			if ( name.StartsWith ( "image/", StringComparison.InvariantCulture ) || name.ToLower(CultureInfo.InvariantCulture).StartsWith ( "textinput/", StringComparison.InvariantCulture ) )
				return;
			// An element without content was already self-closed by WriteStartTag, so it needs no
			// end tag.
			if ( HasContent () )
				builder._ITH ( "</" + name + ">\r\n" );
		}

		/// <summary>
		/// Returns only the inner content (text and children) without this element's own tags.
		/// </summary>
		public string ToXmlString ()
		{
			CommandBuilder builder = new CommandBuilder ();
			WriteContent (builder);
			return builder._DUd ();
		}

		public virtual void WriteContent (CommandBuilder builder)
		{
			if ( name.StartsWith ( "image/", StringComparison.InvariantCulture ) || name.ToLower(CultureInfo.InvariantCulture).StartsWith ( "textinput/", StringComparison.InvariantCulture ) )
				return;
			if ( HasContent () ) {
				// The text comes before any children, so mixed content always places the text
				// first.
				builder._ITH ( outputMode == 0 ? Escape ( text, false ) : text );
				for ( int i = 0; i < _1ld (); i++ ) {
					GetChild ( i ).SetOutputMode ( outputMode );
					GetChild ( i ).WriteTo ( builder );
				}
			}
		}

		public int GetOutputMode ()
		{
			return outputMode;
		}

		public void SetOutputMode (int mode)
		{
			outputMode = mode;
		}

		/// <summary>
		/// Only &lt;, &gt; and &amp; are always replaced, and " is replaced only inside attributes;
		/// every other character is copied as it is. For example, text a&lt;b &amp; "c" becomes
		/// a&amp;lt;b &amp;amp; "c", and in an attribute the quotes become &amp;quot;.
		/// </summary>
		protected static string Escape (string value, bool inAttribute)
		{
			CommandBuilder builder = new CommandBuilder();
			for ( int i = 0; i < value.Length; i++ ) {
				char c = value [i];
				switch ( c ) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						builder._P1f ( c );
						break;
					case '<':
						builder._ITH ( "&lt;" );
						break;
					case '>':
						builder._ITH ( "&gt;" );
						break;
					case '&':
						builder._ITH ( "&amp;" );
						break;
					case '"':
						if ( inAttribute )
							builder._ITH ( "&quot;" );
						else
							builder._P1f ( c );
						break;
					default:
						builder._P1f ( c );
						break;
				}
			}
			return builder._DUd ();
		}

		/// <summary>
		/// Clears isDirty on this element only. Each child clears its own flag through its own
		/// WriteTo call.
		/// </summary>
		public void WriteTo (CommandBuilder builder)
		{
			WriteStartTag ( builder );
			WriteContent ( builder );
			WriteEndTag ( builder );
			isDirty = false;
		}

		/// <summary>
		/// Only the name "item" is cleared, because LoadXml then takes the name from the parsed
		/// root. Other names, such as "channel", survive.
		/// </summary>
		public virtual void Reset ()
		{
			Clear ();
			attributes.Clear ();
			reservedAttributes.Clear ();
			if ( name.Equals ( "item" ) )
				name = "";
			text = "";
			isDirty = false;
		}

		public override object Clone2()
		{
			return base.Clone2 ();
		}
	}

	/// <summary>
	/// The buffer holds 10000 times HmacFactory._iYF(transform) bytes. A full buffer is transformed
	/// as a block only when more bytes arrive, so the last buffered data is still there when the
	/// final block is needed.
	/// </summary>
	internal class BufferedCryptoStream : ContentStream {

		private ContentStream target;
		private ICryptoTransform transform;
		private byte[] buffer;
		private int bufferedCount;

		public BufferedCryptoStream ( ContentStream stream, ICryptoTransform cryptoTransform )
		{
			target = stream;
			transform = cryptoTransform;
			buffer = new byte [HmacFactory._iYF ( cryptoTransform ) * 10000];
		}

		/// <summary>
		/// Buffered bytes of any count go through TransformFinalBlock before the target is flushed.
		/// Close reaches this path too.
		/// </summary>
		public override void Flush ()
		{
			TransformBuffer ( true );
			target.Flush ();
		}

		public override async Task FlushAsync(CancellationToken cancellationToken)
		{
            await FlushFinalBlockAsync(true);
			await target.FlushAsync ( cancellationToken );
		}

		/// <summary>
		/// When the buffer is full, it is transformed before the new byte is stored, so the byte
		/// goes into an empty buffer.
		/// </summary>
		public override void WriteByte ( int value )
		{
			if ( bufferedCount >= buffer.Length )
				TransformBuffer ( false );
			buffer[bufferedCount++] = (byte)value;
		}

		public override void Write ( byte [] data )
		{
			Write ( data, 0, data.Length );
		}

		/// <summary>
		/// Copies the data in chunks that fit the buffer. With capacity N and N-10 bytes buffered,
		/// a 25-byte write copies 10 bytes, transforms the full buffer as a non-final block and
		/// then copies the remaining 15.
		/// </summary>
		public override void Write ( byte [] data, int offset, int count )
		{
			int copied = 0;
			while ( copied < count ) {
				if ( bufferedCount >= buffer.Length )
					TransformBuffer ( false );
				int chunk = Math.Min ( count - copied, buffer.Length - bufferedCount );
				Array.Copy ( data, offset + copied, buffer, bufferedCount, chunk );
				copied += chunk;
				bufferedCount += chunk;
			}
		}

		/// <summary>
		/// Follows the same loop as Write, but transforms a full buffer through
		/// FlushFinalBlockAsync(false).
		/// </summary>
		public override async Task WriteAsync( byte []	data , int	offset , int count, CancellationToken	cancellationToken )
		{
			int copied = 0;
			while ( copied < count ) {
				if ( bufferedCount >= buffer.Length )
					await FlushFinalBlockAsync ( false );
				int chunk = Math.Min ( count - copied, buffer.Length - bufferedCount );
				Array.Copy ( data, offset + copied, buffer, bufferedCount, chunk );
				copied += chunk;
				bufferedCount += chunk;
			}
		}

		/// <summary>
		/// The non-final branch runs only when the buffer is exactly full. Its output array holds
		/// 10000 times HmacFactory._omd(transform) bytes, and only the count returned by
		/// TransformBlock is passed on.
		/// </summary>
		public void TransformBuffer ( bool final )
		{
			if ( bufferedCount == 0 ) return;
			try {
				if ( bufferedCount == buffer.Length && ! final ) {
					byte[] output = new byte[HmacFactory._omd(transform) * 10000];
					int written = transform.TransformBlock ( buffer, 0, bufferedCount, output, 0 );
					target.Write ( output, 0, written );
				} else {
					target.Write ( transform.TransformFinalBlock ( buffer, 0, bufferedCount ) );
				}
			} catch ( Exception ex ) {
				// Any failure is rethrown as HandshakeException 2801. The count is not reset in
				// that case, so the buffered bytes remain.
				throw new HandshakeException ( 2801, "Error Encrypting data: " + HandshakeException._pTg(ex) );
			}
			bufferedCount = 0;
		}

		/// <summary>
		/// Makes the same block-or-final choice as TransformBuffer. The non-final output is awaited
		/// through target._u3A, and the final block is written with target.Write.
		/// </summary>
		public async Task FlushFinalBlockAsync ( bool	final )
		{
			if ( bufferedCount == 0 ) return;
			try {
				if ( bufferedCount == buffer.Length && ! final ) {
					byte [] output = new byte[HmacFactory._omd ( transform ) * 10000];
					int written = transform.TransformBlock ( buffer, 0, bufferedCount, output, 0 );
					await target._u3A ( output, 0, written );
				} else
					target.Write ( transform.TransformFinalBlock ( buffer, 0, bufferedCount ) );
			} catch ( Exception ex ) {
				throw new HandshakeException ( 2801, "Error Encrypting data: " + HandshakeException._pTg(ex) );
			}
			bufferedCount = 0;
		}

		/// <summary>
		/// Flush finalizes the transform, and then the target stream is closed along with this one.
		/// </summary>
		public override void Close ()
		{
			Flush ();
			target.Close ();
		}
	}
}
