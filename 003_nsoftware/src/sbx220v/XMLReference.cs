/*
 * Wraps an SBXMLSec TElXMLReference and adds settings the library reference does not hold
 * directly: target type, XPath and XPath Filter 2 expressions, filters and prefix lists, a
 * canonicalization prefix and element selection options. Most getters and setters pass straight
 * through to the inner reference, while the canonicalization and Use…Transform members edit its
 * transform chain, finding, adding or deleting transforms of one kind. AddTransform keeps XPath,
 * XPath Filter 2 and enveloped-signature transforms ahead of all others. Stored prefix lists and
 * filter settings reach the chain only when UpdateNamespaces rebuilds namespace maps and filter
 * items, and several getters return the stored strings when the chain yields nothing.
 */
using System;

using SBXMLSec;
using SBXMLTransform;
using sbx220v;

namespace sbx220v
{
	[RZ( "XMLReference", 1793, "")]
	public class XMLReference : ZH
	{
		protected TElXMLReference reference;
		protected int targetType;
		protected string xpathExpression;
		protected string xpathPrefixList;
		/// <summary>
		/// Comma-separated lists that FillXPathFilter2 pairs up by position, one entry per filter
		/// item.
		/// </summary>
		protected string xpathFilter2Expressions;
		protected string xpathFilter2Filters;
		protected string xpathFilter2PrefixList;
		/// <summary>
		/// Used only by SetInclusiveNamespacesPrefixList when it configures a canonicalization
		/// transform; "ec" by default.
		/// </summary>
		protected string canonicalizationPrefix;
		protected string customElementId;
		protected string targetXMLElement;
		protected bool autoGenerateElementId;
		protected int elementIndex;

		/// <summary>
		/// Any current reference is passed to ZS.sh first; the object kept is the result of
		/// value.Clone(), not value itself.
		/// </summary>
		public void SetReference(SBXMLSec.TElXMLReference value)
		{
			if (this.reference != null)
			{
				object old = this.reference;
				ZS.sh(ref old);
				this.reference = (SBXMLSec.TElXMLReference)old;
			}
			this.reference = value.Clone();
		}

		/// <summary>
		/// Copies another XMLReference: the inner reference through SetReference and every settings
		/// field as is; an argument of another type is sent to ZS.O() first.
		/// </summary>
		public override void CM(ZH a)
		{
			XMLReference self = this;
			if (!(a is XMLReference)) ZS.O();
			self.SetReference(((a as XMLReference)).Reference);
			targetType = (((a as XMLReference))).targetType;
			xpathExpression = (((a as XMLReference))).xpathExpression;
			xpathPrefixList = (((a as XMLReference))).xpathPrefixList;
			xpathFilter2Expressions = (((a as XMLReference))).xpathFilter2Expressions;
			xpathFilter2Filters = (((a as XMLReference))).xpathFilter2Filters;
			xpathFilter2PrefixList = (((a as XMLReference))).xpathFilter2PrefixList;
			canonicalizationPrefix = (((a as XMLReference))).canonicalizationPrefix;
			customElementId = (((a as XMLReference))).customElementId;
			targetXMLElement = (((a as XMLReference))).targetXMLElement;
			autoGenerateElementId = (((a as XMLReference))).autoGenerateElementId;
			elementIndex = (((a as XMLReference))).elementIndex;
		}

		public override ZH sp()
		{
			return new XMLReference();
		}

		public string GetID()
		{
			return this.reference.ID;
		}

		public void SetID(string value)
		{
			this.reference.ID = value;
		}

		public string GetURI()
		{
			return this.reference.URI;
		}

		public void SetURI(string value)
		{
			this.reference.URI = value;
		}

		public string GetDigestMethod()
		{
			// Converts the library's digest method to a hash algorithm first, then passes it to
			// dVZ.Wr.
			return dVZ.Wr(SBXMLSec.__Global.DigestMethodToHashAlgorithm(this.reference.DigestMethod));
		}

		public void SetDigestMethod(string value)
		{
			try
			{
				// An empty name restores the same digest method value the constructors set.
				if (string.IsNullOrEmpty(value))
				{
					this.reference.DigestMethod = 3;
				}
				else
				{
					this.reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(dVZ.Wc(value));
				}
			}
			catch (Exception)
			{
				// Any exception from the conversion is turned into a ZS.j call with the
				// "Unsupported hash algorithm" message.
				ZS.j(1048580, "Unsupported hash algorithm");
			}
		}

		public byte[] GetDigestValue()
		{
			return this.reference.DigestValue;
		}

		public void SetDigestValue(byte[] value)
		{
			this.reference.DigestValue = SBBufferUtils.__Global.CloneArray(value);
		}

		public string GetReferenceType()
		{
			return this.reference.RefType;
		}

		public void SetReferenceType(string value)
		{
			this.reference.RefType = value;
		}

		public bool GetHasURI()
		{
			return this.reference.HasURI;
		}

		public void SetHasURI(bool value)
		{
			this.reference.HasURI = value;
		}

		public byte[] GetTargetData()
		{
			return this.reference.URIData;
		}

		public void SetTargetData(byte[] value)
		{
			this.reference.URIData = SBBufferUtils.__Global.CloneArray(value);
		}

		public int GetTargetType()
		{
			return targetType;
		}

		public void SetTargetType([Zp("XMLReferenceTargetType")] int value)
		{
			targetType = value;
		}

		/// <summary>
		/// Reads the last canonicalization transform in the chain and maps its method through
		/// dLG.sz; returns 0 when the chain has none.
		/// </summary>
		public int GetCanonicalizationMethod()
		{
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLC14NTransform)
				{
					int method = dLG.sz(((transform as TElXMLC14NTransform)).CanonicalizationMethod);
					return method;
				}
			}
			return 0;
		}

		/// <summary>
		/// A nonzero value updates the last canonicalization transform and stops. Zero deletes
		/// every canonicalization transform; the loop runs from the end, so a deletion never shifts
		/// an index still to be visited.
		/// </summary>
		public void SetCanonicalizationMethod([Zp("XMLCanonicalizationMethod")] int value)
		{
			XMLReference self = this;
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLC14NTransform)
				{
					if (value != 0)
					{
						(((transform as TElXMLC14NTransform)).CanonicalizationMethod = dLG.rq(value));
						return;
					}
					else
					{
						this.reference.TransformChain.Delete(index);
					}
				}
			}
			// Reached with a nonzero value only when no canonicalization transform exists;
			// AddTransform appends the new one at the end of the chain.
			if (value != 0) self.AddTransform(new TElXMLC14NTransform(dLG.rq(value)));
		}

		/// <summary>
		/// Taken from the last canonicalization transform; empty when there is none.
		/// </summary>
		public string GetInclusiveNamespacesPrefixList()
		{
			string result = "";
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLC14NTransform)
				{
					result = (((transform as TElXMLC14NTransform)).InclusiveNamespacesPrefixList);
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike the getter, this acts on the first canonicalization transform only. Methods 3 and
		/// 4 take the list along with the current canonicalizationPrefix; for any other method a
		/// non-empty list goes to ZS.j, while an empty one is ignored.
		/// </summary>
		public void SetInclusiveNamespacesPrefixList(string value)
		{
			XMLReference self = this;
			for (int index = 0; index <= (this.reference.TransformChain.Count - 1); index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLC14NTransform)
				{
					TElXMLC14NTransform c14n = (transform as TElXMLC14NTransform);
					if (((c14n.CanonicalizationMethod == 3) || (c14n.CanonicalizationMethod == 4)))
					{
						c14n.InclusiveNamespacesPrefixList = value;
						c14n.ExclusiveCanonicalizationPrefix = dLG.rp(canonicalizationPrefix);
					}
					else
					{
						if (!string.IsNullOrEmpty(value))
						{
							ZS.j(1048580, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
						}
					}
					return;
				}
			}
			// With no canonicalization transform and a non-empty list, a new transform with method
			// value 3 is created, given the list and prefix, and added.
			if (!string.IsNullOrEmpty(value))
			{
				TElXMLC14NTransform newTransform = new TElXMLC14NTransform((short)3);
				newTransform.InclusiveNamespacesPrefixList = value;
				newTransform.ExclusiveCanonicalizationPrefix = dLG.rp(canonicalizationPrefix);
				self.AddTransform(newTransform);
			}
		}

		public bool GetUseEnvelopedSignatureTransform()
		{
			for (int index = this.reference.TransformChain.Count - 1; index >= 0; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLEnvelopedSignatureTransform)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// All Use…Transform setters follow this pattern: true keeps an existing transform of that
		/// kind or adds one, false deletes every transform of that kind, working from the end so
		/// deletions leave unvisited indices unchanged.
		/// </summary>
		public void SetUseEnvelopedSignatureTransform(bool value)
		{
			XMLReference self = this;
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLEnvelopedSignatureTransform)
				{
					if (value) return;
					else this.reference.TransformChain.Delete(index);
				}
			}
			if (!value) return;
			self.AddTransform(new TElXMLEnvelopedSignatureTransform());
		}

		public bool GetUseBase64Transform()
		{
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLBase64Transform)
				{
					return true;
				}
			}
			return false;
		}

		public void SetUseBase64Transform(bool value)
		{
			XMLReference self = this;
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLBase64Transform)
				{
					if (value) return;
					else this.reference.TransformChain.Delete(index);
				}
			}
			if (!value) return;
			self.AddTransform(new TElXMLBase64Transform());
		}

		public bool GetUseXPathTransform()
		{
			for (int index = this.reference.TransformChain.Count - 1; index >= 0; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLXPathTransform)
				{
					return true;
				}
			}
			return false;
		}

		public void SetUseXPathTransform(bool value)
		{
			XMLReference self = this;
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLXPathTransform)
				{
					if (value) return;
					else this.reference.TransformChain.Delete(index);
				}
			}
			if (!value) return;
			// The new transform's XPath comes from ReadXPathExpression, which, with no XPath
			// transform left in the chain, returns the stored xpathExpression.
			TElXMLXPathTransform transform = new TElXMLXPathTransform();
			transform.XPath = self.ReadXPathExpression();
			self.AddTransform(transform);
		}

		/// <summary>
		/// The last XPath transform's expression wins; the stored value is returned only when the
		/// chain has no XPath transform.
		/// </summary>
		public string GetXPathExpression()
		{
			for (int index = this.reference.TransformChain.Count - 1; index >= 0; index--)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathTransform)
				{
					string expression = (((transform as TElXMLXPathTransform)).XPath);
					return expression;
				}
			}
			return xpathExpression;
		}

		public void SetXPathExpression(string value)
		{
			// Stored even when no XPath transform exists, so a later SetUseXPathTransform(true)
			// uses it; otherwise only the first XPath transform is updated.
			xpathExpression = value;
			int last = this.reference.TransformChain.Count - 1;
			for (int index = 0; index <= last; index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathTransform)
				{
					(((transform as TElXMLXPathTransform)).XPath = value);
					return;
				}
			}
		}

		/// <summary>
		/// Lists the first XPath transform's namespace prefixes separated by spaces, leaving out
		/// empty and "xml" entries. Example: a map of "", "ds", "xs" gives "ds xs", because the
		/// skip counter lets the first kept prefix start without a space. Falls back to the stored
		/// list when nothing is produced.
		/// </summary>
		public string GetXPathPrefixList()
		{
			string result = "";
			int last = this.reference.TransformChain.Count - 1;
			for (int index = 0; index <= last; index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathTransform)
				{
					SBXMLCore.TElXMLNamespaceMap map = (((transform as TElXMLXPathTransform)).NamespaceMap);
					int skipped = 0;
					int lastPrefix = map.Count - 1;
					for (int prefixIndex = 0; prefixIndex <= lastPrefix; prefixIndex++)
					{
						if (string.IsNullOrEmpty(map[prefixIndex]) || (map[prefixIndex] == "xml"))
						{
							skipped++;
						}
						else 
						{
							if (prefixIndex > skipped) result += " ";
							result += map[prefixIndex];
						}
					}
					break;
				}
			}
			int length = ((((result != null) ? result.Length : 0)));
			if (length == 0) result = xpathPrefixList;
			return result;
		}

		/// <summary>
		/// Only stored; it reaches an XPath transform's namespace map when UpdateNamespaces runs.
		/// </summary>
		public void SetXPathPrefixList(string value)
		{
			xpathPrefixList = value;
		}

		public bool GetUseXPathFilter2Transform()
		{
			for (int index = this.reference.TransformChain.Count - 1; index >= 0; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLXPathFilter2Transform)
				{
					return true;
				}
			}
			return false;
		}

		public void SetUseXPathFilter2Transform(bool value)
		{
			XMLReference self = this;
			int first = 0;
			for (int index = this.reference.TransformChain.Count - 1; index >= first; index--)
			{
				if (this.reference.TransformChain[index] is TElXMLXPathFilter2Transform)
				{
					if (value) return;
					else this.reference.TransformChain.Delete(index);
				}
			}
			if (!value) return;
			self.AddTransform(new TElXMLXPathFilter2Transform());
		}

		/// <summary>
		/// Item expressions are joined with commas; the stored string is returned when the chain
		/// yields none.
		/// </summary>
		public string GetXPathFilter2Expressions()
		{
			string result = "";
			int last = this.reference.TransformChain.Count - 1;
			for (int index = 0; index <= last; index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathFilter2Transform)
				{
					TElXMLXPathFilter2Transform filter2 = (transform as TElXMLXPathFilter2Transform);
					int lastItem = filter2.Count - 1;
					for (int itemIndex = 0; itemIndex <= lastItem; itemIndex++)
					{
						TElXMLXPathFilterItem item = filter2[itemIndex];
						if (itemIndex > 0) result += ",";
						result += item.XPath;
					}
				}
			}
			if (string.IsNullOrEmpty(result))
			{
				result = this.xpathFilter2Expressions;
			}
			return result;
		}

		public void SetXPathFilter2Expressions(string value)
		{
			// Only stored; FillXPathFilter2 applies it during UpdateNamespaces.
			this.xpathFilter2Expressions = value;
		}

		public string GetXPathFilter2Filters()
		{
			string result = "";
			int last = this.reference.TransformChain.Count - 1;
			int index;
			for (index = 0; index <= last; index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathFilter2Transform)
				{
					TElXMLXPathFilter2Transform filter2 = (transform as TElXMLXPathFilter2Transform);
					int lastItem = filter2.Count - 1;
					for (int itemIndex = 0; itemIndex <= lastItem; itemIndex++)
					{
						TElXMLXPathFilterItem item = filter2[itemIndex];
						if (itemIndex > 0) result += ",";
						// Codes map back to the names FillXPathFilter2 assigns: 1 is intersect, 2
						// subtract, and any other value is reported as union.
						if (item.Filter == 1) result += "intersect";
						else if (item.Filter == 2) result += "subtract";
						else result += "union";
					}
				}
			}
			if (string.IsNullOrEmpty(result)) result = this.xpathFilter2Filters;
			return result;
		}

		public void SetXPathFilter2Filters(string value)
		{
			this.xpathFilter2Filters = value;
		}

		/// <summary>
		/// Reads only the first filter2 transform: items are separated by commas and each item's
		/// prefixes by spaces, leaving out empty and "xml" prefixes as GetXPathPrefixList does.
		/// </summary>
		public string GetXPathFilter2PrefixList()
		{
			string result = "";
			int last = this.reference.TransformChain.Count - 1;
			int index;
			for (index = 0; index <= last; index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathFilter2Transform)
				{
					TElXMLXPathFilter2Transform filter2 = (transform as TElXMLXPathFilter2Transform);
					int lastItem = filter2.Count - 1;
					for (int itemIndex = 0; itemIndex <= lastItem; itemIndex++)
					{
						if (itemIndex > 0) result += ",";
						TElXMLXPathFilterItem item = filter2[itemIndex];
						int skipped = 0;
						int lastPrefix = item.NamespaceMap.Count - 1;
						for (int prefixIndex = 0; prefixIndex <= lastPrefix; prefixIndex++)
						{
							if (string.IsNullOrEmpty(item.NamespaceMap[prefixIndex]) || (item.NamespaceMap[prefixIndex] == "xml"))
							{
								skipped++;
							}
							else 
							{
								if (prefixIndex > skipped) result += " ";
								result += item.NamespaceMap[prefixIndex];
							}
						}
					}
					break;
				}
			}
			if (string.IsNullOrEmpty(result)) result = xpathFilter2PrefixList;
			return result;
		}

		public void SetXPathFilter2PrefixList(string value)
		{
			xpathFilter2PrefixList = value;
		}

		public string GetCustomElementId()
		{
			return customElementId;
		}

		public void SetCustomElementId(string value)
		{
			customElementId = value;
		}

		public string GetTargetXMLElement()
		{
			return targetXMLElement;
		}

		public void SetTargetXMLElement(string value)
		{
			targetXMLElement = value;
		}

		public bool GetAutoGenerateElementId()
		{
			return autoGenerateElementId;
		}

		public void SetAutoGenerateElementId(bool value)
		{
			autoGenerateElementId = value;
		}

		public int GetIndex()
		{
			return elementIndex;
		}

		public void SetIndex(int value)
		{
			elementIndex = value;
		}

		/// <summary>
		/// Transforms of other kinds are appended. XPath, XPath Filter 2 and enveloped-signature
		/// transforms go just before the first transform of any other kind, so they stay at the
		/// front. Example: adding an XPath transform to [enveloped, canonicalization] gives
		/// [enveloped, XPath, canonicalization].
		/// </summary>
		public void AddTransform(TElXMLTransform transform)
		{
			if ((!(transform is TElXMLXPathFilter2Transform)) && (!(transform is TElXMLXPathTransform)) && (!(transform is TElXMLEnvelopedSignatureTransform)))
			{
				this.reference.TransformChain.Add(transform);
				return;
			}
			int last = this.reference.TransformChain.Count - 1;
			for (int index = 0; index <= last; index++)
			{
				TElXMLTransform existing = this.reference.TransformChain[index];
				if ((!(existing is TElXMLXPathFilter2Transform)) && (!(existing is TElXMLXPathTransform)) && (!(existing is TElXMLEnvelopedSignatureTransform)))
				{
					this.reference.TransformChain.Insert(index, transform);
					return;
				}
			}
			this.reference.TransformChain.Add(transform);
		}

		/// <summary>
		/// Rebuilds each XPath transform's namespace map from xpathPrefixList and each filter2
		/// transform's items from the filter2 fields, resolving prefixes against source. Until this
		/// runs, setting those fields has no effect on the chain.
		/// </summary>
		public void UpdateNamespaces(dLn source)
		{
			XMLReference self = this;
			int last = this.reference.TransformChain.Count - 1;
			for (int index = 0; index <= last; index++)
			{
				TElXMLTransform transform = this.reference.TransformChain[index];
				if (transform is TElXMLXPathTransform) self.FillNamespaceMap(((transform as TElXMLXPathTransform)).NamespaceMap, xpathPrefixList, source);
				else if (transform is TElXMLXPathFilter2Transform) self.FillXPathFilter2((transform as TElXMLXPathFilter2Transform), source);
			}
		}

		/// <summary>
		/// Defaults: digest method value 3, canonicalization prefix "ec", element index -1 and
		/// empty strings; no transforms are added.
		/// </summary>
		public XMLReference()
		{
			this.reference = new TElXMLReference();
			this.reference.DigestMethod = 3;
			targetType = 0;
			xpathExpression = "";
			xpathPrefixList = "";
			xpathFilter2Expressions = "";
			xpathFilter2Filters = "";
			xpathFilter2PrefixList = "";
			canonicalizationPrefix = "ec";
			customElementId = "";
			targetXMLElement = "";
			autoGenerateElementId = false;
			elementIndex = -1;
		}

		[ZV("", true)]
		public XMLReference(string id)
		{
			this.reference = new TElXMLReference();
			this.reference.ID = id;
			this.reference.DigestMethod = 3;
			targetType = 0;
			xpathExpression = "";
			xpathPrefixList = "";
			xpathFilter2Expressions = "";
			xpathFilter2Filters = "";
			xpathFilter2PrefixList = "";
			canonicalizationPrefix = "ec";
			customElementId = "";
			targetXMLElement = "";
			autoGenerateElementId = false;
			elementIndex = -1;
		}

		[ZV("", true)]
		public XMLReference(string id, string uri) : this(id)
		{
			this.reference.URI = uri;
		}

		/// <summary>
		/// The inner reference goes to ZS.sh before base.sG() runs.
		/// </summary>
		public override void sG()
		{
			object old = this.reference;
			ZS.sh(ref old);
			this.reference = (SBXMLSec.TElXMLReference)old;
			base.sG();
		}

		public void WriteURI(string value)
		{
			XMLReference self = this;
			self.SetURI(value);
		}

		public void WriteDigestMethod(string value)
		{
			XMLReference self = this;
			self.SetDigestMethod(value);
		}

		public byte[] ReadTargetData()
		{
			XMLReference self = this;
			return self.GetTargetData();
		}

		public void WriteTargetData(byte[] value)
		{
			XMLReference self = this;
			self.SetTargetData(value);
		}

		[Zp("XMLReferenceTargetType")]
		public int TargetType
		{
			get
			{
				return GetTargetType();
			}
			set
			{
				SetTargetType(value);
			}
		}

		public string ReadXPathExpression()
		{
			XMLReference self = this;
			return self.GetXPathExpression();
		}

		[Zp("XMLCanonicalizationMethod")]
		public int CanonicalizationMethod
		{
			get
			{
				return GetCanonicalizationMethod();
			}
			set
			{
				SetCanonicalizationMethod(value);
			}
		}

		public void SetCanonicalizationPrefix(string value)
		{
			canonicalizationPrefix = value;
		}

		public string ReadCustomElementId()
		{
			XMLReference self = this;
			return self.GetCustomElementId();
		}

		public void WriteCustomElementId(string value)
		{
			XMLReference self = this;
			self.SetCustomElementId(value);
		}

		public string ReadTargetXMLElement()
		{
			XMLReference self = this;
			return self.GetTargetXMLElement();
		}

		public void WriteTargetXMLElement(string value)
		{
			XMLReference self = this;
			self.SetTargetXMLElement(value);
		}

		public bool ReadAutoGenerateElementId()
		{
			XMLReference self = this;
			return self.GetAutoGenerateElementId();
		}

		public void WriteAutoGenerateElementId(bool value)
		{
			XMLReference self = this;
			self.SetAutoGenerateElementId(value);
		}

		public int ReadIndex()
		{
			XMLReference self = this;
			return self.GetIndex();
		}

		/// <summary>
		/// Returns the held instance itself, so changes made through it act on this object's
		/// reference and transform chain.
		/// </summary>
		[Zy(false)]
		public SBXMLSec.TElXMLReference Reference
		{
			get
			{
				return this.reference;
			}
		}

		/// <summary>
		/// The map is cleared first, so an empty prefix list leaves it empty. Each trimmed,
		/// non-empty prefix is looked up in the map dLG.rt builds from source, and only prefixes
		/// that resolve to a non-empty namespace are added; the rest are dropped without error.
		/// </summary>
		private void FillNamespaceMap(SBXMLCore.TElXMLNamespaceMap map, string prefixList, dLn source)
		{
			map.Clear();
			string[] prefixes = SBStrUtils.__Global.StringSplit(prefixList, ' ', true);
			if (((prefixes == null) ? 0 : ((Array)prefixes).Length) == 0)
			{
				return;
			}
			SBXMLCore.TElXMLNamespaceMap sourceMap = dLG.rt(source);
			try
			{
				for (int index = 0; index <= (((prefixes != null) ? ((Array)prefixes).Length : 0) - 1); index++)
				{
					string prefix = SBStrUtils.__Global.StringTrim(prefixes[index]);
					if (string.IsNullOrEmpty(prefix))
					{
						continue;
					}
					string namespaceUri = sourceMap.FindNamespace(prefix);
					if (!string.IsNullOrEmpty(namespaceUri)) map.AddNamespace(prefix, namespaceUri);
				}
			}
			finally
			{
				// The map from dLG.rt is passed to ZS.sh even when a lookup throws.
				object old = sourceMap;
				ZS.sh(ref old);
				sourceMap = (SBXMLCore.TElXMLNamespaceMap)old;
			}
		}

		/// <summary>
		/// Pairs each expression with its filter by position, so only min(expressions, filters)
		/// entries are used. Blank expressions are skipped, and an unknown filter name leaves the
		/// item's default filter in place. Existing items are cleared first.
		/// </summary>
		private void FillXPathFilter2(TElXMLXPathFilter2Transform transform, dLn source)
		{
			XMLReference self = this;
			string[] filters = SBStrUtils.__Global.StringSplit(this.xpathFilter2Filters, ',', false);
			string[] expressions = SBStrUtils.__Global.StringSplit(this.xpathFilter2Expressions, ',', false);
			string[] prefixLists = SBStrUtils.__Global.StringSplit(xpathFilter2PrefixList, ',', false);
			int count;
			int index;
			string text;
			TElXMLXPathFilterItem item;
			// Example: expressions "//a,//b" with filters "union" give count 1, so only "//a"
			// becomes an item.
			count = ((expressions == null) ? 0 : ((Array)expressions).Length);
			if (count > (((filters != null) ? ((Array)filters).Length : 0)))
			{
				count = ((filters == null) ? 0 : ((Array)filters).Length);
			}
			transform.FItems.Clear();
			for (index = 0; index <= (count - 1); index++)
			{
				text = SBStrUtils.__Global.StringTrim(expressions[index]);
				if (string.IsNullOrEmpty(text))
				{
					continue;
				}
				item = new TElXMLXPathFilterItem();
				transform.Add(item);
				item.XPath = text;
				text = SBStrUtils.__Global.StringTrim(filters[index]);
				if (SBStrUtils.__Global.StringEquals(text, "intersect", true)) item.Filter = 1;
				else if (SBStrUtils.__Global.StringEquals(text, "subtract", true)) item.Filter = 2;
				else if (SBStrUtils.__Global.StringEquals(text, "union", true)) item.Filter = 4;
				// The prefix list at the same position fills the item's namespaces; items past the
				// end of the prefix lists get none.
				if ((index < ((prefixLists == null) ? 0 : ((Array)prefixLists).Length))) self.FillNamespaceMap(item.NamespaceMap, prefixLists[index], source);
			}
			// When no item was built, the whole trimmed expressions string, commas included,
			// becomes one item with the item's default filter and the first prefix list.
			if (transform.Count == 0)
			{
				text = SBStrUtils.__Global.StringTrim(this.xpathFilter2Expressions);
				if (string.IsNullOrEmpty(text)) return;
				item = new TElXMLXPathFilterItem();
				transform.Add(item);
				item.XPath = text;
				if (((((prefixLists == null) ? 0 : ((Array)prefixLists).Length))) > 0) self.FillNamespaceMap(item.NamespaceMap, prefixLists[0], source);
			}
		}
	}
}
