/*
 * Adds XAdES handling to an XML signing component. Format, external-sign and timestamp callbacks
 * go to the Dfr handler when one is set. Every XML signer and verifier the base builds gets an
 * XAdES processor attached, and counter-signature containers are found either on an already loaded
 * signature or on one located by an element expression. Timestamp and Upgrade take a loaded
 * signature by reference ID, switch the active options to that signature's options, and work
 * inside an N/J pair. The second block holds empty attributed marker classes, FormatManager's
 * static algorithm code tables, and ArchiveData, an entry list whose insert and remove hooks check
 * names and flags.
 */
namespace taltalin {
	using System;
	using System.Security.Cryptography;
	using System.Windows.Forms;
	using System.Collections;
	using System.Reflection;
	using System.Drawing.Design;
	using System.ComponentModel;

	#region XAdESSigner

	[pJ("XAdESSigner", 1795, "")]
	public class XAdESSigner : DgS {
		/// <summary>
		/// Runs from the constructor and again from yk after the base step, so ene's y is set to 2
		/// whenever either path runs.
		/// </summary>
		private void InitializeValues() => ((Dgf)ene).y = 2;

		#region Events

		/// <summary>
		/// Each event override forwards only when a handler is stored in ejw; with no handler the
		/// callback is dropped silently.
		/// </summary>
		protected override void s(string[] paths, int path_length, int start_offset, string data) {
			if (ejw != null) {
				(ejw as Dfr).FireFormatText(paths, path_length, start_offset, data);
			}
		}
		protected override void q(string[] paths, string[] elements, int path_length, string data, bool component) {
			if (ejw != null) {
				(ejw as Dfr).FireFormatElement(paths, elements, path_length, data, component);
			}
		}
		protected override void h(string form_id, string reference_uri, string hash_method, string signature_method, string[] signature_uri) {
			if (ejw != null) {
				(ejw as Dfr).FireExternalSign(form_id, reference_uri, hash_method, signature_method, signature_uri);
			}
		}
		protected override void v(string form_id, string signed_data, string[] timestamp_request, bool[] request_success) {
			if (ejw != null) {
				(ejw as Dfr).FireTimestampRequest(form_id, signed_data, timestamp_request, request_success);
			}
		}
		/// <summary>
		/// A value that is not a Dfr leaves ejw as it was, while fow is cleared on every call.
		/// </summary>
		protected override void da(object value) {
			this.fow = null;
			if (value is Dfr) {
				this.ejw = (Dfr)value;
			}
		}

		#endregion

		/// <summary>
		/// A level for which both cT.yq and cT.yg are false leads to pW.R with "Invalid XAdES
		/// level". A level passing cT.yq returns the base signer without a XAdES processor. Only
		/// the remaining case runs u(true) and V and attaches, configures and announces a
		/// processor.
		/// </summary>
		protected override SBXMLSig.TElXMLSigner aB() {
			XAdESSigner me = this;
			SBXMLSig.TElXMLSigner result = base.aB();

			Dgg options = (Dgg)this.ene;
			if (!cT.yq(options.y) && !cT.yg(options.y)) {
				pW.R(1048578, "Invalid XAdES level");
			}
			if (cT.yq(options.y)) {
				return result;
			}

			((cm)me).u(true);
			((cm)me).V();
			result.XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)(null));
			me.o(result.XAdESProcessor, options.Gx());
			// With ejx set in the constructor, the hook name becomes
			// "XAdESSigner.AfterPrepareSigner.XAdESSigner".
			me.k(0, this.ejx + ".AfterPrepareSigner.XAdESSigner", result.XAdESProcessor);

			return result;
		}
		protected override void dd(SBXMLSig.TElXMLVerifier verifier) {
			XAdESSigner me = this;
			base.dd(verifier);

			// Each verifier from the base gets a new XAdES verifier before L configures it, so
			// XAdES data can be read back from loaded signatures.
			verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((System.ComponentModel.Component)(null));
			me.L(verifier.XAdESProcessor);
			me.k(0, this.ejx + ".AfterPrepareVerifier.XAdESVerifier", verifier.XAdESProcessor);
		}

		protected override void aj() => base.aj();
		/// <summary>
		/// Picks one of three paths. If options.Gt() is set, the parent is an already loaded
		/// signature, and setting K as well leads to pW.R. Otherwise, if emr equals
		/// "XAdES.CounterSignature" (case ignored), a signature element is searched in fby. In
		/// every other case base.E decides.
		/// </summary>
		protected override SBXMLCore.TElXMLDOMElement E(SBXMLCore.TElXMLDOMDocument doc, string id, DXo info) {
			XAdESSigner me = this;
			SBXMLCore.TElXMLDOMElement result = null;

			Dgg options = (Dgg)this.ene;

			if (!pW.J(options.Gt())) {
				if (!pW.J(options.K())) {
					pW.R(1048578, "Either parent entity or XML element should be specified, but not both");
				}
				int index = this.ena.A(options.Gt());
				if (index < 0) {
					cT.w();
				}
				// The index found in ena is used directly on fop, so both lists must stay in the
				// same order; this check also covers an index that ena knows but fop does not
				// hold.
				if ((index < 0) || (index >= this.fop.Count)) {
					pW.i("Failed to load signature data");
				}

				SBXMLSig.TElXMLVerifier verifier = this.fop[index] as SBXMLSig.TElXMLVerifier;
				SBXMLAdESIntf.TElXAdESVerifier signature = verifier.XAdESProcessor;
				result = me.FindAdESSessionInfo(options, verifier, signature);
			} else if (SBStrUtils.__Global.StringEquals(this.emr, "XAdES.CounterSignature", true)) {
				SBXMLCore.TElXMLNodeSet set = null;
				object disposable;
				try {
					// With no element expression the node set comes from DXz.b on fby; otherwise K
					// is evaluated against fby with fce.
					if (pW.J(options.K())) {
						set = DXz.b(this.fby);
					} else {
						set = DXz.K(this.fby, options.K(), this.fce);
					}
					if (set != null) {
						int nodeCount = set.Count;
						for (int i = 0; i < nodeCount; i++) {
							SBXMLCore.TElXMLDOMNode node = set[i];
							if (!(node is SBXMLCore.TElXMLDOMElement)) {
								continue;
							}
							int verifierCount = this.fop.Count;
							// A node is matched to a loaded verifier by reference identity, not by
							// equal content, so only the very element loaded earlier is reused.
							for (int j = 0; j < verifierCount; j++) {
								SBXMLSig.TElXMLVerifier verifier = this.fop[j] as SBXMLSig.TElXMLVerifier;
								SBXMLAdESIntf.TElXAdESVerifier signature = verifier.XAdESProcessor;
								if (ReferenceEquals(verifier.Signature.XMLElement, node)) {
									result = me.FindAdESSessionInfo(options, verifier, signature);
									break;
								}
							}
							if (result != null) {
								break;
							}
							// When no loaded verifier matches, the first element node is loaded
							// into temporary objects and the search stops after it, whether or not
							// loading succeeded. Later element nodes are never examined.
							SBXMLSig.TElXMLVerifier xverifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component)(null));
							SBXMLAdESIntf.TElXAdESVerifier xsignature = new SBXMLAdESIntf.TElXAdESVerifier((System.ComponentModel.Component)(null));
							try {
								try {
									xverifier.XAdESProcessor = xsignature;
									xverifier.Load(node as SBXMLCore.TElXMLDOMElement);
								} catch (Exception e) {
									// A load failure goes to lm.b; FindAdESSessionInfo is only
									// reached if that call returns.
									lm.b(e, "Failed to load signature data");
								}
								result = me.FindAdESSessionInfo(options, xverifier, xsignature);
								break;
							} finally {
								disposable = xverifier;
								// The finally block runs on the break as well, so both temporary
								// objects pass through pW.e before the loop ends.
								pW.e(ref disposable);
								xverifier = (SBXMLSig.TElXMLVerifier)disposable;
								disposable = xsignature;
								pW.e(ref disposable);
								xsignature = (SBXMLAdESIntf.TElXAdESVerifier)disposable;
							}
						}
					}
				} finally {
					disposable = set;
					pW.e(ref disposable);
					set = (SBXMLCore.TElXMLNodeSet)disposable;
				}
			} else {
				result = base.E(doc, id, info);
			}

			return result;
		}
		protected override void av() {
			XAdESSigner me = this;
			base.av();

			me.i(this.fox);
		}
		protected override void aq() {
			XAdESSigner me = this;
			base.aq();

			me.u(this.fox);
			// u must run on fox before N receives fox's XAdES processor.
			me.N(this.fox, this.fox.XAdESProcessor);
		}
		protected override void al() {
			XAdESSigner me = this;
			base.al();

			me.Q(this.fox);
		}
		/// <summary>
		/// The XAdES processor is detached from fox before it is passed to pW.e, and base.ag runs
		/// last, so the base step sees fox without a processor. A null fox or a missing processor
		/// skips the detach.
		/// </summary>
		protected override void ag() {
			XAdESSigner me = this;
			((cm)me).m();

			if ((this.fox != null) && (this.fox.XAdESProcessor != null)) {
				SBXMLAdESIntf.TElXAdESProcessor x = this.fox.XAdESProcessor;
				this.fox.XAdESProcessor = null;
				object disposable = x;
				pW.e(ref disposable);
				x = (SBXMLAdESIntf.TElXAdESProcessor)disposable;
			}

			base.ag();
		}

		protected override void yk() {
			XAdESSigner me = this;
			base.yk();

			me.InitializeValues();
		}

		/// <summary>
		/// The cast fails with InvalidCastException if ene holds anything other than a Dgg.
		/// </summary>
		public Dgg GetSigner() => (Dgg)this.ene;

		public XAdESSigner(object owner, object engine) : base(owner, engine) {
			XAdESSigner me = this;

			// ejx is the prefix of the hook names passed to k in aB and dd.
			this.ejx = "XAdESSigner";
			me.InitializeValues();
		}

		public override void ys() => base.ys();
		[pf("Open")]
		public void DoSignerOpen() {
			XAdESSigner me = this;
			me.N();
		}

		[pf("Close")]
		public void DoSignerClose(bool kept_open) {
			XAdESSigner me = this;
			me.J(kept_open);
		}

		[pf("Timestamp")]
		public void Timestamp(string ReferenceID, int Flags) {
			XAdESSigner me = this;
			if (pW.J(this.emm)) {
				pW.R(1048578, "No timestamp server specified");
			}
			this.ekd = pW.ar();
			try {
				this.fbx = false;
				me.N();
				try {
					// The reference ID passes through cT.yv before the lookup in ena.
					int i = this.ena.A(cT.yv(ReferenceID));
					if (i < 0) {
						cT.m();
					}
					if ((i < 0) || (i >= this.fop.Count)) {
						pW.i("Failed to load signature data");
					}
					// During the operation enf holds the chosen signature's options instead of the
					// component-wide ene.
					this.enf = this.ena.i(i);
					Dgg options = ((DgB)this.ena).dh(i);
					SBXMLSig.TElXMLVerifier verifier = this.fop[i] as SBXMLSig.TElXMLVerifier;
					SBXMLAdESIntf.TElXAdESVerifier signature = verifier.XAdESProcessor;
					// Continues only for a XAdES verifier on a signature whose stored level passes
					// cT.yg; the two failures carry different codes and messages.
					if (signature == null) {
						pW.i("Unsupported signature type");
					}
					if (!cT.yg(options.y)) {
						pW.R(1048579, "The signature is not a XAdES signature");
					}
					me.L(signature);
					me.L(signature, (DDY)options, Flags);
					// The extra DgV step for index i runs only when fbz is greater than 1.
					if (this.fbz > 1) {
						((DgV)me).L(i);
					}
				} finally {
					me.J(this.fbx);
					this.enf = this.ene;
				}
			} catch (pT) {
				throw;
			} catch (Exception e) {
				lm.b(e, "Operation failed");
			}
		}

		[pf("Upgrade")]
		public void Upgrade(string ReferenceID, int Flags) {
			XAdESSigner me = this;
			this.ekd = pW.ar();
			try {
				this.fbx = false;
				me.N();
				try {
					int i = this.ena.A(cT.yv(ReferenceID));
					if (i < 0) {
						cT.m();
					}
					if ((i < 0) || (i >= this.fop.Count)) {
						pW.i("Failed to load signature data");
					}
					this.enf = this.ena.i(i);
					Dgg options = ((DgB)this.ena).dh(i);
					SBXMLSig.TElXMLVerifier verifier = this.fop[i] as SBXMLSig.TElXMLVerifier;
					SBXMLAdESIntf.TElXAdESVerifier signature = verifier.XAdESProcessor;
					if (signature == null) {
						pW.i("Unsupported signature type");
					}
					if (!cT.yg(options.y)) {
						pW.R(1048579, "The signature is not a XAdES signature");
					}
					me.L(signature);
					((cm)me).V();
					try {
						me.Q(signature, (DDY)options, Flags);
					} finally {
						((cm)me).m();
					}
					if (this.fbz > 1) {
						((DgV)me).L(i);
					}
				} finally {
					me.J(this.fbx);
					this.enf = this.ene;
				}
			} catch (pT) {
				throw;
			} catch (Exception e) {
				lm.b(e, "Operation failed");
			}
		}

		public override pu.wy yn() => XAdESSigner.TypeInfo.Instance;
		/// <summary>
		/// The single shared Instance is created in the static constructor; W creates a new
		/// XAdESSigner for a given owner and engine.
		/// </summary>
		public class TypeInfo : DgS.aR {
			internal static readonly XAdESSigner.TypeInfo Instance;
			public TypeInfo() {
			}

			public override Type yZ() => typeof(XAdESSigner);
			static TypeInfo() {
				Instance = new XAdESSigner.TypeInfo();
			}

			public override object W(object owner, object engine) => new XAdESSigner(owner, engine);
		}

		#region Private methods

		/// <summary>
		/// Continues only for an enabled XAdES processor, and adds a counter-signature container
		/// through it. Only when fcf and fox.References are both empty does it add one reference to
		/// the signed SignatureValue element. That reference reuses the element's existing Id when
		/// DXz.u finds one.
		/// </summary>
		private SBXMLCore.TElXMLDOMElement FindAdESSessionInfo(Dgg options, SBXMLSig.TElXMLVerifier verifier, SBXMLAdESIntf.TElXAdESVerifier processor) {
			if ((processor == null) || !processor.IsEnabled) {
				pW.R(1048579, "The signature is not a XAdES signature");
			}
			SBXMLCore.TElXMLDOMElement result = processor.AddCounterSignatureContainer(null);
			if ((this.fcf.Count == 0) && (this.fox.References.Count == 0)) {
				String id = DXz.u(verifier.Signature.SignatureValue.XMLElement, this.fon, this.foo);
				if (string.IsNullOrEmpty(id)) {
					// A missing Id is taken from options.Q(), after which options.dU("") is
					// called. Without Q the Id is "SignatureValue-" plus pW.Wb of a random value
					// bounded by 2147483647. Either Id is then written onto the element.
					if (!pW.J(options.Q())) {
						id = options.Q();
						options.dU("");
					} else {
						id = string.Concat("SignatureValue-", pW.Wb(SBRandom.__Global.SBRndGenerate(2147483647u)));
					}
					DXz.u(verifier.Signature.SignatureValue.XMLElement, id, this.fon, this.foo);
				}
				SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
				this.fox.References.Add(reference);
				// URI and URINode both point at the same SignatureValue element; for id "sv1" the
				// URI is "#sv1".
				reference.URI = "#" + id;
				reference.URINode = verifier.Signature.SignatureValue.XMLElement;
			}
			return result;
		}

		#endregion
	}

	#endregion
}

namespace taltalin {
	using System;
	using System.Security.Cryptography;
	using System.Windows.Forms;
	using System.Collections;
	using System.Reflection;
	using System.Drawing.Design;
	using System.ComponentModel;

	#region ArchiveTypeEnum

	/// <summary>
	/// These marker classes have no members; only the pQ attribute with their name sets them apart.
	/// </summary>
	[pQ("ArchiveTypeEnum")]
	public class ArchiveTypeEnum {
		public ArchiveTypeEnum() {
		}
	}

	#endregion

	#region FileDataSource

	[pQ("FileDataSource")]
	public class FileDataSource {
		public FileDataSource() {
		}
	}

	#endregion

	#region ArchiveActionType

	[pQ("ArchiveActionType")]
	public class ArchiveActionType {
		public ArchiveActionType() {
		}
	}

	#endregion

	#region ArchiveEncryptionType

	[pQ("ArchiveEncryptionType")]
	public class ArchiveEncryptionType {
		public ArchiveEncryptionType() {
		}
	}

	#endregion

	#region ArchiveUserAction

	[pQ("ArchiveUserAction")]
	public class ArchiveUserAction {
		public ArchiveUserAction() {
		}
	}

	#endregion

	#region FormatManager

	public class FormatManager {
		#region SymmetricKeyData

		/// <summary>
		/// Each name is compared case-insensitively, first against pW.WD of the code and then
		/// against literal aliases, and the first match wins. "3des", "3DES168" and "3DES" all give
		/// 26115. Null or unmatched names give 65535.
		/// </summary>
		public static uint GetSymmetricKeyAlgorithmByName(string Name) {
			if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26113), true) || SBStrUtils.__Global.StringEquals(Name, "DES", true)) {
				return 26113;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26115), true) || SBStrUtils.__Global.StringEquals(Name, "3DES168", true) || SBStrUtils.__Global.StringEquals(Name, "3DES", true)) {
				return 26115;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26121), true) || SBStrUtils.__Global.StringEquals(Name, "3DES112", true)) {
				return 26121;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26126), true) || SBStrUtils.__Global.StringEquals(Name, "AES128", true)) {
				return 26126;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26127), true) || SBStrUtils.__Global.StringEquals(Name, "AES192", true)) {
				return 26127;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26128), true) || SBStrUtils.__Global.StringEquals(Name, "AES256", true)) {
				return 26128;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26370), true) || SBStrUtils.__Global.StringEquals(Name, "RC2", true)) {
				return 26370;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26400), true) || SBStrUtils.__Global.StringEquals(Name, "BLOWFISH", true)) {
				return 26400;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26401), true) || SBStrUtils.__Global.StringEquals(Name, "TWOFISH", true)) {
				return 26401;
			} else if (SBStrUtils.__Global.StringEquals(Name, pW.WD(26625), true) || SBStrUtils.__Global.StringEquals(Name, "RC4", true)) {
				return 26625;
			} else {
				return 65535;
			}
		}

		/// <summary>
		/// Maps codes back to display names. 26114 and 26370 both give "RC2", so "RC2" → 26370 →
		/// "RC2" round-trips. Codes outside the table give "Unknown".
		/// </summary>
		public static string GetSymmetricKeyAlgorithmName(uint Usage) {
			switch (Usage) {
				case 26113:
					return "DES";
				case 26114:
					return "RC2";
				case 26115:
					return "3DES";
				case 26121:
					return "3DES112";
				case 26126:
					return "AES128";
				case 26127:
					return "AES192";
				case 26128:
					return "AES256";
				case 26370:
					return "RC2";
				case 26400:
					return "BLOWFISH";
				case 26401:
					return "TWOFISH";
				case 26625:
					return "RC4";
				default:
					return "Unknown";
			}
		}

		/// <summary>
		/// Lengths are in bits for the same codes, for example 26128 → 256 and 26115 → 192. Unknown
		/// codes give 0.
		/// </summary>
		public static uint GetSymmetricKeyLength(uint Usage) {
			switch (Usage) {
				case 26113:
					return 64;
				case 26114:
					return 64;
				case 26115:
					return 192;
				case 26121:
					return 128;
				case 26126:
					return 128;
				case 26127:
					return 192;
				case 26128:
					return 256;
				case 26370:
					return 64;
				case 26400:
					return 128;
				case 26401:
					return 128;
				case 26625:
					return 64;
				default:
					return 0;
			}
		}

		#endregion

		#region HashFunctions

		/// <summary>
		/// Reverse true gives 0 and false gives 1.
		/// </summary>
		public static int HashFunctionToSignAlgorithm(bool Reverse) {
			if (Reverse) {
				return 0;
			} else {
				return 1;
			}
		}

		#endregion

		#region AsymmetricKeyAlgorithms

		/// <summary>
		/// All four KeyAlgorithmTo* methods use the same table: 0 → 4097, 2 → 4099, 3 → 4100, and
		/// every other value, including 1, → 4098.
		/// </summary>
		public static int KeyAlgorithmToSignAlgorithm(int Algorithm) {
			switch (Algorithm) {
				case 0:
					return 4097;
				case 2:
					return 4099;
				case 3:
					return 4100;
				default:
					return 4098;
			}
		}

		public static int KeyAlgorithmToVerifyAlgorithm(int Algorithm) {
			switch (Algorithm) {
				case 0:
					return 4097;
				case 2:
					return 4099;
				case 3:
					return 4100;
				default:
					return 4098;
			}
		}

		public static int KeyAlgorithmToEncryptAlgorithm(int Algorithm) {
			switch (Algorithm) {
				case 0:
					return 4097;
				case 2:
					return 4099;
				case 3:
					return 4100;
				default:
					return 4098;
			}
		}

		public static int KeyAlgorithmToDecryptAlgorithm(int Algorithm) {
			switch (Algorithm) {
				case 0:
					return 4097;
				case 2:
					return 4099;
				case 3:
					return 4100;
				default:
					return 4098;
			}
		}

		#endregion

		public FormatManager() {
		}
	}

	#endregion

	#region ArchiveData

	[pI("ArchivedFileList", "ArchivedFile")]
	public class ArchiveData : pm, System.Collections.IList {
		/// <summary>
		/// EntryFlag is copied onto each inserted entry's I. ChecksDisabled skips the name and
		/// deletion checks. Loading skips those checks and also the owner assignment in rj.
		/// </summary>
		protected internal bool EntryFlag;
		protected internal bool ChecksDisabled;
		protected internal bool Loading;

		// Helper method that removes all files located inside the given folder
		// from the internal collection.
		protected internal void RemoveFolderContents(DfE R) {
			ArchiveData me = this;
			// The trailing backslash is normalized and added to the folder name before the prefix
			// test, so a folder "docs" does not match "docs2". Each match calls J on the entry. If
			// that entry's flu is false, i steps back by one so the increment revisits the same
			// index; otherwise the scan moves on.
			if (R.Dk()) {
				for (int i = 0; i < me.x(); i++) {
					if (SBStrUtils.__Global.StringStartsWith(me.GetItem(i).DX(), SBStrUtils.__Global.ZipPathNormalizeSlashes(R.DX() + @"\"))) {
						int start = i;
						if (!me.GetItem(i).flu) {
							start -= 1;
						}
						me.GetItem(i).J();
						i = start;
					}
				}
			}
		}

		/// <summary>
		/// Unless checks are off or loading is on, one entry with flu set is enough to reach pW.R
		/// with "Cannot delete file in archive".
		/// </summary>
		protected internal override void dp() {
			ArchiveData me = this;
			if (this.ChecksDisabled || this.Loading) {
				return;
			}

			for (int i = 0; i <= me.x() - 1; i++) {
				if (me.GetItem(i).flu) {
					pW.R(40894470, "Cannot delete file in archive");
				}
			}
		}

		protected internal override void yv(object Value) {
			ArchiveData me = this;
			if (this.ChecksDisabled || this.Loading) {
				return;
			}

			for (int i = 0; i <= me.x() - 1; i++) {
				// The name comparison ignores case, so "A.txt" clashes with "a.TXT".
				if (SBStrUtils.__Global.StringEquals((Value as DfE).DX(), me.GetItem(i).DX(), true)) {
					pW.R(40894471, "The archive already contains file with this name");
				}
			}
		}

		/// <summary>
		/// Runs even with ChecksDisabled and is skipped only while Loading. Each inserted DfE gets
		/// this list as g and the current EntryFlag as I.
		/// </summary>
		protected internal override void rj(int index, object Value) {
			ArchiveData me = this;
			if (this.Loading) {
				return;
			}

			if (Value is DfE) {
				(Value as DfE).g = me;
				(Value as DfE).I = EntryFlag;
			}
		}

		protected internal override void yq(object Value) {
			ArchiveData me = this;
			if (this.ChecksDisabled || this.Loading) {
				return;
			}

			// Removing a folder entry without flu also runs RemoveFolderContents for the entries
			// under it.
			if ((Value is DfE) && (Value as DfE).flu) {
				pW.R(40894470, "Cannot delete file in archive");
			}
			if (Value is DfE) {
				me.RemoveFolderContents(Value as DfE);
			}
		}

		protected internal override void yl(int index) {
			ArchiveData me = this;
			if (this.ChecksDisabled || this.Loading) {
				return;
			}

			// Same rule as the remove-by-value hook, applied by index.
			if (me.GetItem(index).flu) {
				pW.R(40894470, "Cannot delete file in archive");
			}
			me.RemoveFolderContents(me.GetItem(index));
		}

		/// <summary>
		/// These factories give the collection framework new list and entry objects of the
		/// archive's own types.
		/// </summary>
		public override pm yM() => new ArchiveData();

		public override pn yW() => new DfE();

		public DfE GetItem(int index) {
			ArchiveData me = this;
			return (DfE)me.P(index);
		}

		public ArchiveData() {
			this.ChecksDisabled = false;
			this.Loading = false;
			EntryFlag = false;
		}

		public override void ys() => base.ys();

		/// <summary>
		/// Any source other than ArchiveData goes to pW.ah before the base copy is reached.
		/// </summary>
		public override void rM(pm source) {
			if (!(source is ArchiveData)) {
				pW.ah();
			}
			base.rM(source);
		}

		/// <summary>
		/// While Loading is true, every check and the owner assignment are skipped.
		/// </summary>
		public void SetLoading(bool value) => this.Loading = value;
	}
	#endregion
}
