/*
 * Keeps the details of one ASiC signature or timestamp, copied out of SBASiCContainer objects,
 * along with a list type that holds these records. Every load method starts with
 * LoadFromSignature, which resets the record, maps the signature type, clones the contents and
 * gathers the signed file names. The CAdES, XAdES and timestamp variants then add signer
 * identifiers or timestamp data on top of that shared state. The validation fields keep their
 * Reset defaults unless yj copies them from another record.
 */
namespace sbx200D {
	
	[Tf("ASiCLevel")]
	public class ASiCLevel {
		
		public ASiCLevel() {
		}
	}

	[Tf("ASiCSignatureType")]
	public class ASiCSignatureType {
		
		public ASiCSignatureType() {
		}
	}

	[Tf("ASiCExtractionMode")]
	public class ASiCExtractionMode {
		
		public ASiCExtractionMode() {
		}
	}

	/// <summary>
	/// Holds the state for one signature; the getters and properties below only read these fields.
	/// </summary>
	[rT("ASiCSignature", 8195, "")]
	public class ASiCSignature : Tb {
		
		/// <summary>
		/// The stored code runs from 0 to 3 and is mapped from source.SignatureType in
		/// LoadFromSignature: 1 stays 1, 2 stays 2, 0 becomes 3, and any other value becomes 0.
		/// </summary>
		public int signatureType;

		public byte[] contents;

		public string fileName;

		/// <summary>
		/// Created once in the constructor and emptied by Reset; it holds distinct file names,
		/// because every add is guarded by IndexOf.
		/// </summary>
		public SBStringList.TElStringList signedFiles;

		public string issuerRDN;

		public byte[] serialNumber;

		public byte[] subjectKeyID;

		public System.DateTime signingTime;

		/// <summary>
		/// Reset sets this to 1 and chainValidity to 3; the shown loaders never change either
		/// value.
		/// </summary>
		public int signatureValidity;

		public int chainValidity;

		public int validationDetails;

		public string validationLog;

		public int qualifiedStatus;

		/// <summary>
		/// Reset comes first, so a reused record keeps no file names or signer data from an earlier
		/// load.
		/// </summary>
		public void LoadFromSignature(SBASiCContainer.TElASiCSignature source, string entryFileName) {
			ASiCSignature self = this;
			self.Reset();
			switch ((int) source.SignatureType) {
			case 1:
				signatureType = 1;
				break;
			case 2:
				signatureType = 2;
				break;
			case 0:
				signatureType = 3;
				break;
			default:
				signatureType = 0;
				break;
			}
			this.contents = SBUtils.__Global.CloneArray(source.Contents);
			fileName = source.FileName;
			// When a manifest exists, entryFileName is ignored and only references with a non-null
			// Entry contribute names.
			if (source.Manifest != null) {
				int last = source.Manifest.ReferenceCount - 1;
				int index = 0;
				// The loop covers indexes 0 through ReferenceCount-1 and is skipped when the count
				// is 0; for example, a count of 3 visits 0, 1 and 2.
				if (index <= last) {
					last++;
					do {
						if (source.Manifest[index].Entry != null && signedFiles.IndexOf(source.Manifest[index].Entry.FileName) < 0) signedFiles.Add(source.Manifest[index].Entry.FileName);
						index++;
					}
					while (index != last);
				}
			}
			else if (!SBStrUtils.__Global.StringIsEmpty(entryFileName) && signedFiles.IndexOf(entryFileName) < 0) signedFiles.Add(entryFileName);
		}

		/// <summary>
		/// The issuer, serial and key ID are filled only when both entry.Signature and its Signer
		/// are present; otherwise they stay empty from Reset.
		/// </summary>
		public void LoadFromCAdESSignature(SBASiCContainer.TElASiCCAdESSignature source, SBASiCContainer.TElASiCCAdESSignatureEntry entry, string entryFileName) {
			ASiCSignature self = this;
			self.LoadFromSignature((SBASiCContainer.TElASiCSignature) source, entryFileName);
			if (entry.Signature != null && !(entry.Signature.Signer == null)) {
				issuerRDN = entry.Signature.Signer.Issuer.SaveToDNString();
				serialNumber = SBUtils.__Global.CloneArray(entry.Signature.Signer.SerialNumber);
				subjectKeyID = SBUtils.__Global.CloneArray(entry.Signature.Signer.SubjectKeyIdentifier);
			}
		}

		public void LoadFromXAdESSignature(SBASiCContainer.TElASiCXAdESSignature source, SBASiCContainer.TElASiCXAdESSignatureEntry entry, string entryFileName) {
			ASiCSignature self = this;
			self.LoadFromSignature((SBASiCContainer.TElASiCSignature) source, entryFileName);
			// The XAdES references are added after any manifest names, and a name already in the
			// list is skipped.
			int last = entry.ReferenceCount - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					if (entry[index].Entry != null && signedFiles.IndexOf(entry[index].Entry.FileName) < 0) signedFiles.Add(entry[index].Entry.FileName);
					index++;
				}
				while (index != last);
			}
			// Only the first X509Data key info is used, because the break ends the scan; issuer
			// and serial come from its first IssuerSerial, and the key ID from its first SKI.
			if (entry.Verifier != null && entry.Verifier.Signature != null && !(entry.Verifier.Signature.KeyInfo == null)) {
				last = entry.Verifier.Signature.KeyInfo.Count - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						if (entry.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data) {
							SBXMLSec.TElXMLKeyInfoX509Data x509Data = entry.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data;
							if (x509Data.IssuerSerialCount > 0) {
								issuerRDN = x509Data[0].SaveToDNString();
								serialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							}
							if (x509Data.SKICount > 0) subjectKeyID = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							break;
						}
						index++;
					}
					while (index != last);
				}
			}
		}

		/// <summary>
		/// For a timestamp, serialNumber holds the TSP serial, and signingTime is set only here;
		/// the other loaders leave the value Reset assigned.
		/// </summary>
		public void LoadFromTimestamp(SBASiCContainer.TElASiCTimestamp source, string entryFileName) {
			ASiCSignature self = this;
			self.LoadFromSignature((SBASiCContainer.TElASiCSignature) source, entryFileName);
			if (source.TSPInfo != null) {
				serialNumber = SBUtils.__Global.CloneArray(source.TSPInfo.SerialNumber);
				this.signingTime = source.TSPInfo.Time;
			}
		}

		public override Tb uj() => new ASiCSignature();

		/// <summary>
		/// Copies every field from source: byte arrays are cloned, the names are assigned into this
		/// record's existing list, and the other values are copied directly.
		/// </summary>
		public override void yj(Tb source) {
			if (!(source is ASiCSignature)) TP.l();
			signatureType = (source as ASiCSignature).signatureType;
			this.contents = SBUtils.__Global.CloneArray((source as ASiCSignature).contents);
			fileName = (source as ASiCSignature).fileName;
			signedFiles.Assign((source as ASiCSignature).signedFiles);
			issuerRDN = (source as ASiCSignature).issuerRDN;
			serialNumber = SBUtils.__Global.CloneArray((source as ASiCSignature).serialNumber);
			subjectKeyID = SBUtils.__Global.CloneArray((source as ASiCSignature).subjectKeyID);
			this.signingTime = (source as ASiCSignature).signingTime;
			signatureValidity = (source as ASiCSignature).signatureValidity;
			validationLog = (source as ASiCSignature).validationLog;
			chainValidity = (source as ASiCSignature).chainValidity;
			validationDetails = (source as ASiCSignature).validationDetails;
			qualifiedStatus = (source as ASiCSignature).qualifiedStatus;
		}

		/// <summary>
		/// Any stored value outside 1..3 is reported as 0.
		/// </summary>
		public int GetSignatureType() {
			switch (signatureType) {
			case 1:
				return 1;
			case 2:
				return 2;
			case 3:
				return 3;
			default:
				return 0;
			}
		}

		public byte[] GetContents() => this.contents;

		public string GetFileName() => fileName;

		/// <summary>
		/// Joins the names with ';', for example ["a.xml","b.txt"] gives "a.xml;b.txt"; an empty
		/// list gives "".
		/// </summary>
		public string GetSignedFiles() {
			string result;
			if (signedFiles.Count > 0) {
				result = signedFiles[0];
				int last = signedFiles.Count - 1;
				int index = 1;
				if (index <= last) {
					last++;
					do {
						result = result + ";" + signedFiles[index];
						index++;
					}
					while (index != last);
				}
			}
			else result = "";
			return result;
		}

		public string GetIssuerRDN() => issuerRDN;

		/// <summary>
		/// Returns the stored array itself, not a clone, so a caller that changes it also changes
		/// this record.
		/// </summary>
		public byte[] GetSerialNumber() => serialNumber;

		public byte[] GetSubjectKeyID() => subjectKeyID;

		public string GetSigningTime() => TP.c(this.signingTime);

		public int GetValidationDetails() => validationDetails;

		public int GetChainValidity() => chainValidity;

		public int GetSignatureValidity() => signatureValidity;

		public string GetValidationLog() => validationLog;

		public int GetQualifiedStatus() => qualifiedStatus;

		/// <summary>
		/// The list has to exist before Reset runs, because Reset calls Clear on it.
		/// </summary>
		public ASiCSignature() {
			ASiCSignature self = this;
			signedFiles = new SBStringList.TElStringList();
			self.Reset();
		}

		/// <summary>
		/// The list goes through an object-typed local because TP.d takes it by ref as object; the
		/// result is cast back into signedFiles before base.uC runs.
		/// </summary>
		public override void uC() {
			object list = signedFiles;
			TP.d(ref list);
			signedFiles = (SBStringList.TElStringList) list;
			base.uC();
		}

		/// <summary>
		/// Restores the defaults: empty strings and arrays, type 0, signatureValidity 1,
		/// chainValidity 3, and details and qualified status 0.
		/// </summary>
		public void Reset() {
			signatureType = 0;
			this.contents = SBUtils.__Global.EmptyArray();
			fileName = "";
			signedFiles.Clear();
			issuerRDN = "";
			serialNumber = SBUtils.__Global.EmptyArray();
			subjectKeyID = SBUtils.__Global.EmptyArray();
			this.signingTime = TP.c();
			signatureValidity = 1;
			validationLog = "";
			chainValidity = 3;
			validationDetails = 0;
			qualifiedStatus = 0;
		}

		/// <summary>
		/// This and the next two members forward to the matching Get methods.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string SignerIssuerRDN() {
			ASiCSignature self = this;
			return self.GetIssuerRDN();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] SignerSerialNumber() {
			ASiCSignature self = this;
			return self.GetSerialNumber();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] SignerSubjectKeyID() {
			ASiCSignature self = this;
			return self.GetSubjectKeyID();
		}

		[TQ("QualifiedStatus")]
		public int QualifiedStatus {
			get {
				ASiCSignature self = this;
				return self.GetQualifiedStatus();
			}
		}

		[TQ("SignatureValidity")]
		public int SignatureValidity {
			get {
				ASiCSignature self = this;
				return self.GetSignatureValidity();
			}
		}

		[TQ("ChainValidity")]
		public int ChainValidity {
			get {
				ASiCSignature self = this;
				return self.GetChainValidity();
			}
		}
	}

	/// <summary>
	/// A collection of ASiCSignature records; uf supplies a fresh ASiCSignature for each new item.
	/// </summary>
	[rZ("ASiCSignatureList", "ASiCSignature")]
	public class ASiCSignatureList : Tw, System.Collections.IList {
		
		public override Tw uR() => new ASiCSignatureList();

		public override Tb uf() => new ASiCSignature();

		public ASiCSignatureList() {
		}

		public override void uC() => base.uC();

		/// <summary>
		/// Accepts only another ASiCSignatureList before base.yR does the copy.
		/// </summary>
		public override void yR(Tw source) {
			if (!(source is ASiCSignatureList)) TP.l();
			base.yR(source);
		}

		/// <summary>
		/// Casts the item that P returns for index; an item of any other type would raise
		/// InvalidCastException.
		/// </summary>
		public ASiCSignature GetSignature(int index) {
			ASiCSignatureList self = this;
			return (ASiCSignature) self.P(index);
		}
	}
}
