/*
 * Wraps a native XML signature reference (FReference) and a data object format (FDataObjectFormat)
 * behind string, int and bool properties. The transform switches (canonicalization, enveloped
 * signature, Base64, XPath, XPath Filter 2) have no fields of their own. Their getters scan
 * FReference.TransformChain, and their setters add transforms through AddTransform or remove them
 * with TransformChain.Delete. The XPath namespace prefixes and the XPath Filter 2 expressions,
 * filters and prefixes are kept as plain strings, and they become namespace maps and filter items
 * only when ResolveNamespaces is called with a NamespaceCollection; until then their getters fall
 * back to the stored strings. CopyFrom clones the source's native reference and copies the fields,
 * and DisposeManaged releases both native objects.
 */
using System;

namespace Core
{
	[ParamInfo("XMLReference", 1793, "")]
	public class SignedXmlReference : CloneableItem
	{
		/// <summary>
		/// The native reference that holds ID, URI, digest data and the transform chain; this
		/// object owns it, AssignReference replaces it with a clone and DisposeManaged disposes it.
		/// </summary>
		protected internal SBXMLSec.TElXMLReference FReference;

		/// <summary>
		/// Stored and returned as is, default 0; nothing in this class passes it to FReference.
		/// </summary>
		protected internal int targetType;

		/// <summary>
		/// Fallback for GetXPath when the chain has no XPath transform; SetXPath writes it, and
		/// SetXPathTransform(true) seeds a new XPath transform from it.
		/// </summary>
		protected internal string xpathExpression;

		/// <summary>
		/// Space-separated prefix list; ResolveNamespaces loads it into each XPath transform's
		/// namespace map, and GetXPathNamespacePrefixes returns it when the chain yields no
		/// prefixes.
		/// </summary>
		protected internal string xpathPrefixes;

		/// <summary>
		/// Comma-separated lists read by ApplyXPathFilter2 and paired by position, so expression k
		/// gets filter k.
		/// </summary>
		protected internal string xpathFilter2Expressions;
		protected internal string xpathFilter2Filters;

		/// <summary>
		/// Comma-separated, one space-separated prefix list per filter item, matched to items by
		/// the same position as the expressions.
		/// </summary>
		protected internal string xpathFilter2Prefixes;
		/// <summary>
		/// Defaults to "ec"; it reaches a C14N transform only when SetInclusiveNamespacesPrefixList
		/// runs, so later changes don't affect transforms already set up.
		/// </summary>
		protected internal string exclusivePrefix;

		/// <summary>
		/// This field and the two after it are stored and returned without being used anywhere else
		/// in this class.
		/// </summary>
		protected internal string customPrefix;
		protected internal string valueMode;
		protected internal bool isEnabled;

		/// <summary>
		/// Also stored only; the IsCached setter writes it directly.
		/// </summary>
		protected internal bool isCached;
		/// <summary>
		/// When true, AddTransform appends every transform at the end instead of moving XPath,
		/// XPath Filter 2 and enveloped-signature transforms forward.
		/// </summary>
		protected internal bool transformsLocked;

		/// <summary>
		/// Backs Description, Encoding, ObjectIdentifier and MimeType; owned by this object, filled
		/// in place by CopyFrom and disposed in DisposeManaged.
		/// </summary>
		protected internal SBXMLAdES.TElXMLDataObjectFormat FDataObjectFormat;

		protected internal bool isPrecomputed;

		/// <summary>
		/// Left unset by the constructors and not copied by CopyFrom.
		/// </summary>
		protected internal string userTag;

		/// <summary>
		/// Replaces the native reference with a clone of Ref and disposes the old one first; the
		/// caller keeps ownership of Ref.
		/// </summary>
		public void AssignReference(SBXMLSec.TElXMLReference Ref)
		{
			  // DisposeAndNull takes a ref object, so the field goes through a local and the
			  // result is written back before the clone is stored.
			  object  object0 =(object) FReference;
			ValueUtilities.DisposeAndNull( ref  object0);
			  FReference =(SBXMLSec.TElXMLReference) object0;
			FReference = Ref.Clone();
		}

		/// <summary>
		/// Throws through ThrowInvalidObjectType when source isn't a SignedXmlReference; otherwise
		/// copies every field except userTag.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			SignedXmlReference obj = this;
			if (!(source is SignedXmlReference))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			// The source's reference is cloned through AssignReference rather than shared, so the
			// two objects don't hold the same TElXMLReference instance and each disposes its own.
			obj.AssignReference((source as SignedXmlReference).NativeReference);
			targetType =(source as SignedXmlReference).targetType;
			xpathExpression = (source as SignedXmlReference).xpathExpression;
			xpathPrefixes = (source as SignedXmlReference).xpathPrefixes;
			xpathFilter2Expressions = (source as SignedXmlReference).xpathFilter2Expressions;
			xpathFilter2Filters = (source as SignedXmlReference).xpathFilter2Filters;
			xpathFilter2Prefixes = (source as SignedXmlReference).xpathFilter2Prefixes;
			exclusivePrefix = (source as SignedXmlReference).exclusivePrefix;
			customPrefix = (source as SignedXmlReference).customPrefix;
			valueMode = (source as SignedXmlReference).valueMode;
			isEnabled =(source as SignedXmlReference).isEnabled;
			isCached =(source as SignedXmlReference).isCached;
			transformsLocked =(source as SignedXmlReference).transformsLocked;
			isPrecomputed =(source as SignedXmlReference).isPrecomputed;
			  // This object's own FDataObjectFormat is kept and Assign is called on it with the
			  // source's, so NativeDataObjectFormat still points at the same instance after the
			  // copy.
			  FDataObjectFormat.Assign((SBXMLAdES.TElXMLAdESElement)(source as SignedXmlReference).FDataObjectFormat);
		}

		/// <summary>
		/// Returns a default-constructed instance without copying any state from this one.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem result;
			result = new SignedXmlReference();
			return  result;
		}

		public string GetId()
		{
			string result;
			result = FReference.ID;
			return  result;
		}

		public void SetId(string value)
		{
			FReference.ID = value;
		}

		public string GetUri()
		{
			string  result = FReference.URI;
			return  result;
		}

		public void SetUri(string value)
		{
			FReference.URI = value;
		}

		/// <summary>
		/// Maps the native DigestMethod code to a hash algorithm id and that id to a name, the
		/// reverse of the steps in SetDigestAlgorithm.
		/// </summary>
		public string GetDigestAlgorithm()
		{
			string result;
			result = CryptoHelpers.GetHashAlgorithmName(  SBXMLSec.__Global.DigestMethodToHashAlgorithm(FReference.DigestMethod));
			return  result;
		}

		/// <summary>
		/// A null or empty name resets DigestMethod to 3, the value the constructor sets. Any
		/// exception raised while looking up or mapping a non-empty name is replaced by error
		/// 1048580 "Unsupported hash algorithm", so the original exception is not passed on.
		/// </summary>
		public void SetDigestAlgorithm(string value)
		{
			try
			{
				if (ValueUtilities.IsNullOrEmptyString(value))
				{
					FReference.DigestMethod = 3;
				}
				else
				{
					FReference.DigestMethod =  SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(value));
				}
			}
			catch (Exception)
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported hash algorithm");
			}
		}

		/// <summary>
		/// Returns the native array itself; unlike the setters, it doesn't go through CloneArray.
		/// </summary>
		public byte[] GetDigestValue()
		{
			byte[] result;
			result = FReference.DigestValue;
			return  result;
		}

		public void SetDigestValue(byte[] value)
		{
			FReference.DigestValue = SBBufferUtils.__Global.CloneArray(value);
		}

		/// <summary>
		/// Stores count bytes of buffer starting at offset, through CloneArray.
		/// </summary>
		public void SetDigestValueRange(byte[] buffer, int offset, int count)
		{
			FReference.DigestValue = SBBufferUtils.__Global.CloneArray(buffer, offset, count);
		}

		public string GetReferenceType()
		{
			string result;
			result = FReference.RefType;
			return  result;
		}

		public void SetReferenceType(string value)
		{
			FReference.RefType = value;
		}

		public bool GetHasUri()
		{
			bool result;
			result = FReference.HasURI;
			return  result;
		}

		public void SetHasUri(bool value)
		{
			FReference.HasURI = value;
		}

		public byte[] GetUriData()
		{
			byte[] result;
			result = FReference.URIData;
			return  result;
		}

		public void SetUriData(byte[] value)
		{
			FReference.URIData = SBBufferUtils.__Global.CloneArray(value);
		}

		public void SetUriDataRange(byte[] buffer, int offset, int count)
		{
			FReference.URIData = SBBufferUtils.__Global.CloneArray(buffer, offset, count);
		}

		public int GetTargetType()
		{
			int result;
			result = targetType;
			return  result;
		}

		public void SetTargetType([Label("XMLReferenceTargetType")] int value)
		{
			targetType = value;
		}

		/// <summary>
		/// Scans the chain from the end and converts the method of the last C14N transform it meets
		/// with GetCanonicalizationIndex; 0 means the chain has no C14N transform.
		/// </summary>
		public int GetCanonicalizationMethod()
		{
			SBXMLTransform.TElXMLTransform  transform;
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 // stop becomes -1 so the do-while also visits index 0; with Count 3 it checks
				 // indexes 2, 1 and 0 and ends when index reaches -1.
				 stop -- ;
				do
				{
					transform = FReference.TransformChain[index];
					if (transform is SBXMLTransform.TElXMLC14NTransform)
					{
						int result;
						result =  XmlSignatureHelper.GetCanonicalizationIndex((transform as SBXMLTransform.TElXMLC14NTransform).CanonicalizationMethod);
						return  result;
					}
					index -- ;
				} while (index != stop);
			}
			{
				int result;
				result = 0;
				return  result;
			}
		}

		/// <summary>
		/// Works from the end of the chain. A non-zero value rewrites the last C14N transform in
		/// place and returns, while zero deletes every C14N transform. A new C14N transform is
		/// added only when the value is non-zero and none existed.
		/// </summary>
		public void SetCanonicalizationMethod([Label("XMLCanonicalizationMethod")] int value)
		{
			SignedXmlReference obj = this;
			SBXMLTransform.TElXMLTransform  transform;
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					transform = FReference.TransformChain[index];
					if (transform is SBXMLTransform.TElXMLC14NTransform)
					{
						if (value != 0)
						{
							(transform as SBXMLTransform.TElXMLC14NTransform).CanonicalizationMethod =  XmlSignatureHelper.ParseCanonicalizationMethod(value);
							return;
						}
						// Deleting while moving downward keeps the lower indexes still to be
						// checked valid; e.g. chain [Enveloped, C14N] with value 0 deletes index 1
						// and goes on to index 0.
						FReference.TransformChain.Delete(index);
					}
					index -- ;
				} while (index != stop);
			}
			if (value != 0)
			{
				// Reached with a non-zero value only when the loop found no C14N transform;
				// AddTransform appends it, since C14N is not one of the kinds it moves forward.
				obj.AddTransform( new SBXMLTransform.TElXMLC14NTransform(XmlSignatureHelper.ParseCanonicalizationMethod(value)));
			}
		}

		/// <summary>
		/// Reads the list from the last C14N transform in the chain; "" when there is none.
		/// </summary>
		public string GetInclusiveNamespacesPrefixList()
		{
			SBXMLTransform.TElXMLTransform  transform;
			int stop =(0);
			int index;
			string prefixList;
			prefixList = "";
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					transform = FReference.TransformChain[index];
					if (transform is SBXMLTransform.TElXMLC14NTransform)
					{
						prefixList = (transform as SBXMLTransform.TElXMLC14NTransform).InclusiveNamespacesPrefixList;
						return  prefixList;
					}
					index -- ;
				} while (index != stop);
			}
			return  prefixList;
		}

		/// <summary>
		/// Acts on the last C14N transform only. Methods 3 and 4 take the list and the current
		/// exclusivePrefix; any other method throws 1048580 for a non-empty value and ignores an
		/// empty one. With no C14N transform, a non-empty value creates one with method 3 and adds
		/// it, and an empty value changes nothing.
		/// </summary>
		public void SetInclusiveNamespacesPrefixList(string value)
		{
			SignedXmlReference obj = this;
			SBXMLTransform.TElXMLTransform  transform;
			SBXMLTransform.TElXMLC14NTransform c14n;
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					transform = FReference.TransformChain[index];
					if (transform is SBXMLTransform.TElXMLC14NTransform)
					{
						c14n = transform as SBXMLTransform.TElXMLC14NTransform;
						if ((c14n.CanonicalizationMethod == 3) || (c14n.CanonicalizationMethod == 4))
						{
							c14n.InclusiveNamespacesPrefixList = value;
							// exclusivePrefix is read at the time of this call, so ExclusivePrefix
							// must be set before the prefix list for it to take effect.
							c14n.ExclusiveCanonicalizationPrefix = XmlSignatureHelper.NormalizeSelectorList( obj.exclusivePrefix);
						}
						else
						{
							if(!ValueUtilities.IsNullOrEmptyString(value))
								ValueUtilities.ThrowWithCode(1048580, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
						}
						return;
					}
					index -- ;
				} while (index != stop);
			}
			if(!ValueUtilities.IsNullOrEmptyString(value))
			{
				transform = new SBXMLTransform.TElXMLC14NTransform((short)3);
				c14n = transform as SBXMLTransform.TElXMLC14NTransform;
				c14n.InclusiveNamespacesPrefixList = value;
				c14n.ExclusiveCanonicalizationPrefix = XmlSignatureHelper.NormalizeSelectorList( obj.exclusivePrefix);
				obj.AddTransform(c14n);
			}
		}

		/// <summary>
		/// True when any transform in the chain is an enveloped-signature transform, searched from
		/// the start.
		/// </summary>
		public bool HasEnvelopedSignature()
		{
			int index;
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				if (FReference.TransformChain[index] is SBXMLTransform.TElXMLEnvelopedSignatureTransform)
				{
					bool result;
					result = true;
					return  result;
				}
			}
			{
				bool result;
				result = false;
				return  result;
			}
		}

		/// <summary>
		/// True keeps an existing enveloped-signature transform and returns early; false deletes
		/// every one of them. A new one is added only for true when none was found, and
		/// AddTransform places it before the first transform outside the XPath, XPath Filter 2 and
		/// enveloped group.
		/// </summary>
		public void SetEnvelopedSignature(bool value)
		{
			SignedXmlReference obj = this;
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					if (FReference.TransformChain[index] is SBXMLTransform.TElXMLEnvelopedSignatureTransform)
					{
						if (value)
							return;
						FReference.TransformChain.Delete(index);
					}
					index -- ;
				} while (index != stop);
			}
			if (!value)
				return;
			obj.AddTransform( new SBXMLTransform.TElXMLEnvelopedSignatureTransform());
		}

		/// <summary>
		/// Searches from the end for a Base64 transform; the direction doesn't change the result.
		/// </summary>
		public bool HasBase64Transform()
		{
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					if (FReference.TransformChain[index] is SBXMLTransform.TElXMLBase64Transform)
					{
						bool result;
						result = true;
						return  result;
					}
					index -- ;
				} while (index != stop);
			}
			{
				bool result;
				result = false;
				return  result;
			}
		}

		/// <summary>
		/// Same keep-or-delete pattern as SetEnvelopedSignature, but AddTransform appends a Base64
		/// transform at the end of the chain.
		/// </summary>
		public void SetBase64Transform(bool value)
		{
			SignedXmlReference obj = this;
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					if (FReference.TransformChain[index] is SBXMLTransform.TElXMLBase64Transform)
					{
						if (value)
							return;
						FReference.TransformChain.Delete(index);
					}
					index -- ;
				} while (index != stop);
			}
			if (!value)
				return;
			obj.AddTransform( new SBXMLTransform.TElXMLBase64Transform());
		}

		public bool HasXPathTransform()
		{
			int index;
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				if (FReference.TransformChain[index] is SBXMLTransform.TElXMLXPathTransform)
				{
					bool result;
					result = true;
					return  result;
				}
			}
			{
				bool result;
				result = false;
				return  result;
			}
		}

		/// <summary>
		/// Same keep-or-delete pattern. A newly added XPath transform takes its expression from the
		/// XPath property, which here returns xpathExpression because no XPath transform is left in
		/// the chain. Its namespace map stays untouched until ResolveNamespaces runs.
		/// </summary>
		public void SetXPathTransform(bool value)
		{
			SignedXmlReference obj = this;
			SBXMLTransform.TElXMLTransform  transform;
			int stop =(0);
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					if (FReference.TransformChain[index] is SBXMLTransform.TElXMLXPathTransform)
					{
						if (value)
							return;
						FReference.TransformChain.Delete(index);
					}
					index -- ;
				} while (index != stop);
			}
			if (!value)
				return;
			transform = new SBXMLTransform.TElXMLXPathTransform();
			(transform as SBXMLTransform.TElXMLXPathTransform).XPath = obj.XPath;
			obj.AddTransform(transform);
		}

		/// <summary>
		/// Reads the last XPath transform in the chain; with none, returns the stored
		/// xpathExpression.
		/// </summary>
		public string GetXPath()
		{
			int index;
			SBXMLTransform.TElXMLTransform  transform;
			for (index = FReference.TransformChain.Count - 1; index >= 0; index --)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathTransform)
				{
					string result;
					result = (transform as SBXMLTransform.TElXMLXPathTransform).XPath;
					return  result;
				}
			}
			{
				string result;
				result = xpathExpression;
				return  result;
			}
		}

		/// <summary>
		/// Stores the value in xpathExpression every time and also writes it into the first XPath
		/// transform found from the start of the chain, if there is one.
		/// </summary>
		public void SetXPath(string value)
		{
			xpathExpression = value;
			int index;
			SBXMLTransform.TElXMLTransform  transform;
			for (index = 0; index <= FReference.TransformChain.Count - 1; index ++)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathTransform)
				{
					(transform as SBXMLTransform.TElXMLXPathTransform).XPath = value;
					return;
				}
			}
		}

		/// <summary>
		/// Joins the namespace prefixes of the last XPath transform with single spaces, leaving out
		/// "xml".
		/// </summary>
		public string GetXPathNamespacePrefixes()
		{
			int index;
			SBXMLTransform.TElXMLTransform  transform;
			SBXMLCore.TElXMLNamespaceMap map;
			int i;
			int skipped;
			int length;
			string result;
			result = "";
			for (index = FReference.TransformChain.Count - 1; index >= 0; index --)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathTransform)
				{
					map = (transform as SBXMLTransform.TElXMLXPathTransform).NamespaceMap;
					skipped = 0;
					for (i = 0; i <= map.Count - 1; i ++)
					{
						if ((!SBStrUtils.__Global.StringIsEmpty(map[i])) && (map[i] == "xml"))
						{
							skipped ++;
						}
						else
						{
							// A space goes in only before a kept entry that has an earlier kept
							// entry: for entries ["xml", "a", "b"], index 1 equals skipped 1 so
							// "a" gets none, and index 2 adds " b", giving "a b".
							if (i > skipped)
								result = result + " ";
							result = result + map[i];
						}
					}
					// Only the last XPath transform is read.
					break;
				}
			}
			// An empty or null result, including when the transform's map holds only "xml", falls
			// back to the stored xpathPrefixes.
			if ((result) == null)
				length = 0;
			else
				length = result.Length;
			if ((length) == 0)
				 result = xpathPrefixes;
			return  result;
		}

		/// <summary>
		/// Stores the list only; it reaches XPath transforms when ResolveNamespaces is called.
		/// </summary>
		public void SetXPathNamespacePrefixes(string value)
		{
			xpathPrefixes = value;
		}

		public bool HasXPathFilter2()
		{
			int index;
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				if (FReference.TransformChain[index] is SBXMLTransform.TElXMLXPathFilter2Transform)
				{
					bool result;
					result = true;
					return  result;
				}
			}
			{
				bool result;
				result = false;
				return  result;
			}
		}

		/// <summary>
		/// Same keep-or-delete pattern; the new XPath Filter 2 transform starts without items, and
		/// ResolveNamespaces builds them from the stored strings.
		/// </summary>
		public void SetXPathFilter2(bool value)
		{
			SignedXmlReference obj = this;
			int stop = 0;
			int index;
			index = FReference.TransformChain.Count - 1;
			if (index >= stop)
			{
				 stop -- ;
				do
				{
					if (FReference.TransformChain[index] is SBXMLTransform.TElXMLXPathFilter2Transform)
					{
						if (value)
							return;
						FReference.TransformChain.Delete(index);
					}
					index -- ;
				} while (index != stop);
			}
			if (!value)
				return;
			obj.AddTransform( new SBXMLTransform.TElXMLXPathFilter2Transform());
		}

		/// <summary>
		/// Joins the XPath of each item with commas, over every XPath Filter 2 transform in the
		/// chain; with no items it returns the stored xpathFilter2Expressions.
		/// </summary>
		public string GetXPathFilter2Expressions()
		{
			int index;
			SBXMLTransform.TElXMLTransform  transform;
			SBXMLTransform.TElXMLXPathFilter2Transform filter;
			SBXMLTransform.TElXMLXPathFilterItem item;
			int i;
			string result;
			result = "";
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
				{
					filter = transform as SBXMLTransform.TElXMLXPathFilter2Transform;
					for (i = 0; i <= filter.Count - 1; i++)
					{
						item = filter[i];
						if (i > 0)
							result = result + ",";
						 result = result + item.XPath;
					}
				}
			}
			if( SBStrUtils.__Global.StringIsEmpty(result))
				 result = xpathFilter2Expressions;
			return  result;
		}

		public void SetXPathFilter2Expressions(string value)
		{
			xpathFilter2Expressions = value;
		}

		/// <summary>
		/// Renders each item's Filter code as text: 1 is "intersect", 2 is "subtract", and any
		/// other code, including the 4 that ApplyXPathFilter2 sets for "union", is "union". Falls
		/// back to xpathFilter2Filters when nothing is found.
		/// </summary>
		public string GetXPathFilter2Filters()
		{
			int index;
			SBXMLTransform.TElXMLTransform  transform;
			SBXMLTransform.TElXMLXPathFilter2Transform filter;
			SBXMLTransform.TElXMLXPathFilterItem item;
			int i;
			string result;
			result = "";
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
				{
					filter = transform as SBXMLTransform.TElXMLXPathFilter2Transform;
					for (i = 0; i <= filter.Count - 1; i++)
					{
						item = filter[i];
						if (i > 0)
							result = result + ",";
						if (item.Filter == 1)
							 result = result + "intersect";
						else
							if (item.Filter == 2)
								 result = result + "subtract";
							else
								 result = result + "union";
					}
				}
			}
			if( SBStrUtils.__Global.StringIsEmpty(result))
				 result = xpathFilter2Filters;
			return  result;
		}

		public void SetXPathFilter2Filters(string value)
		{
			xpathFilter2Filters = value;
		}

		/// <summary>
		/// Reads the first XPath Filter 2 transform only: items are separated by commas and each
		/// item's prefixes by spaces, leaving out "xml". For items with maps ["xml", "a"] and ["b",
		/// "c"] the result is "a,b c". An empty result falls back to xpathFilter2Prefixes.
		/// </summary>
		public string GetXPathFilter2NamespacePrefixes()
		{
			int index;
			SBXMLTransform.TElXMLTransform  transform;
			SBXMLTransform.TElXMLXPathFilter2Transform filter;
			SBXMLTransform.TElXMLXPathFilterItem item;
			int k;
			int skipped;
			string result;
			result = "";
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
				{
					filter = transform as SBXMLTransform.TElXMLXPathFilter2Transform;
					for (k = 0; k <= filter.Count - 1; k++)
					{
						if (k > 0)
							result = result + ",";
						item = filter[k];
						skipped = 0;
						for (int k0 = 0; k0 <= item.NamespaceMap.Count - 1; k0++)
						{
							if ((!SBStrUtils.__Global.StringIsEmpty(item.NamespaceMap[k0])) && (item.NamespaceMap[k0] == "xml"))
							{
								skipped ++;
							}
							else
							{
								// Same spacing rule as GetXPathNamespacePrefixes, restarted for
								// each item because skipped is reset per item.
								if (k0 > skipped)
									result = result + " ";
								result = result + item.NamespaceMap[k0];
							}
						}
					}
					break;
				}
			}
			if( SBStrUtils.__Global.StringIsEmpty(result))
				 result = xpathFilter2Prefixes;
			return  result;
		}

		/// <summary>
		/// Stored only; ResolveNamespaces splits it on commas and gives entry k to filter item k.
		/// </summary>
		public void SetXPathFilter2NamespacePrefixes(string value)
		{
			xpathFilter2Prefixes = value;
		}

		public string GetCustomPrefix()
		{
			string  result;
			result = customPrefix;
			return  result;
		}

		public void SetCustomPrefix(string value)
		{
			customPrefix = value;
		}

		public string GetValueMode()
		{
			string  result;
			result = valueMode;
			return  result;
		}

		public void SetValueMode(string value)
		{
			valueMode = value;
		}

		public bool GetIsEnabled()
		{
			bool  result;
			result = isEnabled;
			return  result;
		}

		public void SetIsEnabled(bool value)
		{
			isEnabled = value;
		}

		public bool GetIsCached()
		{
			bool  result;
			result = isCached;
			return  result;
		}

		/// <summary>
		/// Unless transformsLocked is set, XPath, XPath Filter 2 and enveloped-signature transforms
		/// go in before the first transform of any other kind, and every other transform is
		/// appended. E.g. [C14N] plus an enveloped transform gives [Enveloped, C14N]; adding an
		/// XPath transform then gives [Enveloped, XPath, C14N].
		/// </summary>
		public void AddTransform(SBXMLTransform.TElXMLTransform Transform)
		{
			if (!transformsLocked)
			{
				if(! ((Transform is SBXMLTransform.TElXMLXPathFilter2Transform) ||(Transform is SBXMLTransform.TElXMLXPathTransform) ||(Transform is SBXMLTransform.TElXMLEnvelopedSignatureTransform)))
				{
					FReference.TransformChain.Add(Transform);
					return;
				}
				else
				{
					int index;
					for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
					{
						if(! ((FReference.TransformChain[index] is SBXMLTransform.TElXMLXPathFilter2Transform) ||(FReference.TransformChain[index] is SBXMLTransform.TElXMLXPathTransform) ||(FReference.TransformChain[index] is SBXMLTransform.TElXMLEnvelopedSignatureTransform)))
						{
							// Inserting at the first non-group index keeps earlier group members
							// ahead of the new one, so group transforms stay in the order they
							// were added.
							FReference.TransformChain.Insert(index, Transform);
							return;
						}
					}
				}
			}
			// Reached when locked, or when the chain is empty or holds only group transforms; in
			// both cases the new transform goes at the end.
			FReference.TransformChain.Add(Transform);
		}

		/// <summary>
		/// Call this after the prefix, expression and filter strings are set and the transforms
		/// exist, since it copies the stored strings into the chain. Each XPath transform's
		/// namespace map is cleared and rebuilt from xpathPrefixes. Each XPath Filter 2 transform
		/// gets new items appended while existing ones are kept, so another call adds the items
		/// again.
		/// </summary>
		public void ResolveNamespaces(NamespaceCollection namespaces)
		{
			SignedXmlReference.ReferenceContext state;
			SBXMLTransform.TElXMLTransform  transform;
			int index;
			SignedXmlReference.ReferenceContext initial;
			// state starts from default, and both fields are set before the helpers read them.
			initial = default(SignedXmlReference.ReferenceContext);
			 state = initial;
			 state.context = namespaces;
			 state.reference = this;
			for (index = 0; index <= FReference.TransformChain.Count - 1; index++)
			{
				transform = FReference.TransformChain[index];
				if (transform is SBXMLTransform.TElXMLXPathTransform)
				{
					 ApplyPrefixList(ref  state, (transform as SBXMLTransform.TElXMLXPathTransform).NamespaceMap, xpathPrefixes);
				}
				else
					if (transform is SBXMLTransform.TElXMLXPathFilter2Transform)
					{
						 ApplyXPathFilter2(ref  state, transform as SBXMLTransform.TElXMLXPathFilter2Transform);
					}
			}
		}

		public bool GetIsPrecomputed()
		{
			bool  result;
			result = isPrecomputed;
			return  result;
		}

		public void SetIsPrecomputed(bool value)
		{
			isPrecomputed = value;
		}

		public string GetDescription2()
		{
			string  result = SBXMLUtils.__Global. XMLStringToString(FDataObjectFormat.Description);
			return  result;
		}

		public void SetDescription(string value)
		{
			FDataObjectFormat.Description = SBXMLUtils.__Global.StringToXMLString(value);
		}

		public string GetEncoding()
		{
			string  result = SBXMLUtils.__Global. XMLStringToString(FDataObjectFormat.Encoding);
			return  result;
		}

		public void SetEncoding(string value)
		{
			FDataObjectFormat.Encoding = SBXMLUtils.__Global.StringToXMLString(value);
		}

		/// <summary>
		/// Returns "" for an empty identifier, and the bare identifier text when there is no
		/// description, no documentation references and qualifier 1. Otherwise the identifier is
		/// saved into a temporary document and its outer XML is returned. Plain text set through
		/// SetObjectIdentifier gets qualifier 2 or 3, so it is read back in this XML form rather
		/// than as the text given.
		/// </summary>
		public string GetObjectIdentifier()
		{
			SBXMLCore.TElXMLDOMDocument document;
			SBXMLCore.TElXMLDOMElement element;
			string result;
			if (FDataObjectFormat.ObjectIdentifier.IsEmpty())
			{
				result = "";
			}
			else
			{
				if(ValueUtilities.IsNullOrEmptyString( FDataObjectFormat.ObjectIdentifier.Description) && (FDataObjectFormat.ObjectIdentifier.DocumentationReferences.Count == 0) && (FDataObjectFormat.ObjectIdentifier.IdentifierQualifier == 1))
				{
					result = SBXMLUtils.__Global. XMLStringToString(FDataObjectFormat.ObjectIdentifier.Identifier);
				}
				else
				{
					element = null;
					 document = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						 element = FDataObjectFormat.ObjectIdentifier.SaveToXML( document);
						result = SBXMLUtils.__Global. XMLStringToString( element.OuterXML);
					}
					finally
					{
						  // The temporary element and document are disposed even if saving throws.
						  object  object0 =(object)element;
						ValueUtilities.DisposeAndNull( ref  object0);
						  element =(SBXMLCore.TElXMLDOMElement) object0;
						  object0 =(object) document;
						ValueUtilities.DisposeAndNull( ref  object0);
						  document =(SBXMLCore.TElXMLDOMDocument) object0;
					}
				}
			}
			return  result;
		}

		/// <summary>
		/// An empty value clears the identifier. A value starting with '&lt;' is parsed as XML and
		/// loaded into the identifier. Text beginning with
		/// "urn:" gets qualifier 2, and any other text gets qualifier 3.
		/// </summary>
		public void SetObjectIdentifier(string value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				FDataObjectFormat.ObjectIdentifier.Clear();
			}
			else
			{
				SBXMLCore.TElXMLDOMDocument document;
				SBXMLCore.TElXMLDOMElement element;
				// Only the first character decides between XML parsing and plain text.
				if (value[ValueUtilities.Zero()] == '<')
				{
					element = null;
					 document = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						 element = SBXMLUtils.__Global.ParseElementFromXMLString(SBXMLUtils.__Global.StringToXMLString(value),  document);
						// The identifier is loaded with the parsed element's own namespace URI.
						FDataObjectFormat.ObjectIdentifier.LoadFromXML(element, element.NamespaceURI);
					}
					finally
					{
						  // Disposes the parsed element and its document whether or not parsing or
						  // loading succeeds.
						  object  object0 =(object)element;
						ValueUtilities.DisposeAndNull( ref  object0);
						  element =(SBXMLCore.TElXMLDOMElement) object0;
						  object0 =(object) document;
						ValueUtilities.DisposeAndNull( ref  object0);
						  document =(SBXMLCore.TElXMLDOMDocument) object0;
					}
				}
				else
				{
					// Only the qualifier and identifier text are changed here; the description and
					// documentation references keep their previous values.
					if (SBStrUtils.__Global.StringStartsWith(value, "urn:", false))
					{
						FDataObjectFormat.ObjectIdentifier.IdentifierQualifier = 2;
						FDataObjectFormat.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(value);
					}
					else
					{
						FDataObjectFormat.ObjectIdentifier.IdentifierQualifier = 3;
						FDataObjectFormat.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(value);
					}
				}
			}
		}

		public string GetMimeType()
		{
			string  result = SBXMLUtils.__Global. XMLStringToString(FDataObjectFormat.MimeType);
			return  result;
		}

		public void SetMimeType(string value)
		{
			FDataObjectFormat.MimeType = SBXMLUtils.__Global.StringToXMLString(value);
		}

		/// <summary>
		/// Sets DigestMethod 3, the same code an empty SetDigestAlgorithm restores, and "ec" as the
		/// exclusive prefix; userTag is not set here.
		/// </summary>
		public SignedXmlReference()
			: base()
		{
			FReference = new SBXMLSec.TElXMLReference();
			FReference.DigestMethod = 3;
			targetType = 0;
			xpathExpression = "";
			xpathPrefixes = "";
			xpathFilter2Expressions = "";
			xpathFilter2Filters = "";
			xpathFilter2Prefixes = "";
			exclusivePrefix = "ec";
			customPrefix = "";
			valueMode = "";
			isEnabled = false;
			isCached = false;
			transformsLocked = false;
			FDataObjectFormat = new SBXMLAdES.TElXMLDataObjectFormat((short)3);
			isPrecomputed = false;
		}

		/// <summary>
		/// Runs the parameterless constructor first, then sets the reference ID.
		/// </summary>
		[MethodInfo("", true)]
		public SignedXmlReference(string id)
			: this()
		{
			FReference.ID = id;
		}

		/// <summary>
		/// Chains through the id constructor and then sets the URI.
		/// </summary>
		[MethodInfo("", true)]
		public SignedXmlReference(string id, string uri)
			: this(id)
		{
			FReference.URI = uri;
		}

		/// <summary>
		/// Disposes the native reference and the data object format through DisposeAndNull before
		/// calling the base cleanup.
		/// </summary>
		public override void DisposeManaged()
		{
			  object  object0 =(object) FReference;
			ValueUtilities.DisposeAndNull( ref  object0);
			  FReference =(SBXMLSec.TElXMLReference) object0;
			  object0 =(object) FDataObjectFormat;
			ValueUtilities.DisposeAndNull( ref  object0);
			  FDataObjectFormat =(SBXMLAdES.TElXMLDataObjectFormat) object0;
			base.DisposeManaged();
		}

		public string Id
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetId();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetId(value);
			}
		}

		public string Uri
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetUri();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetUri(value);
			}
		}

		/// <summary>
		/// Names pass through the hash-algorithm lookups in GetDigestAlgorithm and
		/// SetDigestAlgorithm, so an unknown name throws error 1048580.
		/// </summary>
		public string DigestAlgorithm
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetDigestAlgorithm();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetDigestAlgorithm(value);
			}
		}

		/// <summary>
		/// The setter stores through CloneArray, while the getter returns the native array itself.
		/// </summary>
		public byte[] DigestValue
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetDigestValue();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetDigestValue(value);
			}
		}

		public string ReferenceType
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetReferenceType();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetReferenceType(value);
			}
		}

		public bool HasUri
		{
			get
			{
				SignedXmlReference obj = this;
				return obj.GetHasUri();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetHasUri(value);
			}
		}

		public byte[] UriData
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetUriData();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetUriData(value);
			}
		}

		[Label("XMLReferenceTargetType")]
		public int TargetType
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetTargetType();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetTargetType(value);
			}
		}

		public bool IsCached
		{
			get
			{
				SignedXmlReference obj = this;
				return obj.GetIsCached();
			}
			// Writes the field directly; there is no SetIsCached.
			set
			{
				isCached = value;
			}
		}

		/// <summary>
		/// Reading scans the chain; writing adds or removes the transform through
		/// SetEnvelopedSignature.
		/// </summary>
		public bool EnvelopedSignature
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.HasEnvelopedSignature();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetEnvelopedSignature(value);
			}
		}

		public bool Base64Transform
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.HasBase64Transform();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetBase64Transform(value);
			}
		}

		public bool XPathTransform
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.HasXPathTransform();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPathTransform(value);
			}
		}

		/// <summary>
		/// Reads from the last XPath transform or xpathExpression; writes both the field and the
		/// first XPath transform.
		/// </summary>
		public string XPath
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetXPath();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPath(value);
			}
		}

		public string XPathNamespacePrefixes
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetXPathNamespacePrefixes();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPathNamespacePrefixes(value);
			}
		}

		public bool XPathFilter2
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.HasXPathFilter2();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPathFilter2(value);
			}
		}

		public string XPathFilter2Expressions
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetXPathFilter2Expressions();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPathFilter2Expressions(value);
			}
		}

		public string XPathFilter2Filters
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetXPathFilter2Filters();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPathFilter2Filters(value);
			}
		}

		public string XPathFilter2NamespacePrefixes
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetXPathFilter2NamespacePrefixes();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetXPathFilter2NamespacePrefixes(value);
			}
		}

		/// <summary>
		/// Reading returns 0 when there is no C14N transform; setting 0 removes every C14N
		/// transform.
		/// </summary>
		[Label("XMLCanonicalizationMethod")]
		public int CanonicalizationMethod
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetCanonicalizationMethod();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetCanonicalizationMethod(value);
			}
		}

		public string InclusiveNamespacesPrefixList
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetInclusiveNamespacesPrefixList();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetInclusiveNamespacesPrefixList(value);
			}
		}

		/// <summary>
		/// Plain field; it is applied to a C14N transform only by a later
		/// InclusiveNamespacesPrefixList set.
		/// </summary>
		public string ExclusivePrefix
		{
			get
			{
				return exclusivePrefix;
			}
			set
			{
				exclusivePrefix = value;
			}
		}

		/// <summary>
		/// Affects only later AddTransform calls; transforms already in the chain keep their order.
		/// </summary>
		public bool TransformsLocked
		{
			get
			{
				return transformsLocked;
			}
			set
			{
				transformsLocked = value;
			}
		}

		public string CustomPrefix
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetCustomPrefix();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetCustomPrefix(value);
			}
		}

		public string ValueMode
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetValueMode();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetValueMode(value);
			}
		}

		public bool IsEnabled
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetIsEnabled();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetIsEnabled(value);
			}
		}

		public bool IsPrecomputed
		{
			get
			{
				SignedXmlReference obj = this;
				return obj.GetIsPrecomputed();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetIsPrecomputed(value);
			}
		}

		/// <summary>
		/// Reads through GetDescription2 and writes through SetDescription.
		/// </summary>
		public string Description
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetDescription2();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetDescription(value);
			}
		}

		public string Encoding
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetEncoding();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetEncoding(value);
			}
		}

		/// <summary>
		/// Reading may return serialized XML rather than the text that was set; see
		/// GetObjectIdentifier.
		/// </summary>
		public string ObjectIdentifier
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetObjectIdentifier();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetObjectIdentifier(value);
			}
		}

		public string MimeType
		{
			get
			{
				SignedXmlReference obj = this;
				return  obj.GetMimeType();
			}
			set
			{
				SignedXmlReference obj = this;
				obj.SetMimeType(value);
			}
		}

		public string UserTag
		{
			get
			{
				return userTag;
			}
			set
			{
				userTag = value;
			}
		}

		/// <summary>
		/// Returns the native reference owned by this object, so changes made through it show up in
		/// every property here, and it is disposed along with this object.
		/// </summary>
		[PropertyInfo(false)]
		public SBXMLSec.TElXMLReference NativeReference
		{
			get
			{
				return FReference;
			}
		}

		/// <summary>
		/// Returns the owned data object format behind Description, Encoding, ObjectIdentifier and
		/// MimeType; it is disposed along with this object.
		/// </summary>
		[PropertyInfo(false)]
		public SBXMLAdES.TElXMLDataObjectFormat NativeDataObjectFormat
		{
			get
			{
				return FDataObjectFormat;
			}
		}

		/// <summary>
		/// Clears NSMap first, so an empty prefix list leaves it cleared. Each trimmed, non-empty
		/// prefix is looked up in a temporary map built from the context's namespace collection,
		/// and a prefix with no URI there is dropped without error. E.g. "ds foo" with only ds
		/// known puts just ds into NSMap.
		/// </summary>
		internal static void ApplyPrefixList(ref SignedXmlReference.ReferenceContext state, SBXMLCore.TElXMLNamespaceMap NSMap, string PrefixList)
		{
			NSMap.Clear();
			string[] prefixes = SBStrUtils.__Global.StringSplit( PrefixList, ' ', true);
			// An empty split result returns before the temporary map is built.
			if ((prefixes != null ? prefixes.Length : 0) == 0)
				return;
			SBXMLCore.TElXMLNamespaceMap map = XmlSignatureHelper. CreateNamespaceMap(state.context);
			try
			{
				string prefix, uri;
				for (int i = 0; i < prefixes.Length; i++)
				{
					prefix = SBStrUtils.__Global.StringTrim(prefixes[i]);
					if (ValueUtilities.IsNullOrEmptyString(prefix))
						continue;
					uri = map.FindNamespace( prefix);
					if(!ValueUtilities.IsNullOrEmptyString( uri))
						NSMap.AddNamespace( prefix, uri);
				}
			}
			finally
			{
				  object  object0 =(object)map;
				ValueUtilities.DisposeAndNull( ref  object0);
				  // The temporary map is disposed even if a lookup throws.
				  map =(SBXMLCore.TElXMLNamespaceMap) object0;
			}
		}

		/// <summary>
		/// Builds filter items from the three comma-separated strings of the reference carried in
		/// state, pairing entries by position. The count is the smaller of the expression and
		/// filter counts, so extra entries on either side are ignored: "//a,//b" with "subtract"
		/// gives one item "//a" with Filter 2.
		/// </summary>
		internal static void ApplyXPathFilter2(ref SignedXmlReference.ReferenceContext state, SBXMLTransform.TElXMLXPathFilter2Transform XPathFilter2Transform)
		{
			string[] filters = SBStrUtils.__Global.StringSplit(state.reference.xpathFilter2Filters, ',', false);
			string[] expressions = SBStrUtils.__Global.StringSplit(state.reference.xpathFilter2Expressions, ',', false);
			string[] prefixes = SBStrUtils.__Global.StringSplit(state.reference.xpathFilter2Prefixes, ',', false);
			SBXMLTransform.TElXMLXPathFilterItem item;
			string text;
			int count = expressions != null ? expressions.Length : 0;
			if (count > (filters != null ? filters.Length : 0))
				count = filters != null ? filters.Length : 0;
			for (int k = 0; k < count; k ++)
			{
				text = SBStrUtils.__Global.StringTrim(expressions[k]);
				// A blank expression is skipped but still uses up position k, so the filter and
				// prefix entries at k are skipped with it and later pairs stay aligned.
				if(SBStrUtils.__Global.StringIsEmpty(text))
					continue;
				item = new SBXMLTransform.TElXMLXPathFilterItem();
				XPathFilter2Transform.Add(item);
				item.XPath = text;
				text = SBStrUtils.__Global.StringTrim(filters[k]);
				// Filter text that matches none of the three names leaves Filter as the new item
				// had it.
				if (SBStrUtils.__Global.StringEquals(text, "intersect", true))
				{
					item.Filter = 1;
				}
				else
					if (SBStrUtils.__Global.StringEquals(text, "subtract", true))
					{
						item.Filter = 2;
					}
					else
						if (SBStrUtils.__Global.StringEquals(text, "union", true))
						{
							item.Filter = 4;
						}
				// Prefix entries are optional; an item past the end of the prefix list gets no
				// prefixes applied here.
				if (k < (prefixes != null ? prefixes.Length : 0))
					 ApplyPrefixList(ref  state, item.NamespaceMap, prefixes[k]);
			}
			// Runs only when the transform still has no items after the loop. In that case the
			// whole trimmed expressions string becomes one item, with the first prefix entry and
			// no Filter set here.
			if (XPathFilter2Transform.Count == 0)
			{
				text = SBStrUtils.__Global.StringTrim(state.reference.xpathFilter2Expressions);
				if(!SBStrUtils.__Global.StringIsEmpty(text))
				{
					item = new SBXMLTransform.TElXMLXPathFilterItem();
					XPathFilter2Transform.Add(item);
					item.XPath = text;
					if ((prefixes != null ? prefixes.Length : 0) > 0)
						 ApplyPrefixList(ref  state, item.NamespaceMap, prefixes[0]);
				}
			}
		}

		/// <summary>
		/// Carries the namespace collection used for prefix lookups and the reference whose stored
		/// strings ApplyXPathFilter2 reads; it is passed by ref through both helpers.
		/// </summary>
		internal struct ReferenceContext
		{
			public NamespaceCollection context;

			public SignedXmlReference reference;
		}
	}
}
