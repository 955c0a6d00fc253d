/*
 * Defines the shared base for XAdES XML elements: each instance holds a local name, a XAdES
 * version and the namespace URI derived from both. Loading checks that a DOM element matches that
 * name and namespace, and saving creates an empty element with them; subclasses fill in or read
 * the children. Cloning relies on subclasses overriding CreateInstance and Assign, and the nested
 * MetaClass lets callers create instances from a class object.
 */
using System;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBUtils;
using SBStrUtils;

namespace SBXMLAdES
{
	public abstract class TElXMLAdESElement : TElXMLCustomElement
	{
		/// <summary>
		/// Expected local name, used both to validate loaded elements and to name saved ones.
		/// </summary>
		protected internal string FName;
		protected internal string FNamespaceURI;
		protected internal short FVersion;
		public abstract bool IsEmpty();
		/// <summary>
		/// Clone calls this to get an empty object of the concrete type, so each subclass that
		/// supports cloning overrides it.
		/// </summary>
		protected internal virtual TElXMLAdESElement CreateInstance(short AVersion)
		{
			throw new EElXMLAdESError("Not implemented");
		}
		public TElXMLAdESElement(short AVersion) : this(AVersion, "", false)
		{
		}
		public TElXMLAdESElement(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		/// <summary>
		/// The namespace is resolved once here from the version and the v1.4.1 flag, so it reflects
		/// the version passed at construction.
		/// </summary>
		public TElXMLAdESElement(short AVersion, string AName, bool SupportedV141)
		{
			FVersion = AVersion;
			FName = AName;
			FNamespaceURI = SBXMLAdES.__Global.GetXAdESNamespaceURI(FVersion, SupportedV141);
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			base.Destroy();
		}
		/// <summary>
		/// The base copies only the name; version and namespace stay those of the target, which
		/// keeps them consistent with each other.
		/// </summary>
		public virtual void Assign(TElXMLAdESElement Source)
		{
			FName = Source.FName;
		}
		public TElXMLAdESElement Clone()
		{
			TElXMLAdESElement Result = CreateInstance(FVersion);
			Result.Assign(this);
			return Result;
		}
		/// <summary>
		/// The copy gets the namespace of AVersion, not of this object, because CreateInstance
		/// builds it with that version.
		/// </summary>
		public TElXMLAdESElement Clone(short AVersion)
		{
			TElXMLAdESElement Result = CreateInstance(AVersion);
			Result.Assign(this);
			return Result;
		}
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Clear runs first, so after a rejected element the object is left cleared rather than
			// holding old content.
			Clear();
			if (Element == null)
			{
				throw new EElXMLAdESError(725003, "No XML element available.");
			}
			// The local name is compared case-insensitively and the namespace exactly:
			// "signedsignatureproperties" passes, while the right name under another XAdES
			// namespace fails.
			if ((!(Element is TElXMLDOMElement) || (SBStrUtils.__Global.StringToLowerInvariant(Element.LocalName) != SBStrUtils.__Global.StringToLowerInvariant(FName))) || (Element.NamespaceURI != FNamespaceURI))
			{
				throw new EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", SBXMLAdES.__Global.GetXAdESVersionedPrefix(FNamespaceURI), FName);
			}
			FXMLElement = Element;
		}
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
			{
				throw new EElXMLAdESError(725002, "No XML document available.");
			}
			// Only the bare element is created; overriding methods call this first and then append
			// their children to the returned element.
			TElXMLDOMElement Result = Document.CreateElementNS(FNamespaceURI, FName);
			FXMLElement = Result;
			return Result;
		}
		public short XAdESVersion
		{
			get
			{
				short Result = FVersion;
				return Result;
			}
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass()
			{
			}
			public virtual Type ActualType()
			{
				return typeof(TElXMLAdESElement);
			}
			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}
			public virtual object Create(short AVersion)
			{
				throw new Exception("abstract method");
			}
			public virtual object Create(short AVersion, string AName)
			{
				throw new Exception("abstract method");
			}
			public virtual object Create(short AVersion, string AName, bool SupportedV141)
			{
				throw new Exception("abstract method");
			}
		}
	}
}
