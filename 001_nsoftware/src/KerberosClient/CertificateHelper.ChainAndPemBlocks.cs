/*
 * Converts certificates and key material between encoded forms and assembles issuer chains.
 * ExportChain, BuildPath, ExtendChain and TryExtendChain link each certificate to its issuer by
 * comparing distinguished names and calling VerifyCertificate. ParsePemBlocks reads PEM text with
 * a state machine built on ReadPemLine, IsBase64Line, SkipWhitespace and ParseHeaders, and falls
 * back to NormalizePemBlock when the whole input is one line. ReadPemBlock picks a single labelled
 * body out of those results. The other methods parse EC domain parameters and XML key values, and
 * choose a certificate by matching its issuer text.
 */
using System;
using System.Text;
using System.Collections;
using System.Net.Sockets;

namespace KerberosClient {
internal partial class CertificateHelper {
	
	/// <summary>
	/// Decodes _UA as a CertificateBundle and returns the Base64 of each certificate's key bytes,
	/// one per CRLF-terminated line, with no BEGIN/END lines. An empty bundle gives "".
	/// </summary>
	public static string ToPemString(byte[] _UA) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		CertificateBundle cl = new CertificateBundle();
		cl.Decode(_UA);
		BribeNex.KeyChecks.ObjectList al = cl.Certificates;
		// Walks from the last certificate in the bundle to the first, so the output lines are in
		// reverse bundle order.
		for (int i = al.Count - 1; i >= 0; i--) {
			Certificate ci = new Certificate(((CertificateAsn) al[i]).Encode());
			sb.Append(TextUtil.EncodeBase64(ci.GetKeyBytes()) + "\r\n");
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Starts from ci and repeatedly searches GetStoreChain for a certificate that
	/// VerifyCertificate accepts as the issuer of lastcert. Each one found is inserted at the
	/// front, so the encoded bundle lists the topmost issuer first and ci last.
	/// </summary>
	public static byte[] ExportChain(Certificate ci) {
		CertificateBundle cl = new CertificateBundle();
		Certificate[] ca = ci.GetStoreChain();
		BribeNex.KeyChecks.ObjectList certList = new BribeNex.KeyChecks.ObjectList();
		certList.Add(ci);
		Certificate lastcert = ci;
		for (int i = 0; i < ca.Length; i++) {
			Certificate cert = ca[i];
			// Skips a store entry byte-identical to the current certificate, so a certificate
			// never counts as its own issuer here.
			if(TextUtil.ArraysEqual(lastcert.GetRawCertBytes(), cert.GetRawCertBytes())) {
				continue;
			}
			try {
				if(VerifyCertificate(lastcert.GetRawCertBytes(), cert.GetRawCertBytes())) {
					certList.InsertAt(cert, 0);
					lastcert = cert;
					// Setting i to -1 makes the loop increment restart the scan at 0, searching
					// the whole store chain for the new lastcert's issuer. The loop ends after a
					// full pass finds nothing.
					i = -1;
				}
			} catch(System.Security.Cryptography.CryptographicException) {
				// A verification error stops the search, and the certificates gathered so far are
				// still exported.
				break;
			}
		}
		for (int iCnt = 0; iCnt < certList.Count; iCnt++) {
			Certificate cc = (Certificate)certList[iCnt];
			CertificateAsn o = new CertificateAsn();
			o.Decode(cc.GetRawCertBytes());
			cl.Certificates.Add(o);
		}
		return cl.Encode();
	}
	
	/// <summary>
	/// Appends ci to chain, then climbs one issuer at a time, leaf first (the opposite order to
	/// ExportChain). A candidate must have a subject equal to the current issuer and pass
	/// VerifyCertificate. The walk stops when the current certificate MatchesSelf, when no
	/// candidate fits, or when candidates run out.
	/// </summary>
	public static void BuildPath(Certificate ci, System.Collections.Generic.List<Certificate> otherCerts, BribeNex.KeyChecks.ObjectList chain) {
		chain.Add(ci);
		if(otherCerts == null || otherCerts.Count == 0) {
			return;
		}
		System.Collections.Generic.List<Certificate> remCerts = new System.Collections.Generic.List<Certificate>();
		// Works on a copy so otherCerts is left untouched while used candidates are removed,
		// letting each candidate be used at most once.
		remCerts.AddRange(otherCerts);
		for (Certificate toCheck = ci; !toCheck.MatchesSelf(); ) {
			int i;
			for (i = 0; i < remCerts.Count; i++) {
				Certificate other = remCerts[i];
				try {
					if(EqualsDistinguishedName(other.GetSubject(), toCheck.GetIssuer()) && VerifyCertificate(toCheck.GetRawCertBytes(), other.GetRawCertBytes())) {
						toCheck = other;
						chain.Add(other);
						break;
					}
				} catch(System.Security.Cryptography.CryptographicException) {
					// Breaking here leaves i pointing at the candidate that threw. That candidate
					// is then removed and the search continues with the same toCheck.
					break;
				}
			}
			// No candidate matched the current certificate, so the chain ends here.
			if (i >= remCerts.Count) {
				break;
			}
			remCerts.RemoveAt(i);
		}
	}
	
	/// <summary>
	/// Continues the chain from its last certificate. It returns false without changing anything
	/// when there are no candidates or the last certificate already MatchesSelf.
	/// </summary>
	public static bool ExtendChain(System.Collections.Generic.List<Certificate> chain, System.Collections.Generic.List<Certificate> otherCerts) {
		Certificate lastCert = chain[chain.Count - 1];
		if(otherCerts == null || otherCerts.Count == 0 || lastCert.MatchesSelf()) {
			return false;
		}
		BribeNex.KeyChecks.ObjectList newCerts = new BribeNex.KeyChecks.ObjectList();
		BuildPath(lastCert, otherCerts, newCerts);
		// newCerts[0] is lastCert itself, so only entries from index 1 are appended. A count above
		// 1 means at least one issuer was found.
		if(newCerts.Count > 1) {
			for (int iNew = 1; iNew < newCerts.Count; iNew++) {
				chain.Add((Certificate)newCerts[iNew]);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Tries to extend like ExtendChain, but without the MatchesSelf check. If no issuer is found,
	/// it looks for a chain entry that already appears in otherCerts.
	/// </summary>
	public static bool TryExtendChain(System.Collections.Generic.List<Certificate> chain, System.Collections.Generic.List<Certificate> otherCerts) {
		if(otherCerts.Count == 0) {
			return false;
		}
		Certificate lastCert = chain[chain.Count - 1];
		BribeNex.KeyChecks.ObjectList newCert = new BribeNex.KeyChecks.ObjectList();
		BuildPath(lastCert, otherCerts, newCert);
		if (newCert.Count > 1) {
			for (int n = 1; n < newCert.Count; n++) {
				chain.Add((Certificate)newCert[n]);
			}
			return true;
		}
		// Fallback scan from the end of the chain. At the latest entry that matches an otherCerts
		// entry on subject, issuer and cert name, everything after it is removed. For example,
		// [A,B,C] with a match for B becomes [A,B] and returns true. A match on the last entry
		// removes nothing but still returns true.
		for (int iChain = chain.Count -1 ; iChain >= 0 ; iChain--) {
			Certificate cInner = chain[iChain];
			for (int iOther = 0; iOther < otherCerts.Count; iOther++) {
				Certificate cOther = otherCerts[iOther];
				if (EqualsDistinguishedName(cInner.GetSubject(), cOther.GetSubject()) && EqualsDistinguishedName(cInner.GetIssuer(), cOther.GetIssuer()) && cInner.GetCertName().Equals(cOther.GetCertName())) {
					for (int iRem = chain.Count -1; iRem > iChain; iRem--) {
						chain.RemoveAt(iRem);
					}
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Uses the same three-way test as the TryExtendChain fallback: cert name first, then subject
	/// and issuer distinguished names.
	/// </summary>
	public static bool IsSameCertificate(Certificate cUntrusted, Certificate cMatch) {
		if (!cUntrusted.GetCertName().Equals(cMatch.GetCertName())) {
			return false;
		}
		return EqualsDistinguishedName(cUntrusted.GetSubject(), cMatch.GetSubject()) && EqualsDistinguishedName(cUntrusted.GetIssuer(), cMatch.GetIssuer());
	}
	
	/// <summary>
	/// Pads an odd-length string with a leading "0" so it splits into whole bytes, e.g. "abc"
	/// becomes "0abc". Identical strings return at once. Otherwise both strings are converted to
	/// bytes and compared through BytesEqual, so strings differing only in letter case can still
	/// match.
	/// </summary>
	public static bool HexStringsEqual(string bytesA, string bytesB) {
		if (bytesA.Length % 2 != 0) {
			bytesA = "0" + bytesA;
		}
		if (bytesB.Length % 2 != 0) {
			bytesB = "0" + bytesB;
		}
		if (bytesA.Equals(bytesB)) {
			return true;	
		}
		return BytesEqual(TextUtil.HexToBytes(bytesA), TextUtil.HexToBytes(bytesB));
	}
	
	/// <summary>
	/// Two nulls are equal and one null is not. Otherwise equality follows AsnInteger.Equals on
	/// values built from each array, not a plain byte-by-byte compare.
	/// </summary>
	public static bool BytesEqual(byte[] baA, byte[] baB) {
		if (baA == null && baB == null) {
			return true;
		}
		if (baA == null || baB == null) {
			return false;
		}
		AsnInteger bigIntA = new AsnInteger(1, baA);
		AsnInteger bigIntB = new AsnInteger(1, baB);
		return bigIntA.Equals(bigIntB);
	}
	
	/// <summary>
	/// Reads the fields strictly in encoding order: a leading integer that is discarded, the field
	/// sequence (its first element skipped, its second taken as the prime), the curve sequence (a,
	/// b and an optional seed), the base point, the order n, and an optional cofactor h. Reordering
	/// these reads would misassign every later field.
	/// </summary>
	public static EcCurveData ParseEcKey(byte[] encoding) {
		Asn1Detector ai = new Asn1Detector(encoding);
		ai.ReadInteger();
		Asn1Detector ai2 = new Asn1Detector(ai.ReadBytes());
		ai2.SkipElement();
		AlgorithmIdentifier3 x9ECPrimeField = new AlgorithmIdentifier3(new AsnInteger(1, ai2.ReadBytes()));
		Asn1Detector ai3 = new Asn1Detector(ai.ReadBytes());
		AsnInteger a = new AsnInteger(1, ai3.ReadBytes());
		AsnInteger b = new AsnInteger(1, ai3.ReadBytes());
		byte[] seed = null;
		if (!ai3.IsAtEnd()) {
			seed = ai3.ReadRemaining();
		}
		SubjectPublicKey x9EC = new SubjectPublicKey(x9ECPrimeField, a, b, seed);
		byte[] pointBytes = ai.ReadBytes();
		// The point is 0x04 followed by X and Y of equal length. For a 65-byte point, offset is
		// (65-1)/2 = 32 bytes per coordinate.
		int offset = (pointBytes.Length - 1) / 2;
		byte[] x = new byte[offset];
		byte[] y = new byte[offset];
		if (pointBytes[0] == 0x04) {
			BribeNex.KeyChecks.ArrayHelper.Copy(pointBytes, 1, x, 0, offset);
			BribeNex.KeyChecks.ArrayHelper.Copy(pointBytes, 1 + offset, y, 0, offset);
		} else {
			// Any point form other than 0x04 throws.
			throw new MailException("Unsupported ECPoint format.");
		}
		EcPoint g = new EcPoint(new AsnInteger(1, x), new AsnInteger(1, y));
		AsnInteger n = new AsnInteger(1, ai.ReadBytes());
		int h = 1;
		// When the cofactor is absent, h keeps the default of 1.
		if (!ai.IsAtEnd()) {
			h = ai.ReadInteger();
		}
		return new EcCurveData(x9EC, g, n, h);
	}
	
	/// <summary>
	/// A cheap substring check rejects text naming none of the three handled elements before any
	/// XML parsing happens. The document is then walked depth-first; X509Data yields a
	/// CertificateHandle in objs, while RSAKeyValue and DSAKeyValue yield a CryptoKey in keys.
	/// </summary>
	public static void ParseXmlKeyValue(string sData, BribeNex.KeyChecks.ObjectList objs, BribeNex.KeyChecks.ObjectList keys) {
		if(sData.IndexOf("DSAKeyValue", StringComparison.OrdinalIgnoreCase) < 0 && sData.IndexOf("RSAKeyValue", StringComparison.OrdinalIgnoreCase) < 0 && sData.IndexOf("X509Data", StringComparison.OrdinalIgnoreCase) < 0) {
			throw new MailException(271, "Cannot open certificate store: XML encoding method is unknown.");
		}
		HtmlParser s = new HtmlParser(null, new object());
		s.SetXmlMode(true);
		s.Parse(sData);
		BribeNex.KeyChecks.ObjectList nodes = new BribeNex.KeyChecks.ObjectList();
		if (s.Root != null) {
			nodes.Add(s.Root);
		}
		// nodes is used as a stack. Children are pushed in order and popped from the end, so
		// siblings are visited last-to-first, and results from siblings come out in reverse
		// document order.
		while (nodes.Count > 0) {
			XmlErrorElement node = (XmlErrorElement) nodes[nodes.Count - 1];
			nodes.RemoveAt(nodes.Count - 1);
			if (node.NameIs("X509Data")) {
				// Only the first X509Certificate child found is decoded, as Base64 DER.
				XmlErrorElement x = node.FindChild("X509Certificate");
				if (x != null) {
					objs.Add(new CertificateHandle(TextUtil.DecodeBase64(x.GetText())));
				}
			} else if (node.NameIs("RSAKeyValue")) {
				CryptoKey rpk = new CryptoKey();
				rpk.KeyType = 1;
				// Unrecognised children are ignored, so a key may be added with some fields unset.
				for (int p = 0; p < node.ChildCount(); p++) {
					XmlErrorElement child = node.GetChild(p);
					if (child.NameIs("Modulus")) {
						rpk.RsaKey.Modulus = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("Exponent")) {
						rpk.RsaKey.Exponent = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("D")) {
						rpk.RsaKey.D = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("P")) {
						rpk.RsaKey.P = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("Q")) {
						rpk.RsaKey.Q = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("InverseQ")) {
						rpk.RsaKey.InverseQ = TextUtil.DecodeBase64(child.GetText());
					}
				}
				keys.Add(rpk);
			} else if (node.NameIs("DSAKeyValue")) {
				CryptoKey dpk = new CryptoKey();
				dpk.KeyType = 2;
				for (int p = 0; p < node.ChildCount(); p++) {
					XmlErrorElement child = node.GetChild(p);
					if (child.NameIs("P")) {
						dpk.DsaKey.P = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("Q")) {
						dpk.DsaKey.Q = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("G")) {
						dpk.DsaKey.G = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("Y")) {
						dpk.DsaKey.Y = TextUtil.DecodeBase64(child.GetText());
					} else if (child.NameIs("X")) {
						dpk.DsaKey.X = TextUtil.DecodeBase64(child.GetText());
					}
				}
				keys.Add(dpk);
			} else {
				// Children are pushed only for elements not handled above, so the walk does not
				// descend below a matched element.
				for (int c = 0; c < node.ChildCount(); c++) {
					nodes.Add(node.GetChild(c));	
				}
			}
		}
		// Throws even on well-formed XML if no certificate or key was found.
		if (objs.Count <= 0 && keys.Count <= 0) {
			throw new MailException(271, "Cannot open certificate store: XML encoding method is unknown.");
		}
	}
	
	/// <summary>
	/// Returns the index of the first non-null entry whose issuer matches ae. Null, empty or "*"
	/// matches the first non-null entry. An exact distinguished-name containment test is tried
	/// first on the raw issuer text, then on normalised forms.
	/// </summary>
	public static int FindCertificateIndex(BribeNex.KeyChecks.ObjectList al, string ae) {
		if (al.Count == 0) {
			return -1;
		}
		int bMatchLevel = -1;
		for (int i = 0 ; i < al.Count; i++) {
			if (al[i] == null) {
				continue;
			}
			string issuerStr = EncodeBlob(((ChainCertificate)al[i]).TbsData.Body.Issuer.Value);
			if(ae == null || ae.Length == 0 || ae.Equals("*")) {
				return i;
			}
			if (ContainsDistinguishedName(issuerStr, ae)) {
				return i;
			}
			string issuerTrimmed = NormalizeDistinguishedName(issuerStr);
			string conditionTrimmed = NormalizeDistinguishedName(ae);
			if (ContainsDistinguishedName(issuerTrimmed, conditionTrimmed)) {
				return i;
			}
			// Remembers only the first loose case-insensitive substring match. It is returned only
			// if no later entry gives a stronger match, and -1 means nothing matched.
			if (bMatchLevel < 0) {
				if(issuerStr.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(ae.ToLower(System.Globalization.CultureInfo.InvariantCulture)) ||
				   issuerTrimmed.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(NormalizeDistinguishedName(ae.ToLower(System.Globalization.CultureInfo.InvariantCulture)))) {
					bMatchLevel = i;
				}
			}
		}
		return bMatchLevel;
	}
	
	/// <summary>
	/// Copies the text from iCurPos up to the next CR or LF into sLine[0], which serves as an out
	/// parameter. It returns the position after the line break, counting CRLF as one break. For
	/// example, "AB\r\nCD" from 0 gives "AB" and returns 4; at end of input it returns
	/// sData.Length.
	/// </summary>
	private static int ReadPemLine(string sData, int iCurPos, string[] sLine) {
		sLine[0] = "";
		int i;
		for (i = iCurPos; i < sData.Length && sData[i] != '\r' && sData[i] != '\n'; i++) {}
		sLine[0] = TextUtil.SubstringRange(sData, iCurPos, i);
		if (i + 1 < sData.Length && sData[i] == '\r' && sData[i + 1] == '\n') {
			return i + 2;
		}
		if (i < sData.Length) {
			return i + 1;	
		}
		return i;
	}
	
	/// <summary>
	/// Accepts only Base64 alphabet characters, with '=' allowed solely as the final one or two
	/// characters. An empty line counts as Base64.
	/// </summary>
	private static bool IsBase64Line(string sLine) {
		for (int j = 0; j < sLine.Length; j++) {
			char c = sLine[j];
			if(!(c == '/' || c == '+' || c >= '0' && c <= '9' || c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c == '=' && j + 1 == sLine.Length || (c == '=' && j + 2 == sLine.Length && sLine[j + 1] == '='))) {
				return false;
			}
		}
		return true;
	}
	
	private static int SkipWhitespace(string sData, int iCurPos) {
		while (iCurPos < sData.Length && (sData[iCurPos] == ' ' || sData[iCurPos] == '\t' || sData[iCurPos] == '\r' || sData[iCurPos] == '\n')) {
			iCurPos++;
		}
		return iCurPos;
	}
	
	/// <summary>
	/// Parses "Name: value" lines separated by CRLF, trimming both parts. A backslash directly
	/// before CRLF joins the next line into the same value. Returns null when nothing was parsed.
	/// </summary>
	private static System.Collections.Hashtable ParseHeaders(string sData) {
		System.Collections.Hashtable sHash = new System.Collections.Hashtable();
		if (sData != null && sData.Length > 0) {
			int iCurPos = 0;
			while (iCurPos < sData.Length && sData.IndexOf(':', iCurPos) > 0) {
				string sName = "";
				while(sData[iCurPos] != ':') {
					sName += sData[iCurPos].ToString();
					iCurPos++;
				}
				iCurPos++;
				while (iCurPos < sData.Length && sData[iCurPos] == ' ') {
					iCurPos++;
				}
				string sValue = "";
				while (iCurPos < sData.Length && sData[iCurPos] != '\r') {
					if (sData[iCurPos] == '\\' && iCurPos + 2 < sData.Length && sData[iCurPos + 1] == '\r' && sData[iCurPos + 2] == '\n') {
						iCurPos += 3;
					} else {
						sValue += sData[iCurPos].ToString();
						iCurPos ++;
					}
				}
				iCurPos += 2;
				sName = sName.Trim();
				sValue = sValue.Trim();
				PlatformHelper.DictionarySet(sHash, sName, sValue);
			}
		}
		if (sHash.Count <= 0) {
			return null;
		}
		return sHash;
	}
	
	/// <summary>
	/// Rebuilds a one-line block as three CRLF lines, or returns "" if it has no opening or closing
	/// dashes or the labels differ. For example, "-----BEGIN K-----QUJD-----END K-----" finds the
	/// second "----" at 12, so iStepsDash becomes 16 and then 17. The top label is "K", the body is
	/// "QUJD", and the output is "-----BEGIN K-----\r\nQUJD\r\n-----END K-----".
	/// </summary>
	public static string NormalizePemBlock(string sData) {
		BribeNex.KeyChecks.TextBuffer sb = new BribeNex.KeyChecks.TextBuffer();
		sData = sData.Trim();
		if (!sData.StartsWith("----", StringComparison.OrdinalIgnoreCase)) {
			return "";
		}
		int iStepsDash = sData.IndexOf("----", 4, StringComparison.OrdinalIgnoreCase);
		if (iStepsDash < 0) {
			return "";
		}
		iStepsDash += 4;
		string sSecTypeTop = TextUtil.SubstringRange(sData, 0, iStepsDash).Replace('-', ' ').Replace('\t', ' ').Replace("BEGIN", "").Trim();
		if (iStepsDash < sData.Length && (sData[iStepsDash] == '-')) {
			iStepsDash++;
		}
		sb.Append(TextUtil.SubstringRange(sData, 0, iStepsDash)).Append("\r\n");
		int iStepsDashEnd = sData.IndexOf("----", iStepsDash, StringComparison.OrdinalIgnoreCase);
		if (iStepsDashEnd < 0) {
			return "";
		}
		sb.Append(TextUtil.SubstringRange(sData, iStepsDash, iStepsDashEnd)).Append("\r\n");
		string sLineEnd = TextUtil.SubstringFrom(sData, iStepsDashEnd);
		if (!sLineEnd.EndsWith("----", StringComparison.OrdinalIgnoreCase)) {
			return "";
		}
		if (!sSecTypeTop.Equals(sLineEnd.Replace('-', ' ').Replace('\t', ' ').Replace("END", "").Trim())) {
			return "";
		}
		sb.Append(sLineEnd);
		return sb.GetText();
	}
	
	
	/// <summary>
	/// Appends a label, a header table (null when there are no headers) and a decoded body to the
	/// three lists at the same index for each complete block. The first error stops parsing.
	/// Returns whether labels is non-empty at the end.
	/// </summary>
	public static bool ParsePemBlocks(string sData, BribeNex.KeyChecks.ObjectList labels, BribeNex.KeyChecks.ObjectList headers, BribeNex.KeyChecks.ObjectList bodies) {
		int i = 0;
		int x = sData.Length;
		int s = 0;
		string label = "";
		System.Collections.Hashtable sHash = null;
		byte[] bBody =  null;
		string[] sLine = new string[] {""};
		string sFirstChars = "";
		string sErrorLog = null;
		ParseLogger sb = null;
		// Keeps looping in state 5 even when input is exhausted, so an END line read last by state
		// 4 is still checked.
		while (i < x || s == 5) {
			switch (s) {
				case 0: {
					label = "";
					sFirstChars = "";
					i = SkipWhitespace(sData, i);
					i = ReadPemLine(sData, i, sLine);
					sLine[0] = sLine[0].Trim();
					if (!sLine[0].StartsWith("----", StringComparison.OrdinalIgnoreCase) || !sLine[0].EndsWith("----", StringComparison.OrdinalIgnoreCase)) {
						break;
					}
					// If the dashed line used up all input, the block is on a single line. It is
					// normalised and reparsed from position 0; a "" result sets x to 0 and ends
					// the loop.
					if (i == sData.Length) {
						i = 0;
						s = ParseFinalState;
						continue;
					}
					s = 1;
					break;
				}
				case 1: {
					string sLine2 = sLine[0];
					for (int j = 0; j < sLine2.Length && sLine2[j] == '-'; j++) {
						sFirstChars += sLine2[j].ToString();
					}
					// The BEGIN line must open and close with the same run of 4 or 5 dashes. State
					// 5 requires that same run on the END line.
					if (sFirstChars.Length == 4 || sFirstChars.Length == 5) {
						if (sLine2.EndsWith(sFirstChars, StringComparison.OrdinalIgnoreCase)) {
							sLine2 = TextUtil.SubstringRange(sLine2, sFirstChars.Length, sLine2.Length - sFirstChars.Length).Trim();
							if(sLine2.StartsWith("BEGIN ", StringComparison.OrdinalIgnoreCase))
							{
								label = TextUtil.SubstringFrom(sLine2, "BEGIN ".Length).Trim();
								s = 2;
								break;
							}
						}
					}
					sErrorLog = "Invalid begin: " + sLine2;
					break;
				}
				case 2: {
					// Peeks at the next line without moving i, so state 3 or 4 reads that line
					// again.
					ReadPemLine(sData, i, sLine);
					sLine[0] = sLine[0].Trim();
					sb = new ParseLogger();
					sHash = null;
					if(IsBase64Line(sLine[0])) {
						s = 4;
						break;
					}
					else if(sLine[0].Contains(":")) {
						s = 3;
						break;
					}
					sErrorLog = "Invalid PEM line: " + sLine[0];
					break;
				}
				case 3: {
					i = ReadPemLine(sData, i, sLine);
					sLine[0] = sLine[0].Trim();
					if (sLine[0].Length > 0) {
						// Headers end at the first Base64-looking line not preceded by a
						// continuation backslash, and that line starts the body.
						if (!sb.EndsWith("\\") && IsBase64Line(sLine[0])) {
							sHash = ParseHeaders(sb.GetText());
							sb.SetText(sLine[0]);
							s = 4;
							break;
						}
						if (sb.Length() > 0) {
							sb.Append("\r\n");
						}
						sb.Append(sLine[0]);
						break;
					}
					// A blank line ends the headers, and the body starts on the next line.
					sHash = ParseHeaders(sb.GetText());
					sb.Clear();
					s = 4;
					break;
				}
				case 4: {
					i = ReadPemLine(sData, i, sLine);
					sLine[0] = sLine[0].Trim();
					if (IsBase64Line(sLine[0])) {
						sb.Append(sLine[0]);
						break;
					}
					// The first non-Base64 line ends the body and stays in sLine for state 5 to
					// check as the END line.
					bBody = TextUtil.DecodeBase64(sb.ToString());
					s = 5;
					break;
				}
				case 5: {
					string sLine2 = sLine[0];
					if(sLine2.StartsWith(sFirstChars, StringComparison.OrdinalIgnoreCase) && sLine2.EndsWith(sFirstChars, StringComparison.OrdinalIgnoreCase)) {
						sLine2 = TextUtil.SubstringRange(sLine2, sFirstChars.Length, sLine2.Length - sFirstChars.Length).Trim();
						// The END label is compared exactly, so it is case-sensitive.
						if(sLine2.Equals("END " + label)) {
							labels.Add(label);
							headers.Add(sHash);
							bodies.Add(bBody);
							s = 0;
							break;
						}
					}
					sErrorLog = "Invalid end: " + sLine2;
					break;
				}
				case ParseFinalState: {
					sData = NormalizePemBlock(sData);
					i = 0;
					x = sData.Length;
					s = 0;
					break;
				}
			}
			if (sErrorLog != null) {
				break;
			}
		}
		return labels.Count > 0;
	}
	
	/// <summary>
	/// Returns the decoded body of the first block whose label equals label exactly, or null. The
	/// Contains check skips parsing when the markers are absent.
	/// </summary>
	public static byte[] ReadPemBlock(string pemstr, string label) {
		if (pemstr.Contains("BEGIN " + label) && pemstr.Contains("END " + label)) {
			BribeNex.KeyChecks.ObjectList labels = new BribeNex.KeyChecks.ObjectList();
			BribeNex.KeyChecks.ObjectList headers = new BribeNex.KeyChecks.ObjectList();
			BribeNex.KeyChecks.ObjectList bodies = new BribeNex.KeyChecks.ObjectList();
			if (!ParsePemBlocks(pemstr, labels, headers, bodies)) {
				return null;
			}
			for (int i = 0; i < labels.Count; i++) {
				if (label.Equals(labels[i])) {
					return (byte[]) bodies[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Passes keyMaterial and label to ParseKeyData with false and null for the remaining three
	/// arguments.
	/// </summary>
	public static void ApplyKeyMaterial(CertificateStore _jbE, byte[] keyMaterial, string label) {
		ParseKeyData(_jbE, keyMaterial, false, label, null, null, null);
	}
	
}
}
