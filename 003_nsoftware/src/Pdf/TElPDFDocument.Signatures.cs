// The absent half of TElPDFDocument, written from its callers in the other partial files: field names,
// the duplicate-signature check, the embedded-file list (/Names /EmbeddedFiles) read on open and written back on save,
// filling a new signature's byte ranges and value through its handler (or its pre-signed value and DC state in async
// mode); validation data (LTV) added to the catalog's /DSS; refreshing signatures updated in place raises.
using System;
using SBPDFCore;

namespace Pdf
{
	public partial class TElPDFDocument
	{
		/// <summary>The field's fully qualified name: the T names of its /Parent chain joined by dots, then Value.</summary>
		protected internal string BuildFullNameFromSigValue(TElPDFDictionary Dict, string Value)
		{
			string result = Value ?? "";
			TElPDFDictionary parent = Dict == null ? null : SBPDFCore.__Global.UnwrapPDFObject(Dict.GetItemByName("Parent")) as TElPDFDictionary;
			for (int depth = 0; parent != null && depth < 64; depth++)
			{
				string t = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(parent, "T", false));
				if (t.Length > 0)
					result = t + "." + result;
				parent = SBPDFCore.__Global.UnwrapPDFObject(parent.GetItemByName("Parent")) as TElPDFDictionary;
			}
			return result;
		}

		protected internal bool IsSignatureAlreadyPresent(TElPDFObject V)
		{
			for (int i = 0; i < FSignatureEntries.Count; i++)
				if ((FSignatureEntries[i] as TElPDFSignature).FObject == V)
					return true;
			return false;
		}

		TElPDFArray EmbeddedFileNames(bool Create)
		{
			TElPDFDictionary catalog = GetDocumentCatalog();
			if (catalog == null) return null;
			TElPDFDictionary names = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(catalog, "Names", false);
			if (names == null && Create)
			{
				names = new TElPDFDictionary(FPDFFile);
				catalog.SetItemByName("Names", names);
				if (catalog.Parent is TElPDFIndirect) (catalog.Parent as TElPDFIndirect).XrefAdd();
			}
			TElPDFDictionary ef = names == null ? null : SBPDFCore.__Global.GetDictionaryObjectFromDictionary(names, "EmbeddedFiles", false);
			if (ef == null && Create)
			{
				ef = new TElPDFDictionary(FPDFFile);
				names.SetItemByName("EmbeddedFiles", ef);
			}
			TElPDFArray arr = ef == null ? null : SBPDFCore.__Global.GetArrayObjectFromDictionary(ef, "Names", false);
			if (arr == null && Create)
			{
				arr = new TElPDFArray(FPDFFile);
				ef.SetItemByName("Names", arr);
			}
			if (Create)
				for (TElPDFObject o = arr; o != null; o = o.Parent)
					if (o is TElPDFIndirect) { (o as TElPDFIndirect).XrefAdd(); break; }
			return arr;
		}

		/// <summary>Reads the embedded files of the name tree's leaf array (name, file specification pairs).</summary>
		protected internal void ExtractAttachedFilesInformation()
		{
			ClearAttachedFiles();
			TElPDFArray arr = EmbeddedFileNames(false);
			for (int i = 0; arr != null && i + 1 < arr.Count; i += 2)
			{
				TElPDFDictionary spec = SBPDFCore.__Global.UnwrapPDFObject(arr[i + 1]) as TElPDFDictionary;
				TElPDFString name = SBPDFCore.__Global.UnwrapPDFObject(arr[i]) as TElPDFString;
				if (spec == null || name == null) continue;
				TElPDFFileAttachment a = new TElPDFFileAttachment();
				a.FObjectName = SBPDFCore.__Global.DecodeTextString(name.BinaryValue);
				a.FFilename = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(spec, "F", false));
				a.FUnicodeFilename = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(spec, "UF", false));
				a.FDescription = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(spec, "Desc", false));
				a.FAttObj = spec;
				a.FNamesObj = arr;
				TElPDFDictionary efd = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(spec, "EF", false);
				a.FStreamObj = efd == null ? null : SBPDFCore.__Global.UnwrapPDFObject(efd.GetItemByName("F")) as TElPDFStream;
				if (a.FStreamObj != null)
				{
					a.FSubType = SBPDFCore.__Global.GetNameObjectFromDictionary(a.FStreamObj.Dict, "Subtype", "", false);
					TElPDFDictionary p = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(a.FStreamObj.Dict, "Params", false);
					a.FSize = SBPDFCore.__Global.GetIntObjectFromDictionary(p, "Size", 0, false);
					a.FCreationDate = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(p, "CreationDate", false)));
					a.FModificationDate = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(p, "ModDate", false)));
				}
				a.FModified = false;
				FAttachedFiles.Add(a);
			}
		}

		/// <summary>Writes removed, new and changed attachments into the name tree; true when anything changed.</summary>
		protected internal bool RefreshAttachedFiles()
		{
			bool changed = false;
			for (int i = 0; i < FRemovedAttachedFiles.Count; i++)
			{
				TElPDFFileAttachment a = FRemovedAttachedFiles[i] as TElPDFFileAttachment;
				if (a == null || a.FNamesObj == null || a.FAttObj == null) continue;
				for (int k = 0; k + 1 < a.FNamesObj.Count; k += 2)
					if (SBPDFCore.__Global.UnwrapPDFObject(a.FNamesObj[k + 1]) == a.FAttObj)
					{
						TElPDFObject n = a.FNamesObj[k], v = a.FNamesObj[k + 1];
						a.FNamesObj.Remove(n);
						a.FNamesObj.Remove(v);
						for (TElPDFObject o = a.FNamesObj; o != null; o = o.Parent)
							if (o is TElPDFIndirect) { (o as TElPDFIndirect).XrefAdd(); break; }
						changed = true;
						break;
					}
			}
			FRemovedAttachedFiles.Clear();
			for (int i = 0; i < FAttachedFiles.Count; i++)
			{
				TElPDFFileAttachment a = FAttachedFiles[i] as TElPDFFileAttachment;
				if (a == null || !a.FModified || a.FDataStream == null) continue;
				int n = 0, g = 0;
				TElPDFStream st = SBPDFCore.__Global.CreateStream(FPDFFile);
				st.Stream = a.FDataStream.ToArray();
				SBPDFCore.__Global.AddNameObjectToDictionary(st.Dict, "Type", "EmbeddedFile");
				if (!string.IsNullOrEmpty(a.FSubType))
					SBPDFCore.__Global.AddNameObjectToDictionary(st.Dict, "Subtype", a.FSubType);
				TElPDFDictionary p = new TElPDFDictionary(FPDFFile);
				SBPDFCore.__Global.AddIntObjectToDictionary(p, "Size", st.Stream.Length);
				bool utc = (2 & FAssemblyOptions) == 2;
				if (a.FCreationDate != DateTime.MinValue && a.FCreationDate.Year > 1)
					SBPDFCore.__Global.AddStringObjectToDictionary(p, "CreationDate", SBPDFCore.__Global.EncodeTextString(SBPDFCore.__Global.EncodePDFDate(a.FCreationDate, utc)), TPDFStringEncoding.seBinary);
				if (a.FModificationDate != DateTime.MinValue && a.FModificationDate.Year > 1)
					SBPDFCore.__Global.AddStringObjectToDictionary(p, "ModDate", SBPDFCore.__Global.EncodeTextString(SBPDFCore.__Global.EncodePDFDate(a.FModificationDate, utc)), TPDFStringEncoding.seBinary);
				st.Dict.Add("Params", p);
				SBPDFCore.__Global.CompressStream(st, false);
				CreateIndirectObject(st, ref n, ref g);
				TElPDFDictionary spec = new TElPDFDictionary(FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(spec, "Type", "Filespec");
				SBPDFCore.__Global.AddStringObjectToDictionary(spec, "F", SBPDFCore.__Global.EncodeTextString(a.FFilename), TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(spec, "UF", SBPDFCore.__Global.EncodeTextString(string.IsNullOrEmpty(a.FUnicodeFilename) ? a.FFilename : a.FUnicodeFilename), TPDFStringEncoding.seBinary);
				if (!string.IsNullOrEmpty(a.FDescription))
					SBPDFCore.__Global.AddStringObjectToDictionary(spec, "Desc", SBPDFCore.__Global.EncodeTextString(a.FDescription), TPDFStringEncoding.seBinary);
				TElPDFDictionary ef = new TElPDFDictionary(FPDFFile);
				SBPDFCore.__Global.AddReferenceToDictionary(ef, "F", CreateReference(n, g));
				spec.Add("EF", ef);
				CreateIndirectObject(spec, ref n, ref g);
				TElPDFArray arr = a.FNamesObj ?? EmbeddedFileNames(true);
				int at = -1;
				for (int k = 0; a.FAttObj != null && k + 1 < arr.Count; k += 2)
					if (SBPDFCore.__Global.UnwrapPDFObject(arr[k + 1]) == a.FAttObj) at = k + 1;
				if (at >= 0)
					arr[at] = CreateReference(n, g);
				else
				{
					SBPDFCore.__Global.AddStringObjectToArray(arr, SBPDFCore.__Global.EncodeTextString(string.IsNullOrEmpty(a.FObjectName) ? a.FFilename : a.FObjectName), TPDFStringEncoding.seBinary);
					arr.Add(CreateReference(n, g));
				}
				for (TElPDFObject o = arr; o != null; o = o.Parent)
					if (o is TElPDFIndirect) { (o as TElPDFIndirect).XrefAdd(); break; }
				a.FNamesObj = arr;
				a.FAttObj = spec;
				a.FStreamObj = st;
				a.FModified = false;
				changed = true;
			}
			return changed;
		}

		// Fills the placeholders of the signature just saved (the first one not yet calculated): the /ByteRange gets the
		// two ranges around its /Contents string (written over the reserved spaces, so no offset moves), the handler
		// hashes those ranges (HashBlock) and its signature value is written as hex into the zero-filled /Contents.
		protected internal void InsertActualSignatureInformation(bool MDP)
		{
			TElPDFSignature sig = null;
			for (int i = 0; i < FSignatureEntries.Count && sig == null; i++)
				if (!(FSignatureEntries[i] as TElPDFSignature).FCalculated)
					sig = FSignatureEntries[i] as TElPDFSignature;
			if (sig == null) return;
			SBPDFCore.TElPDFObject o = sig.FContentsObj;
			while (o != null && !(o is SBPDFCore.TElPDFIndirect)) o = o.Parent;
			if (o == null || sig.FByteRangeObj == null || sig.Handler == null)
				throw new EElPDFSignatureError(721186, "Invalid signature information");
			long start = (o as SBPDFCore.TElPDFIndirect).FOffset, length = FStream.Length;
			byte[] tail = new byte[length - start];
			FStream.Position = start;
			SBStreams.__Global.StreamReadAvailable(FStream, tail, 0, tail.Length);
			string text = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(tail);
			int end = text.IndexOf("endobj", StringComparison.Ordinal);
			int key = text.IndexOf("/Contents", StringComparison.Ordinal);
			int open = key < 0 ? -1 : text.IndexOf('<', key), close = open < 0 ? -1 : text.IndexOf('>', open);
			int rkey = text.IndexOf("/ByteRange", StringComparison.Ordinal);
			int ropen = rkey < 0 ? -1 : text.IndexOf('[', rkey), rclose = ropen < 0 ? -1 : text.IndexOf(']', ropen);
			if (close < 0 || rclose < 0 || (end >= 0 && (close > end || rclose > end)))
				throw new EElPDFSignatureError(721186, "Invalid signature information");
			long c0 = start + open, c1 = start + close + 1;
			string ranges = "0 " + c0 + " " + c1 + " " + (length - c1);
			int room = rclose - ropen - 1;
			if (ranges.Length > room)
				throw new EElPDFSignatureError(721187, Pdf.__Global.SPDFInvalidSignatureByteRange);
			byte[] rb = SBUtils.__Global.BytesOfString(ranges.PadRight(room));
			FStream.Position = start + ropen + 1;
			FStream.Write(rb, 0, rb.Length);
			sig.ClearByteRanges();
			sig.AddByteRange(0, (int)c0);
			sig.AddByteRange((int)c1, (int)(length - c1));
			HashStreamRange(sig.Handler, 0, (int)c0);
			HashStreamRange(sig.Handler, (int)c1, (int)(length - c1));
			byte[] value = FAsyncMode ? InitiateAsyncSignature(sig, c0, (int)(c1 - c0 - 2)) : sig.Handler.CalculateSignature();
			if (value.Length * 2 > c1 - c0 - 2)
				throw new EElPDFSignatureError(721188, "The signature does not fit the space reserved for it");
			byte[] hex = SBUtils.__Global.BytesOfString(SBBufferUtils.__Global.BinaryToString(value));
			FStream.Position = c0 + 1;
			FStream.Write(hex, 0, hex.Length);
			sig.FContentsObj.BinaryValue = value;
		}

		// Async mode (InternalInitiateAsyncOperation): the handler pre-signs, asking a DC server for the signature value
		// through FAsyncState; the state's additional data says where the /Contents hex digits are (and holds the
		// caller's user data), which CompleteAsyncOperation reads back to put the finished signature there.
		byte[] InitiateAsyncSignature(TElPDFSignature Sig, long Offset, int Length)
		{
			SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
			rdn.Add(__Global.SB_OID_DC_PDF_USER_DATA, FAsyncUserData ?? new byte[0]);
			rdn.Add(__Global.SB_OID_DC_PDF_SIGNATURE_OFFSET, SBUtils.__Global.BytesOfString(Offset.ToString()));
			rdn.Add(__Global.SB_OID_DC_PDF_SIGNATURE_LENGTH, SBUtils.__Global.BytesOfString(Length.ToString()));
			FAsyncState = null;
			return Sig.Handler.InitiateAsyncSign(FAsyncSignMethod, FAsyncPars, rdn.SaveToBuffer(), ref FAsyncState);
		}

		/// <summary>Validation data of a signature's LTV update (TElPDFSignature.Update): each certificate, CRL and OCSP response
		/// not yet in the catalog's /DSS goes into its /Certs, /CRLs or /OCSPs array as a stream; Close saves the change as an
		/// incremental update (a change made for the handler).</summary>
		protected internal void AddToDSS(SBCustomCertStorage.TElCustomCertStorage Certs, SBCRLStorage.TElCustomCRLStorage CRLs, SBLists.ArrayList OCSPs)
		{
			TElPDFDictionary cat = GetDocumentCatalog();
			TElPDFDictionary dss = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(cat, "DSS", false);
			if (dss == null) cat.Add("DSS", dss = new TElPDFDictionary(FPDFFile));
			for (int i = 0; i < Certs.Count; i++)
				if (FDSSRevocationInfo.Certificates.IndexOf(Certs[i]) < 0)
				{
					FDSSRevocationInfo.Certificates.Add(Certs[i], true);
					AddDSSStream(dss, "Certs", Certs[i].CertificateBinary);
				}
			for (int i = 0; i < CRLs.Count; i++)
			{
				bool known = false;
				for (int k = 0; k < FDSSRevocationInfo.CRLCount; k++)
					known = known || SBBufferUtils.__Global.CompareContent(FDSSRevocationInfo[k].CRLBinary, CRLs[i].CRLBinary);
				if (known) continue;
				FDSSRevocationInfo[FDSSRevocationInfo.AddCRL()].LoadFromBuffer(CRLs[i].CRLBinary);
				AddDSSStream(dss, "CRLs", CRLs[i].CRLBinary);
			}
			for (int i = 0; i < OCSPs.Count; i++)
			{
				byte[] b = null;
				int n = 0;
				(OCSPs[i] as SBOCSPClient.TElOCSPResponse).SaveFull(ref b, 0, ref n);
				b = new byte[n];
				(OCSPs[i] as SBOCSPClient.TElOCSPResponse).SaveFull(ref b, 0, ref n);
				bool known = false;
				for (int k = 0; k < FDSSRevocationInfo.OCSPResponseCount; k++)
					known = known || SBBufferUtils.__Global.CompareContent(FDSSRevocationInfo.get_OCSPResponses(k), b);
				if (known) continue;
				FDSSRevocationInfo.set_OCSPResponses(FDSSRevocationInfo.AddOCSPResponse(), b);
				AddDSSStream(dss, "OCSPs", b);
			}
			FDocChangedBySecHandler = true;
		}

		void AddDSSStream(TElPDFDictionary DSS, string Name, byte[] Data)
		{
			TElPDFArray arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSS, Name, false);
			if (arr == null) DSS.Add(Name, arr = new TElPDFArray(FPDFFile));
			TElPDFStream st = SBPDFCore.__Global.CreateStream(FPDFFile);
			st.Stream = Data;
			int n = 0, g = 0;
			CreateIndirectObject(st, ref n, ref g);
			arr.Add(CreateReference(n, g));
			for (TElPDFObject o = arr; o != null; o = o.Parent)
				if (o is TElPDFIndirect) { (o as TElPDFIndirect).XrefAdd(); break; }
		}

		protected internal void RefreshUpdatedSignatures()
		{
			throw new EElPDFSignatureError(721162, "Security handler not intended for signing");
		}
	}
}
