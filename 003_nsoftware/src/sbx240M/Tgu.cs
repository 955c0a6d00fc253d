/*
 * Wraps an XML-signature reference (TElXMLReference) and an XAdES data-object-format record in
 * accessor methods, and keeps the reference's transform chain in step with simple flags and
 * strings. Getters scan the chain for a transform of one type. Setters add, update or delete
 * transforms, and Gq keeps XPath, XPath Filter 2 and enveloped-signature transforms ahead of all
 * others. The settings for XPath prefixes, filter-2 expressions, filter types and prefix lists are
 * only stored in fields. Gn, given a namespace source, later turns them into namespace maps and
 * filter items, so the transforms must already be enabled when Gn runs. Tgi is a list whose new
 * items are created as Tgu.
 */
using System;
using SBXMLTransform;
namespace sbx240M {
	[Jr("XMLReference", 1793, "")]
	public class Tgu : Ja {
		/// <summary>
		/// The wrapped reference: read by most accessors, swapped by G and passed to Jx.xg by xg.
		/// </summary>
		protected SBXMLSec.TElXMLReference T;
		protected int fod;
		/// <summary>
		/// XPath expression kept even when no XPath transform exists: sx falls back to it, and GF
		/// uses it for a newly enabled XPath transform.
		/// </summary>
		protected string foe;
		/// <summary>
		/// Space-separated prefixes for the plain XPath transform: Gn turns them into its namespace
		/// map, and sW falls back to them.
		/// </summary>
		protected string i;
		/// <summary>
		/// Comma-separated filter-2 expressions, split by LoadXPathFilter2 into one item per entry.
		/// </summary>
		protected string fof;
		/// <summary>
		/// Comma-separated filter-2 set operations ("intersect", "subtract", "union"), paired by
		/// position with the entries of fof.
		/// </summary>
		protected string W;
		/// <summary>
		/// Comma-separated prefix lists, one per filter-2 item, each list itself space-separated.
		/// </summary>
		protected string o;
		/// <summary>
		/// Passed through Tcy.oo into ExclusiveCanonicalizationPrefix by Z; set it with GZ before
		/// calling Z.
		/// </summary>
		protected string s;
		protected string r;
		protected string t;
		protected bool fog;
		protected bool u;
		protected SBXMLAdES.TElXMLDataObjectFormat e;
		protected bool foh;
		protected internal string foi;
		/// <summary>
		/// Replaces T with reference.Clone(), so later changes to the caller's object do not reach
		/// T; a null argument throws at the Clone call.
		/// </summary>
		public void G(SBXMLSec.TElXMLReference reference) {
			if (T != null) {
				object previous = T;
				Jx.xg(ref previous);
				T = (SBXMLSec.TElXMLReference)previous;
			}
			T = reference.Clone();
		}
		/// <summary>
		/// Calls Jx.C when source is not a Tgu; otherwise takes its reference through G and copies
		/// the listed fields.
		/// </summary>
		public override void ig(Ja source) {
			if (!(source is Tgu)) Jx.C();
			Tgu other = source as Tgu;
			G(other.v);
			fod = other.fod;
			foe = other.foe;
			i = other.i;
			fof = other.fof;
			W = other.W;
			o = other.o;
			s = other.s;
			r = other.r;
			t = other.t;
			fog = other.fog;
			u = other.u;
			foh = other.foh;
			// Assigns into the existing e instead of replacing it, so e stays this object's own
			// instance.
			e.Assign((SBXMLAdES.TElXMLAdESElement)other.e);
		}
		public override Ja xm() {
			return new Tgu();
		}
		public string oj() {
			return T.ID;
		}
		public void k(string id) {
			T.ID = id;
		}
		public string oL() {
			return T.URI;
		}
		public void J(string uri) {
			T.URI = uri;
		}
		public string oF() {
			return TTy.Bm(SBXMLSec.__Global.DigestMethodToHashAlgorithm(T.DigestMethod));
		}
		/// <summary>
		/// When Jx.xY(algorithm) holds, DigestMethod reverts to 3, the constructors' default; any
		/// exception from the name conversion becomes a Jx.w call with code 0x100004.
		/// </summary>
		public void q(string algorithm) {
			try {
				if (Jx.xY(algorithm)) T.DigestMethod = 3; else T.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(TTy.BQ(algorithm));
			}
			catch (Exception) {
				Jx.w(0x100004, "Unsupported hash algorithm");
			}
		}
		public byte[] om() {
			return T.DigestValue;
		}
		public void n(byte[] digest) {
			// Stores the result of CloneArray, not the caller's array.
			T.DigestValue = SBBufferUtils.__Global.CloneArray(digest);
		}
		public string og() {
			return T.RefType;
		}
		public void C(string refType) {
			T.RefType = refType;
		}
		public bool ob() {
			return T.HasURI;
		}
		public void V(bool hasUri) {
			T.HasURI = hasUri;
		}
		public byte[] oQ() {
			return T.URIData;
		}
		public void S(byte[] uriData) {
			T.URIData = SBBufferUtils.__Global.CloneArray(uriData);
		}
		public int oU() {
			return fod;
		}
		public void R([Jh("XMLReferenceTargetType")]int targetType) {
			fod = targetType;
		}
		/// <summary>
		/// Walks the chain from the last transform to the first; stop becomes -1, so with Count 3
		/// the indices are 2, 1, 0. Returns the method of the last C14N transform, or 0 if there is
		/// none.
		/// </summary>
		public int op() {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLC14NTransform) {
						return Tcy.WA(((TElXMLC14NTransform)transform).CanonicalizationMethod);
					}
					index--;
				} while (index != stop);
			}
			return 0;
		}
		/// <summary>
		/// For a nonzero method, only the last C14N transform is updated, and one is appended
		/// through Gq if none exists. Method 0 deletes every C14N transform and adds nothing;
		/// walking backward means a deletion never shifts an index still to be visited.
		/// </summary>
		public void y([Jh("XMLCanonicalizationMethod")]int method) {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLC14NTransform) {
						if (method != 0) {
							((TElXMLC14NTransform)transform).CanonicalizationMethod = Tcy.We(method);
							return;
						}
						T.TransformChain.Delete(index);
					}
					index--;
				} while (index != stop);
			}
			if (method != 0) Gq(new TElXMLC14NTransform(Tcy.We(method)));
		}
		/// <summary>
		/// Returns the prefix list of the last C14N transform, or "" when the chain has none.
		/// </summary>
		public string oh() {
			string prefixList = "";
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLC14NTransform) {
						prefixList = ((TElXMLC14NTransform)transform).InclusiveNamespacesPrefixList;
						return prefixList;
					}
					index--;
				} while (index != stop);
			}
			return prefixList;
		}
		/// <summary>
		/// Acts only on the last C14N transform. If none exists and Jx.xY(prefixList) does not
		/// hold, a new method-3 transform is created and Gq places it at the end.
		/// </summary>
		public void Z(string prefixList) {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			SBXMLTransform.TElXMLTransform transform;
			TElXMLC14NTransform c14n;
			if (index >= stop) {
				stop--;
				do {
					transform = T.TransformChain[index];
					if (transform is TElXMLC14NTransform) {
						c14n = ((TElXMLC14NTransform)transform);
						// Only methods 3 and 4 take the prefix list and prefix; any other method
						// calls Jx.w with the unsupported message, unless Jx.xY(prefixList) holds.
						if (c14n.CanonicalizationMethod != 3 ? c14n.CanonicalizationMethod == 4 : true) {
							c14n.InclusiveNamespacesPrefixList = prefixList;
							c14n.ExclusiveCanonicalizationPrefix = Tcy.oo(s);
						} else if (!Jx.xY(prefixList)) Jx.w(0x100004, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
						return;
					}
					index--;
				} while (index != stop);
			}
			if (!Jx.xY(prefixList)) {
				c14n = new TElXMLC14NTransform((short)3);
				c14n.InclusiveNamespacesPrefixList = prefixList;
				c14n.ExclusiveCanonicalizationPrefix = Tcy.oo(s);
				Gq(c14n);
			}
		}
		/// <summary>
		/// Scans forward and returns true at the first enveloped-signature transform.
		/// </summary>
		public bool oz() {
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					if (T.TransformChain[index] is TElXMLEnvelopedSignatureTransform) {
						return true;
					}
					index++;
				} while (index != end);
			}
			return false;
		}
		/// <summary>
		/// Enabling returns early when any enveloped transform exists, so it never adds a
		/// duplicate. Disabling deletes every one, back to front.
		/// </summary>
		public void GA(bool enabled) {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					if (T.TransformChain[index] is TElXMLEnvelopedSignatureTransform) {
						if (enabled) return;
						T.TransformChain.Delete(index);
					}
					index--;
				} while (index != stop);
			}
			if (!enabled) return;
			Gq(new TElXMLEnvelopedSignatureTransform());
		}
		public bool sv() {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					if (T.TransformChain[index] is TElXMLBase64Transform) {
						return true;
					}
					index--;
				} while (index != stop);
			}
			return false;
		}
		/// <summary>
		/// Same pattern as GA for the Base64 transform; Gq appends the new transform at the end,
		/// because Base64 is not in its front group.
		/// </summary>
		public void GG(bool enabled) {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					if (T.TransformChain[index] is TElXMLBase64Transform) {
						if (enabled) return;
						T.TransformChain.Delete(index);
					}
					index--;
				} while (index != stop);
			}
			if (!enabled) return;
			Gq(new TElXMLBase64Transform());
		}
		public bool si() {
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					if (T.TransformChain[index] is TElXMLXPathTransform) {
						return true;
					}
					index++;
				} while (index != end);
			}
			return false;
		}
		/// <summary>
		/// Enabling with no XPath transform builds one whose XPath comes from sb, which reaches sx
		/// and so returns foe. Call Gb before GF to choose the expression.
		/// </summary>
		public void GF(bool enabled) {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					if (T.TransformChain[index] is TElXMLXPathTransform) {
						if (enabled) return;
						T.TransformChain.Delete(index);
					}
					index--;
				} while (index != stop);
			}
			if (!enabled) return;
			TElXMLXPathTransform xpathTransform = new TElXMLXPathTransform();
			xpathTransform.XPath = sb();
			Gq(xpathTransform);
		}
		/// <summary>
		/// Returns the XPath of the first XPath transform, or foe when there is none.
		/// </summary>
		public string sx() {
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathTransform) {
						return ((TElXMLXPathTransform)transform).XPath;
					}
					index++;
				} while (index != end);
			}
			return foe;
		}
		/// <summary>
		/// Always stores foe, even with no XPath transform, so a later GF picks up the value; only
		/// the first XPath transform is updated.
		/// </summary>
		public void Gb(string xpath) {
			foe = xpath;
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathTransform) {
						((TElXMLXPathTransform)transform).XPath = xpath;
						return;
					}
					index++;
				} while (index != end);
			}
		}
		/// <summary>
		/// Joins the prefixes in the first XPath transform's namespace map, skipping empty and
		/// "xml" entries. A space goes in only when position exceeds skipped, that is after an
		/// emitted prefix. Example: ["xml","ds","x"] gives "ds x". Falls back to i when the result
		/// is empty.
		/// </summary>
		public string sW() {
			string result = "";
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathTransform) {
						SBXMLCore.TElXMLNamespaceMap map = ((TElXMLXPathTransform)transform).NamespaceMap;
						int skipped = 0;
						int last = map.Count - 1;
						int position = 0;
						if (position <= last) {
							last++;
							do {
								if ((!SBStrUtils.__Global.StringIsEmpty(map[position]) ? map[position] == "xml" : true)) skipped++;  else {
									if (position > skipped) result+= " ";
									result+= map[position];
								}
								position++;
							} while (position != last);
						}
						break;
					}
					index++;
				} while (index != end);
			}
			if (string.IsNullOrEmpty(result)) result = i;
			return result;
		}
		public void Gm(string prefixes) {
			i = prefixes;
		}
		public bool so() {
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					if (T.TransformChain[index] is TElXMLXPathFilter2Transform) {
						return true;
					}
					index++;
				} while (index != end);
			}
			return false;
		}
		/// <summary>
		/// Same add/remove pattern as GA; the new filter-2 transform starts with no items until Gn
		/// fills it.
		/// </summary>
		public void Gt(bool enabled) {
			int stop = 0;
			int index = T.TransformChain.Count - 1;
			if (index >= stop) {
				stop--;
				do {
					if (T.TransformChain[index] is TElXMLXPathFilter2Transform) {
						if (enabled) return;
						T.TransformChain.Delete(index);
					}
					index--;
				} while (index != stop);
			}
			if (!enabled) return;
			Gq(new TElXMLXPathFilter2Transform());
		}
		/// <summary>
		/// Joins the XPath of each item with commas for every filter-2 transform in the chain; it
		/// does not stop at the first one as st does. Falls back to fof when the result is empty.
		/// </summary>
		public string ss() {
			string result = "";
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathFilter2Transform) {
						TElXMLXPathFilter2Transform filter2 = (TElXMLXPathFilter2Transform)transform;
						int itemEnd = filter2.Count - 1;
						int itemIndex = 0;
						if (itemIndex <= itemEnd) {
							itemEnd++;
							do {
								TElXMLXPathFilterItem item = filter2[itemIndex];
								if (itemIndex > 0) result+= ",";
								result+= item.XPath;
								itemIndex++;
							} while (itemIndex != itemEnd);
						}
					}
					index++;
				} while (index != end);
			}
			if (SBStrUtils.__Global.StringIsEmpty(result)) result = fof;
			return result;
		}
		public void Gi(string xpaths) {
			fof = xpaths;
		}
		/// <summary>
		/// Item filter value 1 reads "intersect" and 2 reads "subtract"; any other value reads
		/// "union". LoadXPathFilter2 uses the reverse mapping, with 4 for union.
		/// </summary>
		public string sr() {
			string result = "";
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathFilter2Transform) {
						TElXMLXPathFilter2Transform filter2 = (TElXMLXPathFilter2Transform)transform;
						int itemEnd = filter2.Count - 1;
						int itemIndex = 0;
						if (itemIndex <= itemEnd) {
							itemEnd++;
							do {
								TElXMLXPathFilterItem item = filter2[itemIndex];
								if (itemIndex > 0) result+= ",";
								if (item.Filter == 1) result+= "intersect"; else if (item.Filter == 2) result+= "subtract"; else result+= "union";
								itemIndex++;
							} while (itemIndex != itemEnd);
						}
					}
					index++;
				} while (index != end);
			}
			if (SBStrUtils.__Global.StringIsEmpty(result)) result = W;
			return result;
		}
		public void GL(string filters) {
			W = filters;
		}
		/// <summary>
		/// Commas separate items and spaces separate prefixes; skipped restarts at 0 for each item,
		/// so spacing is worked out per item. Only the first filter-2 transform is read; falls back
		/// to o.
		/// </summary>
		public string st() {
			string result = "";
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathFilter2Transform) {
						TElXMLXPathFilter2Transform filter2 = (TElXMLXPathFilter2Transform)transform;
						int itemEnd = filter2.Count - 1;
						int itemIndex = 0;
						if (itemIndex <= itemEnd) {
							itemEnd++;
							do {
								if (itemIndex > 0) result+= ",";
								TElXMLXPathFilterItem item = filter2[itemIndex];
								int skipped = 0;
								int last = item.NamespaceMap.Count - 1;
								int position = 0;
								if (position <= last) {
									last++;
									do {
										if ((!SBStrUtils.__Global.StringIsEmpty(item.NamespaceMap[position]) ? item.NamespaceMap[position] == "xml" : true)) skipped++;  else {
											if (position > skipped) result+= " ";
											result+= item.NamespaceMap[position];
										}
										position++;
									} while (position != last);
								}
								itemIndex++;
							} while (itemIndex != itemEnd);
						}
						break;
					}
					index++;
				} while (index != end);
			}
			if (SBStrUtils.__Global.StringIsEmpty(result)) result = o;
			return result;
		}
		public void GD(string prefixes) {
			o = prefixes;
		}
		public string sA() {
			return r;
		}
		public void Gk(string value) {
			r = value;
		}
		public string se() {
			return t;
		}
		public void Gx(string value) {
			t = value;
		}
		public bool sN() {
			return fog;
		}
		public void GJ(bool value) {
			fog = value;
		}
		public bool sK() {
			return u;
		}
		/// <summary>
		/// Transforms outside the XPath / Filter 2 / enveloped group are appended. Group members go
		/// in before the first transform outside the group, so the group stays at the front in
		/// insertion order. Example: [XPath, C14N] plus an enveloped transform gives [XPath,
		/// Enveloped, C14N].
		/// </summary>
		public void Gq(SBXMLTransform.TElXMLTransform transform) {
			if (!(transform is TElXMLXPathFilter2Transform) && !(transform is TElXMLXPathTransform) && !(transform is TElXMLEnvelopedSignatureTransform)) {
				T.TransformChain.Add(transform);
				return;
			}
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform existing = T.TransformChain[index];
					if (!(existing is TElXMLXPathFilter2Transform) && !(existing is TElXMLXPathTransform) && !(existing is TElXMLEnvelopedSignatureTransform)) {
						T.TransformChain.Insert(index, transform);
						return;
					}
					index++;
				} while (index != end);
			}
			T.TransformChain.Add(transform);
		}
		/// <summary>
		/// Rebuilds namespace maps and filter items from the stored strings for the transforms
		/// present now. Settings changed after this call need another Gn to take effect.
		/// </summary>
		public void Gn(Tgn namespaces) {
			int end = T.TransformChain.Count - 1;
			int index = 0;
			if (index <= end) {
				end++;
				do {
					SBXMLTransform.TElXMLTransform transform = T.TransformChain[index];
					if (transform is TElXMLXPathTransform) LoadNamespaceMap(((TElXMLXPathTransform)transform).NamespaceMap, i, namespaces);  else if (transform is TElXMLXPathFilter2Transform) LoadXPathFilter2((TElXMLXPathFilter2Transform)transform, namespaces);
					index++;
				} while (index != end);
			}
		}
		public bool sD() {
			return foh;
		}
		public void GC(bool value) {
			foh = value;
		}
		public string sc() {
			return SBXMLUtils.__Global.XMLStringToString(e.Description);
		}
		public void Go(string description) {
			e.Description = SBXMLUtils.__Global.StringToXMLString(description);
		}
		public string sY() {
			return SBXMLUtils.__Global.XMLStringToString(e.Encoding);
		}
		public void Gp(string encoding) {
			e.Encoding = SBXMLUtils.__Global.StringToXMLString(encoding);
		}
		public string sj() {
			// An empty identifier gives "". A bare identifier (no description, no documentation
			// references, qualifier other than 1) is returned as text; anything else is serialized
			// as an XML element.
			if (e.ObjectIdentifier.IsEmpty()) return "";
			if (Jx.xY(e.ObjectIdentifier.Description) && e.ObjectIdentifier.DocumentationReferences.Count == 0 && e.ObjectIdentifier.IdentifierQualifier != 1)
				return SBXMLUtils.__Global.XMLStringToString(e.ObjectIdentifier.Identifier);
			SBXMLCore.TElXMLDOMElement element = null;
			SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
			try {
				element = e.ObjectIdentifier.SaveToXML(document);
				return SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
			}
			finally {
				// The temporary element and document are passed to Jx.xg on both normal return and
				// exception.
				object released = element;
				Jx.xg(ref released);
				released = document;
				Jx.xg(ref released);
			}
		}
		/// <summary>
		/// Inverse of sj. Jx.xY(identifier) clears the identifier, and text whose character at
		/// index Jx.G() is '&lt;' is parsed as XML and loaded.
		/// </summary>
		public void GW(string identifier) {
			if (Jx.xY(identifier)) {
				e.ObjectIdentifier.Clear();
				return;
			}
			if (identifier[Jx.G()] == '<') {
				SBXMLCore.TElXMLDOMElement element = null;
				SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
				try {
					element = SBXMLUtils.__Global.ParseElementFromXMLString(SBXMLUtils.__Global.StringToXMLString(identifier), document);
					e.ObjectIdentifier.LoadFromXML(element);
				}
				finally {
					object released = element;
					Jx.xg(ref released);
					released = document;
					Jx.xg(ref released);
				}
				return;
			}
			// Any other text becomes a plain identifier, with qualifier 2 when it starts with
			// "urn:" and 3 otherwise.
			e.ObjectIdentifier.IdentifierQualifier = SBStrUtils.__Global.StringStartsWith(identifier, "urn:", false) ? 2 : 3;
			e.ObjectIdentifier.Identifier = SBXMLUtils.__Global.StringToXMLString(identifier);
		}
		public string sL() {
			return SBXMLUtils.__Global.XMLStringToString(e.MimeType);
		}
		public void GV(string mimeType) {
			e.MimeType = SBXMLUtils.__Global.StringToXMLString(mimeType);
		}
		/// <summary>
		/// Fixed defaults: digest method 3, exclusive prefix "ec", a data-object format built with
		/// 3, and empty strings that leave the getters' fallbacks blank.
		/// </summary>
		public Tgu() {
			T = new SBXMLSec.TElXMLReference();
			T.DigestMethod = 3;
			fod = 0;
			foe = "";
			i = "";
			fof = "";
			W = "";
			o = "";
			s = "ec";
			r = "";
			t = "";
			fog = false;
			u = false;
			e = new SBXMLAdES.TElXMLDataObjectFormat((short)3);
			foh = false;
		}
		[JM("", true)]
		public Tgu(string id) {
			T = new SBXMLSec.TElXMLReference();
			T.ID = id;
			T.DigestMethod = 3;
			fod = 0;
			foe = "";
			i = "";
			fof = "";
			W = "";
			o = "";
			s = "ec";
			r = "";
			t = "";
			fog = false;
			u = false;
			e = new SBXMLAdES.TElXMLDataObjectFormat((short)3);
			foh = false;
		}
		[JM("", true)]
		public Tgu(string id, string uri) : this(id) {
			T.URI = uri;
		}
		/// <summary>
		/// Passes T and e to Jx.xg, stores whatever comes back in the ref, then runs the base
		/// cleanup.
		/// </summary>
		public override void xg() {
			object released = T;
			Jx.xg(ref released);
			T = (SBXMLSec.TElXMLReference)released;
			released = e;
			Jx.xg(ref released);
			e = (SBXMLAdES.TElXMLDataObjectFormat)released;
			base.xg();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string sF() {
			return oj();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Gh(string uri) {
			J(uri);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void GS(string algorithm) {
			q(algorithm);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] sm() {
			return oQ();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Ge(byte[] uriData) {
			S(uriData);
		}
		[Jh("XMLReferenceTargetType")]
		public int A {
			get {
				return oU();
			}
			set {
				R(value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void GR(bool value) {
			u = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string sb() {
			return sx();
		}
		[Jh("XMLCanonicalizationMethod")]
		public int n_ {
			get {
				return op();
			}
			set {
				y(value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void GZ(string prefix) {
			s = prefix;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string sU() {
			return sA();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void FA(string value) {
			Gk(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string sp() {
			return se();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void FG(string value) {
			Gx(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool sh() {
			return sN();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void FF(bool value) {
			GJ(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool sz() {
			return sD();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Fb(bool value) {
			GC(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string rv() {
			return foi;
		}
		[Jg(false)]
		public SBXMLSec.TElXMLReference v {
			get {
				return T;
			}
		}
		[Jg(false)]
		public SBXMLAdES.TElXMLDataObjectFormat x {
			get {
				return e;
			}
		}
		/// <summary>
		/// Clears the map first, so an empty or all-blank prefix string leaves it empty. Each
		/// trimmed prefix is looked up in the map from Tcy.WF, and prefixes with no URI found are
		/// dropped without error.
		/// </summary>
		private void LoadNamespaceMap(SBXMLCore.TElXMLNamespaceMap map, string prefixes, Tgn namespaces) {
			map.Clear();
			string[] names = SBStrUtils.__Global.StringSplit(prefixes, ' ', true);
			if (names == null || names.Length == 0) return;
			SBXMLCore.TElXMLNamespaceMap known = Tcy.WF(namespaces);
			try {
				foreach (string name in names) {
					string prefix = SBStrUtils.__Global.StringTrim(name);
					if (Jx.xY(prefix)) continue;
					string uri = known.FindNamespace(prefix);
					if (!Jx.xY(uri)) map.AddNamespace(prefix, uri);
				}
			}
			finally {
				object released = known;
				Jx.xg(ref released);
			}
		}
		private void LoadXPathFilter2(TElXMLXPathFilter2Transform transform, Tgn namespaces) {
			string[] filters = SBStrUtils.__Global.StringSplit(W, ',', false);
			string[] xpaths = SBStrUtils.__Global.StringSplit(fof, ',', false);
			string[] prefixLists = SBStrUtils.__Global.StringSplit(o, ',', false);
			int xpathCount = xpaths != null ? xpaths.Length : 0;
			int filterCount = filters != null ? filters.Length : 0;
			int prefixListCount = prefixLists != null ? prefixLists.Length : 0;
			// Only as many items as the shorter of the xpath and filter lists: fof "a,b,c" with W
			// "intersect,union" yields two items.
			int count = xpathCount > filterCount ? filterCount : xpathCount;
			string text;
			TElXMLXPathFilterItem item;
			transform.FItems.Clear();
			for (int index = 0; index < count; index++) {
				text = SBStrUtils.__Global.StringTrim(xpaths[index]);
				// Blank entries are skipped, but index still advances, so prefixLists[index] stays
				// paired with the same position in fof.
				if (SBStrUtils.__Global.StringIsEmpty(text)) continue;
				item = new TElXMLXPathFilterItem();
				transform.Add(item);
				item.XPath = text;
				text = SBStrUtils.__Global.StringTrim(filters[index]);
				// An unrecognized filter word leaves item.Filter as the new item had it.
				if (SBStrUtils.__Global.StringEquals(text, "intersect", true)) item.Filter = 1;
				else if (SBStrUtils.__Global.StringEquals(text, "subtract", true)) item.Filter = 2;
				else if (SBStrUtils.__Global.StringEquals(text, "union", true)) item.Filter = 4;
				if (index < prefixListCount) LoadNamespaceMap(item.NamespaceMap, prefixLists[index], namespaces);
			}
			// When no item was built, for example because W is empty, all of fof after trimming
			// (commas included) becomes one item with the first prefix list. Example: fof "//a"
			// with W "" gives one item "//a".
			if (transform.Count == 0) {
				text = SBStrUtils.__Global.StringTrim(fof);
				if (!SBStrUtils.__Global.StringIsEmpty(text)) {
					item = new TElXMLXPathFilterItem();
					transform.Add(item);
					item.XPath = text;
					if (prefixListCount > 0) LoadNamespaceMap(item.NamespaceMap, prefixLists[0], namespaces);
				}
			}
		}
	}
	[Jc("XMLReferenceList", "XMLReference")]
	public class Tgi : Je, System.Collections.IList {
		public override Je xb() {
			return new Tgi();
		}
		public override Ja xQ() {
			// New list entries are created as Tgu.
			return new Tgu();
		}
		public Tgu I(int index) {
			// Casts the entry to Tgu, so a non-Tgu entry throws InvalidCastException.
			return (Tgu)(J(index));
		}
		public Tgi()
			: base() {
		}
		public override void xg() {
			base.xg();
		}
		/// <summary>
		/// Calls Jx.C when source is not a Tgi, then copies through the base.
		/// </summary>
		public override void ib(Je source) {
			if (!(source is Tgi)) Jx.C();
			base.ib(source);
		}
	}
}
