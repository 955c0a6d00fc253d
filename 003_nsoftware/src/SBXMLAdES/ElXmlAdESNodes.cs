/*
 * Models three XAdES property elements that read from and write to an XML DOM: a notice reference
 * (an organization plus integer notice numbers) and two signer-role containers holding claimed
 * roles, certified roles and, in the V2 form, signed assertions. Each class derives from
 * TElXMLAdESElement and overrides the same lifecycle. The constructor allocates state, Clear
 * resets it, Assign copies from an instance of the same class, LoadFromXML reads child elements in
 * the element's namespace, SaveToXML builds wrapper elements through a formatter, and Destroy
 * frees owned objects. The role loaders build one child per matching DOM element, load it, add it
 * to a list, and free it if loading throws. Each class carries a singleton MetaClass that creates
 * instances by version, name and V1.4.1 flag.
 */
using System;

using SBBufferUtils;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBXMLUtils;

namespace SBXMLAdES
{
	/// <summary>
	/// Holds a notice reference: the organization text and the ordered list of notice numbers,
	/// written as Organization and NoticeNumbers/int children.
	/// </summary>
	public class TElXMLNoticeReference : TElXMLAdESElement
	{
		/// <summary>
		/// The setter and Assign store a cloned array, but the getter hands out this array itself,
		/// so changes made to the returned array change the element.
		/// </summary>
		protected internal int[] FNoticeNumbers;
		/// <summary>
		/// After a load this is the trimmed text of the Organization child; it is the empty XML
		/// string after construction or Clear.
		/// </summary>
		protected internal string FOrganization;
		
		/// <summary>
		/// The new instance always gets the default name "NoticeRef" and a false V1.4.1 flag,
		/// whatever name and flag this instance has.
		/// </summary>
		protected internal override TElXMLAdESElement CreateInstance(short AVersion) 
		{ 
			TElXMLAdESElement T = new TElXMLNoticeReference(AVersion); 
			
			return T; 
		} 
		
		/// <summary>
		/// Cloning means later edits to the caller's array do not reach the stored numbers.
		/// </summary>
		protected internal void SetNoticeNumbers(int[] Value)
		{
			FNoticeNumbers = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public TElXMLNoticeReference(short AVersion) : this(AVersion, "NoticeRef", false)
		{

		}
		
		public TElXMLNoticeReference(short AVersion, string AName) : this(AVersion, AName, false)
		{

		}
		
		/// <summary>
		/// The shorter constructors chain here with a false V1.4.1 flag; the numbers start as a
		/// zero-length array rather than null.
		/// </summary>
		public TElXMLNoticeReference(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FOrganization = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FNoticeNumbers, 0);
		}
		
		public override void Destroy() 
		{
			SBUtils.__Global.ReleaseArray(ref FNoticeNumbers);
			SBUtils.__Global.ReleaseString(ref FOrganization);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Throws EElXMLAdESError when Source is not a TElXMLNoticeReference, null included, since
		/// the is test fails for null; base state is copied before the two fields.
		/// </summary>
		public override void Assign(TElXMLAdESElement Source) 
		{
			if (!(Source is TElXMLNoticeReference))
				throw new EElXMLAdESError(726275, "Invalid type cast");
			
			base.Assign(Source);
			
			FOrganization = (Source as TElXMLNoticeReference).FOrganization;
			FNoticeNumbers = SBBufferUtils.__Global.CloneArray((Source as TElXMLNoticeReference).FNoticeNumbers);
		}
		
		public override void Clear() 
		{
			base.Clear();
			FOrganization = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FNoticeNumbers, 0);
		}
		
		/// <summary>
		/// True only when the organization is null or empty and there are no numbers; for example
		/// an empty organization with numbers [3] is not empty.
		/// </summary>
		public override bool IsEmpty() 
		{
			bool Result = (FOrganization == null || (FOrganization).Length == 0) && (FNoticeNumbers == null || FNoticeNumbers.Length == 0);

			return Result;
		}
		
		/// <summary>
		/// A missing Organization or NoticeNumbers child leaves that field as it was, so loading
		/// into an instance that was not cleared keeps its earlier values.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element) 
		{
			base.LoadFromXML(Element);
			
			TElXMLDOMElement elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "Organization", FNamespaceURI);
			if (elem != null)
				FOrganization = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(elem));
			
			elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "NoticeNumbers", FNamespaceURI);
			if (elem  != null)
			{
				TElXMLDOMNode intNode;
				// Two passes over the children: the first counts the matches to size the array,
				// the second parses and stores them.
				int c = 0;
				intNode = elem.FirstChild;
				while (intNode != null)
				{
					// Counts only element nodes (DOM node type 1) whose local name lowercases to
					// "int", so "Int" also matches; text and comment nodes are skipped.
					if (intNode.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(intNode.LocalName) == "int")
						c++;
					
					intNode = intNode.NextSibling;
				}
				
				SBUtils.__Global.SetLength(ref FNoticeNumbers, c);
				c = 0;
				intNode = elem.FirstChild;
				while (intNode != null)
				{
					if (intNode.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(intNode.LocalName) == "int")
					{
						// The element's text is trimmed and then parsed, so " 42 " is stored as
						// 42.
						int TempInt = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(intNode as TElXMLDOMElement)));
						FNoticeNumbers[c] = TempInt;
						c++;
					}
					
					intNode = intNode.NextSibling;
				}
				
				// Sets the length to the count actually filled; both passes use the same test, so
				// this equals the first count.
				SBUtils.__Global.SetLength(ref FNoticeNumbers, c);
			}
		}
		
		/// <summary>
		/// Always writes Organization, even when it is empty, and NoticeNumbers, even with no
		/// numbers, which gives an empty wrapper; Organization comes first.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter )
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLDOMElement elem = Document.CreateElementNS(FNamespaceURI, "Organization");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, elem, FOrganization, 0);
			elem = Document.CreateElementNS(FNamespaceURI, "NoticeNumbers");
			// Result is pushed on the formatter while the int children go into the still-detached
			// NoticeNumbers element, then popped before that element is attached; the push and pop
			// must stay paired.
			TElXMLCustomFormatter.Push(Formatter, Result);
			
			// The bound is the length minus one, so a null or empty array gives -1 and the loop is
			// skipped.
			for (int i = 0, _for_i_end = (FNoticeNumbers != null ? FNoticeNumbers.Length : 0) - 1; i <= _for_i_end; i++)
			{
				TElXMLDOMElement intNode = Document.CreateElementNS(FNamespaceURI, "int");
				TElXMLCustomFormatter.AppendElementWithText(Formatter, elem, intNode, SBStrUtils.__Global.IntToStr(FNoticeNumbers[i]), 0);
			}
			
			TElXMLCustomFormatter.Pop(Formatter);
			TElXMLCustomFormatter.AppendElement(Formatter, Result, elem);
			
			return Result;
		}
		
		public string Organization
		{
			get { return FOrganization; }
			set { FOrganization = value; }
		}
		
		public int[] NoticeNumbers
		{
			get { return FNoticeNumbers; }
			set { SetNoticeNumbers(value); }
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Reports TElXMLNoticeReference as its type and forwards each Create overload to the
		/// matching constructor; the three-argument form is the one that overrides the base.
		/// </summary>
		public new class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}
						
			public override System.Type ActualType()
			{
				return typeof(TElXMLNoticeReference);
			}
						
			public object Create(short AVersion)
			{
				return new TElXMLNoticeReference(AVersion);
			}
			
			public object Create(short AVersion, string AName)
			{
				return new TElXMLNoticeReference(AVersion, AName);
			}
			
			public override object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLNoticeReference(AVersion, AName, SupportedV141);
			}
		}
	}
	
	/// <summary>
	/// Holds the V2 signer role: claimed roles, V2 certified roles and signed assertions, each kept
	/// in an owned list that is created in the constructor and freed in Destroy.
	/// </summary>
	public class TElXMLSignerRoleV2 : TElXMLAdESElement
	{
		protected internal TElXMLClaimedRolesList FClaimedRoles;
		protected internal TElXMLCertifiedRolesListV2 FCertifiedRolesV2;
		protected internal TElXMLSignedAssertionsList FSignedAssertions;
		
		/// <summary>
		/// The new instance gets the default name "SignerRoleV2" and a false V1.4.1 flag.
		/// </summary>
		protected internal override TElXMLAdESElement CreateInstance(short AVersion) 
		{ 
			TElXMLAdESElement T = new TElXMLSignerRoleV2(AVersion); 
			
			return T; 
		} 
		
		public TElXMLSignerRoleV2(short AVersion) : this(AVersion, "SignerRoleV2", false)
		{

		}
		
		public TElXMLSignerRoleV2(short AVersion, string AName) : this(AVersion, AName, false)
		{

		}
		
		public TElXMLSignerRoleV2(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FClaimedRoles = new TElXMLClaimedRolesList();
			FCertifiedRolesV2 = new TElXMLCertifiedRolesListV2();
			FSignedAssertions = new TElXMLSignedAssertionsList();
		}
		
		/// <summary>
		/// Each list goes through an object local because FreeAndNil takes an object by reference;
		/// the field then receives whatever FreeAndNil leaves in that local.
		/// </summary>
		public override void Destroy() 
		{
			object Obj = FClaimedRoles;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FClaimedRoles = (TElXMLClaimedRolesList)Obj;
			Obj = FCertifiedRolesV2;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertifiedRolesV2 = (TElXMLCertifiedRolesListV2)Obj;
			Obj = FSignedAssertions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignedAssertions = (TElXMLSignedAssertionsList)Obj;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Each list's Assign receives this element's own FVersion, not the version of the source.
		/// </summary>
		public override void Assign(TElXMLAdESElement Source) 
		{
			if (!(Source is TElXMLSignerRoleV2))
				throw new EElXMLAdESError(726275, "Invalid type cast");
			
			base.Assign(Source);
			
			TElXMLSignerRoleV2 SrcObj = Source as TElXMLSignerRoleV2;
			FClaimedRoles.Assign(SrcObj.FClaimedRoles, FVersion);
			FCertifiedRolesV2.Assign(SrcObj.FCertifiedRolesV2, FVersion);
			FSignedAssertions.Assign(SrcObj.FSignedAssertions, FVersion);
		}
		
		/// <summary>
		/// A list is cleared only when IsAlive reports it alive.
		/// </summary>
		public override void Clear() 
		{
			base.Clear();
			
			if (SBUtils.__Global.IsAlive(FClaimedRoles))
				FClaimedRoles.Clear();
			
			if (SBUtils.__Global.IsAlive(FCertifiedRolesV2))
				FCertifiedRolesV2.Clear();
			
			if (SBUtils.__Global.IsAlive(FSignedAssertions))
				FSignedAssertions.Clear();
		}
		
		/// <summary>
		/// Reads Count on all three lists directly, so it needs all of them to exist.
		/// </summary>
		public override bool IsEmpty() 
		{
			bool Result = FClaimedRoles.Count == 0 && FCertifiedRolesV2.Count == 0 && FSignedAssertions.Count == 0;
			
			return Result;
		}
		
		/// <summary>
		/// Each of the three wrappers is optional. Child names are matched exactly and
		/// case-sensitively, unlike TElXMLSignerRole, which lowercases them.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element) 
		{
			base.LoadFromXML(Element);
			
			TElXMLDOMElement elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "ClaimedRoles", FNamespaceURI);
			if (elem != null)
			{
				TElXMLDOMNode roleNode;
				roleNode = elem.FirstChild;
				while (roleNode != null)
				{
					if (roleNode.NodeType == 1 && roleNode.LocalName == "ClaimedRole")
					{
						// The child is created with this element's version before it loads its own
						// content.
						TElXMLClaimedRole claimedRole = new TElXMLClaimedRole(FVersion);
						
						// If LoadFromXML or Add throws, this child is freed and the exception
						// rethrown; children added earlier stay in the list, so a failed load can
						// leave it partly filled.
						try
						{
							claimedRole.LoadFromXML(roleNode as TElXMLDOMElement);
							FClaimedRoles.Add(claimedRole);
						}
						catch (System.Exception)
						{
							object Obj = claimedRole;
							SBUtils.__Global.FreeAndNil(ref Obj);
							throw;
						}
					}
					
					roleNode = roleNode.NextSibling;
				}
			}
			
			// Same pattern as the claimed roles, building TElXMLCertifiedRoleV2 children from
			// CertifiedRole elements.
			elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertifiedRolesV2", FNamespaceURI);
			if (elem != null)
			{
				TElXMLDOMNode roleNode;
				roleNode = elem.FirstChild;
				while (roleNode != null)
				{
					if (roleNode.NodeType == 1 && roleNode.LocalName == "CertifiedRole")
					{
						TElXMLCertifiedRoleV2 certifiedRole = new TElXMLCertifiedRoleV2(FVersion);
						
						try
						{
							certifiedRole.LoadFromXML(roleNode as TElXMLDOMElement);
							FCertifiedRolesV2.Add(certifiedRole);
						}
						catch (System.Exception)
						{
							object Obj = certifiedRole;
							SBUtils.__Global.FreeAndNil(ref Obj);
							throw;
						}
					}
					
					roleNode = roleNode.NextSibling;
				}
			}
			
			// Same pattern again, building TElXMLSignedAssertion children from SignedAssertion
			// elements.
			elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignedAssertions", FNamespaceURI);
			if (elem != null)
			{
				TElXMLDOMNode roleNode;
				roleNode = elem.FirstChild;
				while (roleNode != null)
				{
					if (roleNode.NodeType == 1 && roleNode.LocalName == "SignedAssertion")
					{
						TElXMLSignedAssertion signedAssertion = new TElXMLSignedAssertion(FVersion);
						
						try
						{
							signedAssertion.LoadFromXML(roleNode as TElXMLDOMElement);
							FSignedAssertions.Add(signedAssertion);
						}
						catch (System.Exception)
						{
							object Obj = signedAssertion;
							SBUtils.__Global.FreeAndNil(ref Obj);
							throw;
						}
					}
					
					roleNode = roleNode.NextSibling;
				}
			}
		}
		
		/// <summary>
		/// A wrapper is written only when its list is non-empty, in the order ClaimedRoles,
		/// CertifiedRolesV2, SignedAssertions.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter )
		{
			TElXMLDOMElement elem;
			
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			
			if (FClaimedRoles.Count > 0)
			{
				elem = Document.CreateElementNS(FNamespaceURI, "ClaimedRoles");
				TElXMLCustomFormatter.Push(Formatter, Result);
				
				for (int i = 0, _for_i_end = FClaimedRoles.Count - 1; i <= _for_i_end; i++)
				{
					// Renames the stored child so it is written as ClaimedRole, whatever name it
					// was created or loaded with; the change stays on the child after saving.
					FClaimedRoles[i].FName = "ClaimedRole";
					TElXMLCustomFormatter.AppendElement(Formatter, elem, FClaimedRoles[i] as TElXMLCustomElement, Document );
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, elem);
			}
			
			if (FCertifiedRolesV2.Count > 0)
			{
				elem = Document.CreateElementNS(FNamespaceURI, "CertifiedRolesV2");
				// Same push, fill, pop and attach sequence as for the claimed roles.
				TElXMLCustomFormatter.Push(Formatter, Result);
				
				for (int i = 0, _for_i_end = FCertifiedRolesV2.Count - 1; i <= _for_i_end; i++)
				{
					FCertifiedRolesV2[i].FName = "CertifiedRole";
					TElXMLCustomFormatter.AppendElement(Formatter, elem, FCertifiedRolesV2[i] as TElXMLCustomElement, Document );
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, elem);
			}
			
			if (FSignedAssertions.Count > 0)
			{
				elem = Document.CreateElementNS(FNamespaceURI, "SignedAssertions");
				TElXMLCustomFormatter.Push(Formatter, Result);
				
				for (int i = 0, _for_i_end = FSignedAssertions.Count - 1; i <= _for_i_end; i++)
				{
					FSignedAssertions[i].FName = "SignedAssertion";
					TElXMLCustomFormatter.AppendElement(Formatter, elem, FSignedAssertions[i] as TElXMLCustomElement, Document );
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, elem);
			}
			
			return Result;
		}
		
		/// <summary>
		/// These properties return the owned lists themselves; callers add or remove items through
		/// them, and Destroy frees them.
		/// </summary>
		public TElXMLClaimedRolesList ClaimedRoles
		{
			get { return FClaimedRoles; }
		}
		
		public TElXMLCertifiedRolesListV2 CertifiedRolesV2
		{
			get { return FCertifiedRolesV2; }
		}
		
		public TElXMLSignedAssertionsList SignedAssertions
		{
			get { return FSignedAssertions; }
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Reports TElXMLSignerRoleV2 as its type and forwards each Create overload to the matching
		/// constructor.
		/// </summary>
		public new class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}
						
			public override System.Type ActualType()
			{
				return typeof(TElXMLSignerRoleV2);
			}
						
			public object Create(short AVersion)
			{
				return new TElXMLSignerRoleV2(AVersion);
			}
			
			public object Create(short AVersion, string AName)
			{
				return new TElXMLSignerRoleV2(AVersion, AName);
			}
			
			public override object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLSignerRoleV2(AVersion, AName, SupportedV141);
			}
		}
	}

	/// <summary>
	/// Adds plain text as a claimed role.
	/// </summary>
	public class TElXMLClaimedRolesList : TElXMLAnyTypeList
	{
		/// <summary>
		/// Wraps Text in a new element named "temp", created from OwnerDocument but never attached
		/// to it, stores that element as the role's Value, and returns whatever Add returns.
		/// </summary>
		public int AddText(short AVersion, TElXMLDOMDocument OwnerDocument, string Text)
		{
			TElXMLClaimedRolesList This = this;
			TElXMLClaimedRole tempTextNode = new TElXMLClaimedRole(AVersion);
			tempTextNode.Value = OwnerDocument.CreateElement("temp");
			(tempTextNode.Value as TElXMLDOMElement).TextContent = Text;
			int Result = This.Add(tempTextNode);
			
			return Result;
		}
	}

	/// <summary>
	/// Holds the signer role in the older form: claimed roles and certified roles kept in two owned
	/// lists, with the same lifecycle as TElXMLSignerRoleV2.
	/// </summary>
	public class TElXMLSignerRole : TElXMLAdESElement
	{
		protected internal TElXMLClaimedRolesList FClaimedRoles;
		protected internal TElXMLCertifiedRolesList FCertifiedRoles;
		
		/// <summary>
		/// The new instance gets the default name "SignerRole" and a false V1.4.1 flag.
		/// </summary>
		protected internal override TElXMLAdESElement CreateInstance(short AVersion) 
		{ 
			TElXMLAdESElement T = new TElXMLSignerRole(AVersion); 
			
			return T; 
		} 
		
		public TElXMLSignerRole(short AVersion) : this(AVersion, "SignerRole", false)
		{

		}
		
		public TElXMLSignerRole(short AVersion, string AName) : this(AVersion, AName, false)
		{

		}
		
		public TElXMLSignerRole(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FClaimedRoles = new TElXMLClaimedRolesList();
			FCertifiedRoles = new TElXMLCertifiedRolesList ();
		}
		
		/// <summary>
		/// Frees both lists through object locals, as FreeAndNil requires, before the base Destroy
		/// runs.
		/// </summary>
		public override void Destroy() 
		{
			object Obj = FClaimedRoles;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FClaimedRoles = (TElXMLClaimedRolesList)Obj;
			Obj = FCertifiedRoles;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertifiedRoles = (TElXMLCertifiedRolesList)Obj;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Throws EElXMLAdESError for a source of any other class, null included, and copies both
		/// lists using this element's version.
		/// </summary>
		public override void Assign(TElXMLAdESElement Source) 
		{
			if (!(Source is TElXMLSignerRole))
				throw new EElXMLAdESError(726275, "Invalid type cast");
			
			base.Assign(Source);
			
			FClaimedRoles.Assign((Source as TElXMLSignerRole).FClaimedRoles, FVersion);
			FCertifiedRoles.Assign((Source as TElXMLSignerRole).FCertifiedRoles, FVersion);
		}
		
		public override void Clear() 
		{
			base.Clear();
			
			if (SBUtils.__Global.IsAlive(FClaimedRoles))
				FClaimedRoles.Clear();
			
			if (SBUtils.__Global.IsAlive(FCertifiedRoles))
				FCertifiedRoles.Clear();
		}
		
		/// <summary>
		/// True only when both lists have no items; it reads Count directly, so both lists must
		/// exist.
		/// </summary>
		public override bool IsEmpty() 
		{
			bool Result = FClaimedRoles.Count == 0 && FCertifiedRoles.Count == 0;
			
			return Result;
		}
		
		/// <summary>
		/// Child names are matched after lowercasing, so "claimedRole" or "CLAIMEDROLE" is
		/// accepted; the wrapper elements are still found through FindChildElementXAdES.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element) 
		{
			base.LoadFromXML(Element);
			
			TElXMLDOMElement elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "ClaimedRoles", FNamespaceURI);
			if (elem != null)
			{
				TElXMLDOMNode roleNode;
				roleNode = elem.FirstChild;
				while (roleNode != null)
				{
					if (roleNode.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(roleNode.LocalName) == "claimedrole")
					{
						TElXMLClaimedRole claimedRole = new TElXMLClaimedRole(FVersion);
						
						// A child whose load or Add throws is freed and the exception rethrown;
						// roles already added stay in the list.
						try
						{
							claimedRole.LoadFromXML(roleNode as TElXMLDOMElement);
							FClaimedRoles.Add(claimedRole);
						}
						catch (System.Exception)
						{
							object Obj = claimedRole;
							SBUtils.__Global.FreeAndNil(ref Obj);
							throw;
						}
					}
					
					roleNode = roleNode.NextSibling;
				}
			}
			
			elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertifiedRoles", FNamespaceURI);
			if (elem != null)
			{
				TElXMLDOMNode roleNode;
				roleNode = elem.FirstChild;
				while (roleNode != null)
				{
					if (roleNode.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(roleNode.LocalName) == "certifiedrole")
					{
						TElXMLCertifiedRole certifiedRole = new TElXMLCertifiedRole(FVersion);
						
						try
						{
							certifiedRole.LoadFromXML(roleNode as TElXMLDOMElement);
							FCertifiedRoles.Add(certifiedRole);
						}
						catch (System.Exception)
						{
							object Obj = certifiedRole;
							SBUtils.__Global.FreeAndNil(ref Obj);
							throw;
						}
					}
					
					roleNode = roleNode.NextSibling;
				}
			}
		}
		
		/// <summary>
		/// Writes ClaimedRoles and then CertifiedRoles, each only when its list is non-empty.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter )
		{
			TElXMLDOMElement elem;
			
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);

			if (FClaimedRoles.Count > 0)
			{
				elem = Document.CreateElementNS(FNamespaceURI, "ClaimedRoles");
				TElXMLCustomFormatter.Push(Formatter, Result);
				
				for (int i = 0, _for_i_end = FClaimedRoles.Count - 1; i <= _for_i_end; i++)
				{
					FClaimedRoles[i].FName = "ClaimedRole";
					TElXMLCustomFormatter.AppendElement(Formatter, elem, FClaimedRoles[i] as TElXMLCustomElement, Document);
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, elem);
			}
			
			if (FCertifiedRoles.Count > 0)
			{
				elem = Document.CreateElementNS(FNamespaceURI, "CertifiedRoles");
				TElXMLCustomFormatter.Push(Formatter, Result);
				
				for (int i = 0, _for_i_end = FCertifiedRoles.Count - 1; i <= _for_i_end; i++)
				{
					// Certified roles are reached through GetPKIData rather than an indexer; each
					// one is renamed CertifiedRole before it is appended.
					FCertifiedRoles.GetPKIData(i).FName = "CertifiedRole";
					TElXMLCustomFormatter.AppendElement(Formatter, elem, FCertifiedRoles.GetPKIData(i) as TElXMLCustomElement, Document);
				}
				
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, elem);
			}
			
			return Result;
		}
		
		public TElXMLClaimedRolesList ClaimedRoles
		{
			get { return FClaimedRoles; }
		}

		public TElXMLCertifiedRolesList CertifiedRoles
		{
			get { return FCertifiedRoles; }
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Reports TElXMLSignerRole as its type and forwards each Create overload to the matching
		/// constructor.
		/// </summary>
		public new class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}
						
			public override System.Type ActualType()
			{
				return typeof(TElXMLSignerRole);
			}
						
			public object Create(short AVersion)
			{
				return new TElXMLSignerRole(AVersion);
			}
			
			public object Create(short AVersion, string AName)
			{
				return new TElXMLSignerRole(AVersion, AName);
			}
			
			public override object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLSignerRole(AVersion, AName, SupportedV141);
			}
		}
	}

}
