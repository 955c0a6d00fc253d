/*
 * Holds list and item types for PDF signatures and permissions, and a base component that sets up
 * the stream a PDF operation works on and reports document details by property name. Callers set
 * exactly one input (file, stream or bytes). OpenInput or OpenInputForUpdate then checks that
 * choice and builds workStream. CloseInput or CloseOutput releases workStream, and CloseOutput
 * first hands it to el.E for saving and then deletes tempFile. HandleCreateTemporaryStream records
 * any temp files it creates in tempFiles, which DeleteTempFiles empties and MS runs at teardown.
 * Wh and R map string names onto document state and the temp path.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using SBPDF;
using SBLDAP;
using SBX509;
using SBPKCS12;
using SBPKCS11;
using SBRADIUSCommon;
using SBRADIUSClient;
using SBSimpleSSH;
using SBSSHCommon;
using SBSFTPCommon;
using SBTypes;
using SBUtils;
using SBDNS;
using SBSocket;
using SBDSUtils;
using SBProgress;
using SBCustomCertStorage;
using SBPGPKeys;
using SBPGPKeysCtl;
using SBPGPMessages;
using SBTimestampCommon;
using SBTSPCommon;
using SBTSPClient;
using SBPDFStorage;
using SBXMLUtils;
using SBXMLCore;
using SBXMLDefs;
using SBDNSCommon;
using SBCMPMessages;
using SBCryptoTools;
using SBCryptoProv;
using SBArrayList;
using SBMIME;
using SBServerSocket;
using SBX509Ctl;
using SBSessionPool;
using SBSSLPSKStorage;
using SBPDFCore;
using SBPDFConst;
using SBCrypto;
using SBSWIFTMessages;
using SBJSON;
using SBPDFSecurity;
using SBHTTPCommon;
using SBBinarySettings;
using SBMerkleTree;
using SBPDFTemplates;
using SBDIDXCommon;
using SBPDFEncryption;
using SBRandom;
using SBStreams;
using SBWinCertStorage;
using SBMessages;
using SBEncryptedPackage;
using SBCMSCommon;
using SBCMSTag;
using SBCMSConstants;
using SBCMSStructure;
using SBPKStructuresCommon;
using SBCADESStructure;
using SBCAdESConstants;
using SBAlgorithmIdentifier;
using SBCMSUtils;
using SBASN1;
using SBASN1Tree;
using SBX509Expressions;
using SBHTTPClient;
using SBSharedResource;
using SBBigInteger;
using SBTSPMessages;
using SBTSPUtils;
using SBSimpleLDAP;
using SBRC4;
using SBCipherSuites;
using SBHTTP;
using SBHTTPUtils;
using SBLDAPUtils;
using SBTwofish;
using SBWebSocket;
using SBRSA;
using SBStringList;
using SBRandomIS;
using SBPKCS12Structures;
using SBPKCS7Common;
using SBJSONCore;
using SBJSONUtils;
using SBJSONDefs;
using SBJSONLD;
using SBRijndael;
using SBPrivateKeyInfoW;
using SBECCommon;
using SBECNamedCurves;
using SBCryptoProvInterfaces;
using SBPublicKeyInfo;
using SBRSAPadding;
using SBDSA;
using SBEC;
using SBX509Utils;
using SBPicture;
using SBStrUtils;

namespace sbx200m
{
	/// <summary>
	/// List of signature items: Mn builds an empty list of this same type, Mt builds a WAO element,
	/// and GetItem hands back the element at an index as a WAO.
	/// </summary>
	[lQ(( (string) "PDFSignatureList" ), ( (string) "PDFSignature" ))]
	public class PDFSignatureList : ll

		, System.Collections.IList {
		/// <summary>
		/// Returns a new PDFSignatureList rather than a plain ll, so base code that calls Mn gets
		/// this concrete list type.
		/// </summary>
		public override ll Mn()
		{
			return new PDFSignatureList();
		}
		/// <summary>
		/// Element factory: every new element created through Mt is a WAO, which is what GetItem's
		/// cast expects.
		/// </summary>
		public override le Mt()
		{
			return new WAO();
		}
		/// <summary>
		/// Uses the inherited H(index) and casts with a C# cast: an element of another type raises
		/// InvalidCastException, and a null element comes back as null.
		/// </summary>
		public WAO GetItem(int index)
		{
			PDFSignatureList list = this;
			return (WAO) list.H(index);
		}
		public PDFSignatureList() : base()
		{
		}
		/// <summary>
		/// Adds nothing; it only passes through to the base MS.
		/// </summary>
		public override void MS()
		{
			base.MS();
		}
		/// <summary>
		/// Any source that is not a PDFSignatureList leads to lj.L() before base.Wn runs. A null
		/// source also takes that path, because `is` is false for null.
		/// </summary>
		public override void Wn(ll source)
		{
			if (!((object)source is PDFSignatureList))
				lj.L();
			base.Wn(source);
		}
	}
	
	/// <summary>
	/// Eight permission flags with public getters and setters. SaveTo and LoadFrom copy all eight,
	/// one to one, to or from an SBPDFUtils.TElPDFPermissions.
	/// </summary>
	[lY(( (string) "PDFPermissions" ), ( (int) 2052 ), ( (string) "" ))]
	public class PDFPermissions : le {
		/// <summary>
		/// Each flag is a plain bool with no validation, and the constructor sets all eight to
		/// true.
		/// </summary>
		protected bool annotations;
		protected bool assemble;
		protected bool modify;
		protected bool extract;
		protected bool extractAcc;
		protected bool fillInForms;
		protected bool lowQualityPrint;
		protected bool highQualityPrint;
		public bool GetAnnotations()
		{
			return annotations;
		}
		public void SetAnnotations(bool value)
		{
			annotations = value;
		}
		public bool GetAssemble()
		{
			return assemble;
		}
		public void SetAssemble(bool value)
		{
			assemble = value;
		}
		public bool GetModify()
		{
			return this.modify;
		}
		public void SetModify(bool value)
		{
			this.modify = value;
		}
		public bool GetExtract()
		{
			return extract;
		}
		public void SetExtract(bool value)
		{
			extract = value;
		}
		public bool GetExtractAcc()
		{
			return extractAcc;
		}
		public void SetExtractAcc(bool value)
		{
			extractAcc = value;
		}
		public bool GetFillInForms()
		{
			return this.fillInForms;
		}
		public void SetFillInForms(bool value)
		{
			this.fillInForms = value;
		}
		public bool GetLowQualityPrint()
		{
			return this.lowQualityPrint;
		}
		public void SetLowQualityPrint(bool value)
		{
			this.lowQualityPrint = value;
		}
		public bool GetHighQualityPrint()
		{
			return highQualityPrint;
		}
		public void SetHighQualityPrint(bool value)
		{
			highQualityPrint = value;
		}
		/// <summary>
		/// All flags start true, so a freshly built object grants every permission until a setter
		/// or LoadFrom clears some.
		/// </summary>
		public PDFPermissions() : base()
		{
			annotations = true;
			assemble = true;
			this.modify = true;
			extract = true;
			extractAcc = true;
			this.fillInForms = true;
			this.lowQualityPrint = true;
			highQualityPrint = true;
		}
		/// <summary>
		/// Only delegates to base.MS; there is no per-flag cleanup.
		/// </summary>
		public override void MS()
		{
			base.MS();
		}
		/// <summary>
		/// Writes every flag onto the given object, overwriting its current values. A null argument
		/// fails with NullReferenceException at the first assignment.
		/// </summary>
		public void SaveTo(SBPDFUtils.TElPDFPermissions permissions)
		{
			permissions.Annotations = annotations;
			permissions.Assemble = assemble;
			permissions.Modify = this.modify;
			permissions.Extract = extract;
			permissions.ExtractAcc = extractAcc;
			permissions.FillInForms = this.fillInForms;
			permissions.LowQualityPrint = this.lowQualityPrint;
			permissions.HighQualityPrint = highQualityPrint;
		}
		/// <summary>
		/// Mirror of SaveTo: replaces all eight local flags with the object's values, so a later
		/// SaveTo to the same object round-trips unchanged.
		/// </summary>
		public void LoadFrom(SBPDFUtils.TElPDFPermissions permissions)
		{
			annotations = permissions.Annotations;
			assemble = permissions.Assemble;
			this.modify = permissions.Modify;
			extract = permissions.Extract;
			extractAcc = permissions.ExtractAcc;
			this.fillInForms = permissions.FillInForms;
			this.lowQualityPrint = permissions.LowQualityPrint;
			highQualityPrint = permissions.HighQualityPrint;
		}
	}
	
	/// <summary>
	/// List counterpart of PDFSignatureList for permissions: Mt creates PDFPermissions elements and
	/// Mn creates another PDFPermissionsList.
	/// </summary>
	[lQ(( (string) "PDFPermissionsList" ), ( (string) "PDFPermissions" ))]
	public class PDFPermissionsList : ll

		, System.Collections.IList {
		/// <summary>
		/// Gives base code a PDFPermissionsList instance instead of a bare ll.
		/// </summary>
		public override ll Mn()
		{
			return new PDFPermissionsList();
		}
		/// <summary>
		/// New elements start with every permission true, because of the PDFPermissions
		/// constructor.
		/// </summary>
		public override le Mt()
		{
			return new PDFPermissions();
		}
		public PDFPermissionsList() : base()
		{
		}
		public override void MS()
		{
			base.MS();
		}
		/// <summary>
		/// Same type gate as the signature list: a source that is not a PDFPermissionsList, null
		/// included, triggers lj.L() before base.Wn.
		/// </summary>
		public override void Wn(ll source)
		{
			if (!((object)source is PDFPermissionsList))
				lj.L();
			base.Wn(source);
		}
	}
	
	/// <summary>
	/// Component base that owns the open document, the working stream and temp file bookkeeping,
	/// and answers string-named property queries about pages, empty signature fields and
	/// signatures.
	/// </summary>
	public class PDFBaseComponent : lA {
		/// <summary>
		/// Released and set to null in MS. While it is null, Wh answers count queries with 0 and
		/// indexed queries with an empty string.
		/// </summary>
		protected SBPDF.TElPDFDocument document;
		/// <summary>
		/// The stream the document is read from or updated in. After OpenInput it may be the
		/// caller's inputStream itself, which is why CloseInput compares references before
		/// releasing it.
		/// </summary>
		protected System.IO.Stream workStream;
		protected string inputFile;
		protected string outputFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		/// <summary>
		/// Single copy path built by CreateTempFileName in OpenInputForUpdate; CloseOutput deletes
		/// it after workStream is released.
		/// </summary>
		protected string tempFile;
		protected string tempPath;
		/// <summary>
		/// Paths of files created by HandleCreateTemporaryStream; DeleteTempFiles walks and clears
		/// this list.
		/// </summary>
		protected SBStringList.TElStringList tempFiles;
		/// <summary>
		/// Builds a name under tempPath from the input file's name with its extension replaced by
		/// "tmp", or from "temp.tmp" when lj.MA(inputFile) holds. Example: input "doc.pdf" and
		/// tempPath "D:\t" give "D:\t\doc.tmp"; if that exists, the loop tries extensions "tmp"
		/// plus lj.DD(1), then lj.DD(2), and so on, until File.Exists is false. The name is only
		/// chosen here; no file is created.
		/// </summary>
		protected void CreateTempFileName()
		{
			string fileName;
			if (!lj.MA(inputFile))
				fileName = SBStrUtils.__Global.SBExtractFileName(inputFile);
			else
				fileName = (string) "temp.tmp";
			tempFile = SBStrUtils.__Global.PathConcatenate(tempPath, SBStrUtils.__Global.ReplaceExt(fileName, (string) "tmp"));
			int counter = 0;
			while (true) {
				if (!System.IO.File.Exists(tempFile))
					break;
				counter++;
				tempFile = SBStrUtils.__Global.PathConcatenate(tempPath, SBStrUtils.__Global.ReplaceExt(fileName, (string) "tmp" + lj.DD(counter)));
			}
		}
		/// <summary>
		/// Produces tempPath, a backslash if it does not already end in one, then "sbxt", eight hex
		/// digits of a random number and ".tmp". For example, number 0x1A2B gives
		/// "sbxt00001A2B.tmp". On a clash the number is increased by one and the name rebuilt until
		/// no file exists.
		/// </summary>
		protected string GenerateTempFileName()
		{
			string prefix = tempPath;
			if (!SBStrUtils.__Global.StringEndsWith(prefix, (string) "\\"))
				prefix += (string) "\\";
			prefix += (string) "sbxt";
			int number = (int) SBRandom.__Global.SBRndGenerate((uint) 2147483647);
			string result = prefix + SBUtils.__Global.IntToHex(number, 8) + (string) ".tmp";
			while (true) {
				if (!System.IO.File.Exists(result))
					break;
				number++;
				result = prefix + SBUtils.__Global.IntToHex(number, 8) + (string) ".tmp";
			}
			return result;
		}
		/// <summary>
		/// Validates the input choice and sets workStream for read-only use. The file path wins
		/// over stream and bytes, and bytes are used only when no stream is set.
		/// </summary>
		protected void OpenInput()
		{
			bool missing;
			// When lj.MA(inputFile) holds and inputStream is null, the input counts as missing if
			// inputBytes is null or has length zero; in every other case it is not missing.
			if (!lj.MA(inputFile) ? false : inputStream == null) {
				byte[] bytes = inputBytes;
				int length;
				if (bytes != null)
					length = ((System.Array) bytes).Length;
				else
					length = (int) 0;
				missing = length == 0;
			}
			else
				missing = false;
			if (missing)
				lj.H((int) 1048578, (string) "Neither input filename nor an input stream have been provided");
			// A file name (lj.MA false) together with a non-null stream is rejected, so exactly
			// one of the two can drive input.
			if (lj.MA(inputFile) ? false : !(inputStream == null))
				lj.H((int) 1048578, (string) "Either input filename or input stream should be specified, but not both");
			if (lj.MA(inputFile) ? false : !System.IO.File.Exists(inputFile))
				lj.H((int) 26214401, (string) "The input file does not exist");
			// The caller's inputStream is used directly, not copied, so its position and lifetime
			// stay shared with the caller.
			if (!lj.MA(inputFile))
				workStream = el.U(inputFile);
			else if (inputStream == null)
				workStream = el.f(inputBytes);
			else
				workStream = inputStream;
		}
		/// <summary>
		/// Same input checks as OpenInput, plus a check that output file and output stream are not
		/// both set. File and stream inputs are copied into a stream of the component's own, in
		/// memory or in a temp file, before the document is changed.
		/// </summary>
		protected void OpenInputForUpdate()
		{
			PDFBaseComponent self = this;
			bool missing;
			if (!lj.MA(inputFile) ? false : inputStream == null) {
				byte[] bytes = inputBytes;
				int length;
				if (bytes != null)
					length = ((System.Array) bytes).Length;
				else
					length = (int) 0;
				missing = length == 0;
			}
			else
				missing = false;
			if (missing)
				lj.H((int) 1048578, (string) "Neither input filename nor an input stream have been provided");
			if (lj.MA(inputFile) ? false : !(inputStream == null))
				lj.H((int) 1048578, (string) "Either input filename or input stream should be specified, but not both");
			if (lj.MA(inputFile) ? false : !System.IO.File.Exists(inputFile))
				lj.H((int) 26214401, (string) "The input file does not exist");
			if (lj.MA(outputFile) ? false : !(outputStream == null))
				lj.H((int) 1048578, (string) "Either output filename or output stream should be specified, but not both");
			// Cleared first so that CloseOutput deletes only a temp file created by this call.
			tempFile = (string) "";
			System.IO.Stream source;
			object obj;
			System.Exception error;
			if (!lj.MA(inputFile))
				if (lj.MA(tempPath)) {
					source = el.U(inputFile);
					try {
						workStream = new System.IO.MemoryStream();
						// Copies from offset 0 for the source's full size; the position is then
						// reset so parsing starts at the first byte.
						SBStreams.__Global.CopyStream(source, workStream, (long) 0, SBStreams.__Global.StreamSize(source), false);
						SBStreams.__Global.SetStreamPosition(workStream, (long) 0);
					}
					finally {
						// Runs in finally, so the file stream from el.U goes through lj.MY even
						// when the copy throws.
						obj = source;
						lj.MY(ref obj);
						source = (System.IO.Stream) obj;
					}
				}
				else {
					try {
						self.CreateTempFileName();
						System.IO.File.Copy(inputFile, tempFile, true);
					}
					catch (System.Exception ex) {
						error = ex;
						el.c(error, (string) "Failed to create a temporary file");
					}
					workStream = el.I(tempFile);
				}
			else if (inputStream == null)
				workStream = el.f(inputBytes);
			else if (lj.MA(tempPath)) {
				workStream = new System.IO.MemoryStream();
				SBStreams.__Global.CopyStream(inputStream, workStream, (long) 0, SBStreams.__Global.StreamSize(inputStream), true);
				SBStreams.__Global.SetStreamPosition(workStream, (long) 0);
			}
			else {
				// Stream input with a temp path: a temp file is named, opened through el.E, and
				// receives a full copy of inputStream, rewound to position 0.
				try {
					self.CreateTempFileName();
				}
				catch (System.Exception ex) {
					error = ex;
					el.c(error, (string) "Failed to create a temporary file");
				}
				workStream = el.E(tempFile);
				SBStreams.__Global.CopyStream(inputStream, workStream, (long) 0, SBStreams.__Global.StreamSize(inputStream), true);
				SBStreams.__Global.SetStreamPosition(workStream, (long) 0);
			}
		}
		/// <summary>
		/// Skips release when workStream is the caller's own inputStream (reference check), leaving
		/// that stream for the caller to close.
		/// </summary>
		protected void CloseInput()
		{
			if ((object)workStream != (object)inputStream) {
				object obj = workStream;
				lj.MY(ref obj);
				workStream = (System.IO.Stream) obj;
			}
		}
		/// <summary>
		/// When save is true, el.E receives the work stream, output file, output stream and temp
		/// path, and its result is stored in outputBytes. workStream is then released with no
		/// inputStream check; this matches OpenInputForUpdate, which never sets workStream to
		/// inputStream.
		/// </summary>
		protected void CloseOutput(bool save)
		{
			if (save)
				outputBytes = el.E(workStream, outputFile, outputStream, tempPath);
			object obj = workStream;
			lj.MY(ref obj);
			workStream = (System.IO.Stream) obj;
			// Deletion comes after workStream is released, because workStream may be the open
			// handle on tempFile.
			if (!lj.MA(tempFile))
				System.IO.File.Delete(tempFile);
		}
		/// <summary>
		/// Tries to delete every recorded temp file. An error on one entry is swallowed so the rest
		/// are still tried, and the list is cleared in finally even if something fails. With an
		/// empty list, last is -1 and the loop body never runs.
		/// </summary>
		protected void DeleteTempFiles()
		{
			try {
				int last = tempFiles.Count - 1;
				int i = (int) 0;
				if (i <= last) {
					last++;
					do {
						try {
							if (lj.DX(tempFiles[i]))
								lj.DW(tempFiles[i]);
						}
						catch (System.Exception ) {
						}
						i++;
					}
					while (i != last);
				}
			}
			finally {
				tempFiles.Clear();
			}
		}
		/// <summary>
		/// Temporary stream callback: returns a MemoryStream when lj.MA(tempPath) holds, otherwise
		/// a new file from GenerateTempFileName whose path is recorded for DeleteTempFiles.
		/// freeOnClose is set true in both cases.
		/// </summary>
		protected void HandleCreateTemporaryStream(object sender, ref System.IO.Stream stream, ref bool freeOnClose)
		{
			PDFBaseComponent self = this;
			if (lj.MA(tempPath)) {
				stream = new System.IO.MemoryStream();
				freeOnClose = true;
			}
			else {
				string fileName = self.GenerateTempFileName();
				stream = el.E(fileName);
				freeOnClose = true;
				tempFiles.Add(fileName);
			}
		}
		public string GetInputFile()
		{
			return inputFile;
		}
		public void SetInputFile(string value)
		{
			inputFile = value;
		}
		public System.IO.Stream GetInputStream()
		{
			return inputStream;
		}
		public void SetInputStream(System.IO.Stream value)
		{
			inputStream = value;
		}
		public byte[] GetInputBytes()
		{
			return inputBytes;
		}
		/// <summary>
		/// Stores lj.Dh(value) rather than value itself. A null or empty array leaves OpenInput
		/// treating the bytes as absent.
		/// </summary>
		public void SetInputBytes(byte[] value)
		{
			inputBytes = lj.Dh(value);
		}
		public string GetTempPath()
		{
			return tempPath;
		}
		public void SetTempPath(string value)
		{
			tempPath = value;
		}
		/// <summary>
		/// Name-based getter. Exact "…Count" names are tested before their prefixes
		/// ("PageInfoCount" before "PageInfo", and so on), because each count name also starts with
		/// its prefix. Names that match nothing here go to base.Wh.
		/// </summary>
		protected override string Wh(string name)
		{
			PDFBaseComponent self = this;
			int index = (int) 0;
			string propName = null;
			string result = default(string);
			if (SBStrUtils.__Global.StringEquals(name, (string) "PageInfoCount", true))
				if (document == null)
					result = this.MG().WZ((long) 0);
				else
					result = this.MG().WZ((long) document.PageInfoCount);
			else {
				string rest;
				SBPDF.TElPDFPageInfo pageInfo;
				if (SBStrUtils.__Global.StringStartsWith(name, (string) "PageInfo", true))
					if (document == null)
						result = this.MG().WZ((string) "");
					else {
						// Strips the 8 characters of "PageInfo". WQp.a then fills index and
						// propName from the remainder and the page count, and document[index]
						// selects the page.
						rest = SBStrUtils.__Global.StringRemove(name, (int) 0, (int) 8);
						WQp.a(rest, document.PageInfoCount, ref index, ref propName);
						pageInfo = document[index];
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Width"))
							result = this.MG().WZ((long) pageInfo.Width);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Height"))
							result = this.MG().WZ((long) pageInfo.Height);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Rotate"))
							result = this.MG().WZ((long) pageInfo.Rotate);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "CropBoxEmpty"))
							result = this.MG().WZ(pageInfo.CropBoxEmpty());
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "CropLLX"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.CropLLX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "CropLLY"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.CropLLY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "CropURX"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.CropURX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "CropURY"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.CropURY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "MediaLLX"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.MediaLLX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "MediaLLY"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.MediaLLY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "MediaURX"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.MediaURX));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "MediaURY"))
							result = this.MG().WZ((long) (int) System.Math.Round(pageInfo.MediaURY));
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "UserUnit"))
							result = this.MG().WZ(pageInfo.UserUnit);
						else
							lj.H((int) 1048580, (string) "Invalid property name");
					}
				else if (SBStrUtils.__Global.StringEquals(name, (string) "EmptySignatureFieldCount", true))
					if (document == null)
						result = this.MG().WZ((long) 0);
					else
						result = this.MG().WZ((long) document.EmptySignatureFieldCount);
				else if (SBStrUtils.__Global.StringStartsWith(name, (string) "EmptySignatureField", true))
					if (document == null)
						result = this.MG().WZ((string) "");
					else {
						// Strips the 19 characters of "EmptySignatureField" before parsing the
						// index and sub-property, bounded by EmptySignatureFieldCount.
						rest = SBStrUtils.__Global.StringRemove(name, (int) 0, (int) 19);
						WQp.a(rest, document.EmptySignatureFieldCount, ref index, ref propName);
						SBPDF.TElPDFSignatureInfo field = document.get_EmptySignatureFields(index);
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Width"))
							result = this.MG().WZ((long) field.Width);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Height"))
							result = this.MG().WZ((long) field.Height);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "ViewWidth"))
							if (field.Page >= 0 && field.Page < document.PageInfoCount) {
								pageInfo = document[field.Page];
								if (pageInfo.Rotate == 90 || pageInfo.Rotate == 270)
									result = this.MG().WZ((long) field.Height);
								else
									result = this.MG().WZ((long) field.Width);
							}
							else
								result = this.MG().WZ((long) field.Width);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "ViewHeight"))
							if (field.Page >= 0 && field.Page < document.PageInfoCount) {
								pageInfo = document[field.Page];
								if (pageInfo.Rotate == 90 || pageInfo.Rotate == 270)
									result = this.MG().WZ((long) field.Width);
								else
									result = this.MG().WZ((long) field.Height);
							}
							else
								result = this.MG().WZ((long) field.Height);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "OffsetX"))
							result = this.MG().WZ((long) field.OffsetX);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "OffsetY"))
							result = this.MG().WZ((long) field.OffsetY);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Page"))
							result = this.MG().WZ((long) field.Page);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Invisible"))
							result = this.MG().WZ(field.Invisible);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "AddRevInfo"))
							result = this.MG().WZ(field.AddRevInfo);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "LegalAttestations"))
							result = this.MG().WZ(field.LegalAttestations.Text);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "TimestampRequired"))
							result = this.MG().WZ(field.TimestampRequired);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "TSPURL"))
							result = this.MG().WZ(field.TSPURL);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "FieldName") || SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Name"))
							result = this.MG().WZ(field.FieldName);
						else {
							string flags;
							// FieldFlags bits 1, 2 and 4 map to "readonly", "required" and
							// "noexport", appended in that order; a comma goes before each word
							// after lj.MA(flags) turns false.
							if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "FieldFlags") || SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Flags")) {
								flags = (string) "";
								if ((field.FieldFlags & 1) > 0)
									flags = (string) "readonly";
								if ((field.FieldFlags & 2) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "required";
								}
								if ((field.FieldFlags & 4) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "noexport";
								}
								result = this.MG().WZ(flags);
							}
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "MappingName"))
								result = this.MG().WZ(field.MappingName);
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "AlternateName"))
								result = this.MG().WZ(field.AlternateName);
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredConstraints")) {
								flags = (string) "";
								if ((field.RequiredConstraints & 1) > 0)
									flags = (string) "filter";
								if ((field.RequiredConstraints & 2) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "subfilter";
								}
								if ((field.RequiredConstraints & 4) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "v";
								}
								if ((field.RequiredConstraints & 8) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "reasons";
								}
								if ((field.RequiredConstraints & 16) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "legalattestation";
								}
								if ((field.RequiredConstraints & 32) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "addrevinfo";
								}
								if ((field.RequiredConstraints & 64) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "digestmethod";
								}
								if ((field.RequiredConstraints & 128) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "lockdocument";
								}
								if ((field.RequiredConstraints & 256) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "appearancefilter";
								}
								result = this.MG().WZ(flags);
							}
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredFilter"))
								result = this.MG().WZ(field.RequiredFilter);
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredSubfilters"))
								result = this.MG().WZ(field.RequiredSubfilters.Text);
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredDigestAlgorithms")) {
								flags = (string) "";
								int[] algorithms = field.RequiredDigestAlgorithms;
								int count;
								if (algorithms != null)
									count = ((System.Array) algorithms).Length;
								else
									count = (int) 0;
								int last = count - 1;
								int i = (int) 0;
								if (i <= last) {
									last++;
									do {
										if (field.RequiredDigestAlgorithms[i] != 32767) {
											if (!lj.MA(flags))
												flags += (string) ",";
											flags += Zk.Dp(field.RequiredDigestAlgorithms[i]);
										}
										i++;
									}
									while (i != last);
								}
								result = this.MG().WZ(flags);
							}
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredReasons"))
								result = this.MG().WZ(field.RequiredReasons.Text);
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredLockAction")) {
								if (field.RequiredLockAction == 1)
									flags = (string) "all";
								else if (field.RequiredLockAction == 2)
									flags = (string) "include";
								else if (field.RequiredLockAction == 3)
									flags = (string) "exclude";
								else
									flags = (string) "";
								result = this.MG().WZ(flags);
							}
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredLockFields"))
								result = this.MG().WZ(field.RequiredLockFields.Text);
							else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "RequiredAllowedChanges")) {
								flags = (string) "";
								if ((field.RequiredAllowedChanges & 1) > 0)
									flags = (string) "fillinforms";
								if ((field.RequiredAllowedChanges & 2) > 0) {
									if (!lj.MA(flags))
										flags += (string) ",";
									flags += (string) "comment";
								}
								result = this.MG().WZ(flags);
							}
							else
								lj.H((int) 1048580, (string) "Invalid property name");
						}
					}
				else if (SBStrUtils.__Global.StringEquals(name, (string) "SignatureCount", true))
					if (document == null)
						result = this.MG().WZ((long) 0);
					else
						result = this.MG().WZ((long) document.SignatureCount);
				else if (SBStrUtils.__Global.StringStartsWith(name, (string) "Signature", true))
					if (document == null)
						result = this.MG().WZ((string) "");
					else {
						// Strips the 9 characters of "Signature". Size and offset come from
						// WidgetProps and are never swapped for page rotation, unlike the
						// empty-field ViewWidth and ViewHeight.
						rest = SBStrUtils.__Global.StringRemove(name, (int) 0, (int) 9);
						WQp.a(rest, document.SignatureCount, ref index, ref propName);
						SBPDF.TElPDFSignature signature = document.get_Signatures(index);
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Width"))
							result = this.MG().WZ((long) signature.WidgetProps.Width);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Height"))
							result = this.MG().WZ((long) signature.WidgetProps.Height);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "OffsetX"))
							result = this.MG().WZ((long) signature.WidgetProps.OffsetX);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "OffsetY"))
							result = this.MG().WZ((long) signature.WidgetProps.OffsetY);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Page"))
							result = this.MG().WZ((long) signature.Page);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Invisible"))
							result = this.MG().WZ(signature.Invisible);
						else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "SignatureName") || SBStrUtils.__Global.StringEqualsIgnoreCase(propName, (string) "Name"))
							result = this.MG().WZ(signature.SignatureName);
						else
							lj.H((int) 1048580, (string) "Invalid property name");
					}
				else if (SBStrUtils.__Global.StringEquals(name, (string) "XMPMetadataContent", true))
					if (document == null)
						result = this.MG().WZ((string) "");
					else
						result = this.MG().WZ(document.XMPMetadataContent);
				else if (SBStrUtils.__Global.StringEquals(name, (string) "TempPath", true))
					result = this.MG().WZ(self.TempPath);
				else
					result = base.Wh(name);
			}
			return result;
		}
		/// <summary>
		/// Name-based setter. XMPMetadataContent needs an open document, otherwise it throws jW
		/// with code 1048579. MG().b receives the new text and the current content, and its result
		/// is stored. TempPath goes through MG().d, and other names go to base.R.
		/// </summary>
		protected override void R(string name, string value)
		{
			PDFBaseComponent self = this;
			if (SBStrUtils.__Global.StringEquals(name, (string) "XMPMetadataContent", true))
				if (document != null)
					document.XMPMetadataContent = this.MG().b(value, document.XMPMetadataContent);
				else
					throw new jW((int) 1048579, (string) "The document is not opened");
			else if (SBStrUtils.__Global.StringEquals(name, (string) "TempPath", true))
				self.TempPath = this.MG().d(value);
			else
				base.R(name, value);
		}
		/// <summary>
		/// String fields start as empty strings and streams as null. inputBytes stays null, which
		/// OpenInput treats the same as an empty array.
		/// </summary>
		public PDFBaseComponent(object owner, object context) : base(owner, context)
		{
			document = null;
			workStream = null;
			inputFile = (string) "";
			outputFile = (string) "";
			inputStream = null;
			outputStream = null;
			tempFile = (string) "";
			tempPath = (string) "";
			tempFiles = new SBStringList.TElStringList();
		}
		/// <summary>
		/// Temp files are deleted before tempFiles itself goes through lj.MY, because
		/// DeleteTempFiles reads and clears that list. document is released first and then set to
		/// null before base.MS.
		/// </summary>
		public override void MS()
		{
			PDFBaseComponent self = this;
			object obj = document;
			lj.MY(ref obj);
			document = (SBPDF.TElPDFDocument) obj;
			self.DeleteTempFiles();
			obj = tempFiles;
			lj.MY(ref obj);
			tempFiles = (SBStringList.TElStringList) obj;
			document = null;
			base.MS();
		}
		/// <summary>
		/// Wraps GetTempPath and SetTempPath so Wh and R can read and write the temp path by name.
		/// </summary>
		[ln()]
		protected string TempPath {
			get {
				PDFBaseComponent component = this;
				return component.GetTempPath();
			}
			set {
				PDFBaseComponent component = this;
				component.SetTempPath(value);
			}
		}
		/// <summary>
		/// Always returns the one shared ClassInfo instance; Wh and R use it to convert values to
		/// and from strings.
		/// </summary>
		public override lV.IW MG()
		{
			return PDFBaseComponent.ClassInfo.Instance;
		}
		/// <summary>
		/// Type descriptor for this component: MO reports PDFBaseComponent, i builds a new
		/// PDFBaseComponent from an owner and a context, and the static constructor creates the
		/// shared Instance once.
		/// </summary>
		public class ClassInfo : lA.Ib {
			internal static readonly PDFBaseComponent.ClassInfo Instance;
			public ClassInfo() : base()
			{
			}
			public override System.Type MO()
			{
				return typeof(PDFBaseComponent);
			}
			static ClassInfo()
			{
				Instance = new PDFBaseComponent.ClassInfo();
			}
			public override object i(object owner, object context)
			{
				return new PDFBaseComponent(owner, context);
			}
			public override void MY()
			{
				base.MY();
			}
			public override void MB()
			{
				base.MB();
			}
		}
	}
}
