/*
 * Implements an ASiC signature verifier on top of the mBF base, plus a helper that converts level
 * codes and option flags. Verify and signature removal each take one of two paths, chosen by fqc.
 * One path works on a container that is already open. The other loads from the source, runs the
 * base processing steps, saves when signatures are removed, and then closes. After verification, Q
 * extracts archive entries according to fExtractionMode. mBA maps level codes in both directions,
 * and it parses or formats a comma-separated option string as bit flags.
 */
using System;
using SBArrayUtils;
using System.IO;
using SBUtils;
using SBArchive;
using SBCertificateValidatorsUI;
using SBSessionPool;
using SBRTFUtils;
using SBMessages;
using SBCustomCertStorage;
using SBDateTime;
using SBSimpleBitmap;
using SBHTTPS;
using SBASN1Tree;
using SBSHA;
using SBHashFunction;
using SBCAdES;
using SBASN1;
using SBCMSUtils;
using SBHashedMessages;
using SBCryptoProvider;
using SBEmbeddedCMSCore;
using SBRevocationCommon;
using SBCustomCrypto;
using SBCertificateValidator;
using SBCompoundDoc;
using SBPublicKeyCrypto;
using SBCertTemplates;
using SBAuthorities;
using SBCMSCore;
using SBASN1Parser;
using SBProgress;
using SBBlockCipher;
using SBVCalendar;
using SBSWIFORE;
using SBHash;
using SBX509;
using SBVCalendarUtils;
using SBMIMEUtils;
using SBAlgorithmIdentifier;
using SBCertValidation;
using SBXAdES;
using SBDSTU4145;
using SBSMIMECore;
using SBPDF;
using SBWinCertStorage;
using ZLibCommon;
using SBX509Extensions;
using SBPKCS12;
using SBSessionPoolPDF;
using SBTSPPDF;
using SBRijndael;
using SBCertValidationInternals;
using SBConstants;
using SBJSONRef;
using SBRandom;
using SBDateTimeUtils;
using SBSessionPOP3;
using SBConverter;
using SBMIME;
using SBWebUtils;
using SBXMLTransform;
using SBCAdESUtils;
using SBTSP;
using SBPEM;
using SBTomcrypt;
using SBHashUtils;
using SBStrUtils;
using SBClientSocket;
using SBASiC;
using SBDigestedData;
using SBHMAC;
using SBRIPEMD;
using SBCBT;
using SBPublicKeyCryptoUtils;
using SBXMLUtils;
using SBOCSPClient;
using SBCertificateManager;
using SBASiCContainer;
using SBEmbeddedCMS;
using SBTMTPUtils;
using SBSessionPoolOCSP;
using SBAuthoritiesUI;
using SBASN1Objects;
using SBKeyedMessages;
using SBXMLEnc;
using SBECKeyExchange;
using SBASN1Tag;
using SBXades;
using SBCTL;
using SBCertValidationInternalsUtils;
using SBMD;
using SBMessageDigest;
using SBXMLEncUtils;
using SBCTLUI;
using SBDSA;
using SBTSPUtils;
using SBSessionPOP3Seeker;
using SBSessionPoolLDAP;
using SBASN1Template;
using SBCertTemplatesUtils;
using SBWebSocket;
using SBX520Attributes;
using SBHTTPClient;
using ZLibConstants;
using SBTripleDES;
using SBAEAD;
using SBOCSP;
using SBStatusAndPolicy;
using SBXMLEncKeyInfo;
using SBStringList;
using SBRC4;
using SBDigest;
using SBCert;
using SBCustomStorage;
using SBInetUtils;
using SBRSA;
using SBExternalStorage;
using SBECIES;
using SBPKIXTypes;
using SBTSPClient;
using SBMisc;
using SBCrypto;
using SBEnrollTransport;
using SBXADESValidator;
using SBXMLSecurityTokenReference;
using SBNPKIUtils;
using SBASN1Stream;
using SBSignedData;
using SBStorageUtils;
using SBEncryptedData;
using SBFilter;
using SBZIP;
using SBHashUtilsInternals;
using SBCertValidationInternalsUtilsLite;
using SBCertValidationInternalsLite;
using SBTMTP;
using SBASN1Coder;
using SBPointerUtils;
using SBUtilsCore;
using SBPDFCustomSecurityHndl;
using SBX509Ext;
using SBSignedMessages;
using SBEnrollProviders;
using SBASiCContainerNET;
using SBEnrollTransports;
using SBDatabaseStorage;
using SBTSPInternals;
using SBConstantsNET;
using SBEncryptionEngine;
using SBStatusAndPolicyUtils;
using SBCertValidationStrings;
using SBCryptoProv;
using SBXMLSingleMessage;
using SBHMACUtils;
using SBXMLSign;
using SBXMLSingleMessageMetadata;
using SBBlockCipherUtils;
using SBTruststoreProvider;
using SBPublicKeyCryptoThreadPool;
using SBCBORTree;
using SBCMSThreadPool;
using SBCertValidatorUtils;
using SBEmbeddedCMSReceipts;
using SBUtilities;
using SBTLS;
using SBCrypto2;
using SBPDFCore;
using SBPointerUtilsThreadLocal;
using TlsSBEx;
using SBXAdESUtils;
using SBXAdESThreadPool;
using SBCAdESThreadPool;
using SBPointer;
using SBUtilsSecureMem;
using SBHashThreadPool;
#pragma warning disable 0219

namespace sbx220x
{
	/// <summary>
	/// Verifier component. It creates its container with extraction event handlers attached, and it
	/// selects which entries to extract after verification.
	/// </summary>
	[EA("ASiCVerifier", 8194, "")]
	public class mBB : mBF
	{
		/// <summary>
		/// Extraction selector, from 0 to 3. Zero means nothing is extracted. The constructor sets
		/// it to 0, and C only accepts values 0 to 3.
		/// </summary>
		protected int fExtractionMode;
		protected string fStringValue;

		/// <summary>
		/// Builds the container through the base class, then hooks the extraction start and finish
		/// events to X and p before returning it.
		/// </summary>
		protected override SBASiCContainer.TElASiCContainer Ok()
		{
			SBASiCContainer.TElASiCContainer va;
			va = base.Ok();
			va.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(X);
			va.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(p);
			return va;
		}

		protected override void OH()
		{
		}

		protected void Q()
		{
			if ((fExtractionMode != 0))
			{
				SBStringList.TElStringList signedFiles;
				SBStringList.TElStringList validSignedFiles;
				signedFiles = new SBStringList.TElStringList();
				validSignedFiles = new SBStringList.TElStringList();
				// t stays false during the scan, and the finally block sets it back to true even
				// if extraction throws.
				t = false;
				try
				{
					int lastSignature;
					int signatureIndex;
					int lastFile;
					int fileIndex;
					int lastEntry;
					int entryIndex;
					// Follows a counted-loop pattern: when the count is zero, the loop is skipped.
					// Otherwise the bound is raised to the count, and the do-while stops when the
					// index reaches it.
					lastSignature = (base.N().get_Count() - 1);
					signatureIndex = 0;
					if ((signatureIndex <= lastSignature))
					{
						lastSignature++;
						do
						{
							var signature = base.N().e(signatureIndex);
							lastFile = (signature.fpx.Count - 1);
							fileIndex = 0;
							if ((fileIndex <= lastFile))
							{
								lastFile++;
								do
								{
									if ((signedFiles.IndexOf(signature.fpx[fileIndex]) < 0))
									{
										signedFiles.Add(signature.fpx[fileIndex]);
										if ((((PF)signature).I == 0))
											validSignedFiles.Add(signature.fpx[fileIndex]);
									}
									fileIndex++;
								}
								while (!(fileIndex == lastFile));
							}
							signatureIndex++;
						}
						while (!(signatureIndex == lastSignature));
					}
					lastEntry = (fpz.Directory.EntriesCount - 1);
					entryIndex = 0;
					if ((entryIndex <= lastEntry))
					{
						lastEntry++;
						do
						{
							SBArcZip.TElZipArchiveDirectoryEntry va;
							bool rm;
							va = fpz.Directory[entryIndex];
							// Directories and the "mimetype" entry are never extracted, whatever
							// the mode.
							rm = (!(va.IsDirectory) && !(SBStrUtils.__Global.StringEquals((va.FileName), ("mimetype"))));
							if (rm)
								if ((((fExtractionMode == 1) || (((fExtractionMode == 2) && (signedFiles.IndexOf(va.FileName) >= 0))) || (((fExtractionMode == 3) && (validSignedFiles.IndexOf(va.FileName) >= 0))))))
									fpz.Extract(va, fqb);
							entryIndex++;
						}
						while (!(entryIndex == lastEntry));
					}
				}
				finally
				{
					object listObject;
					t = true;
					listObject = signedFiles;
					// Each list is passed to zQ.T by reference, and the returned object is stored
					// back into the list variable.
					zQ.T(ref listObject);
					signedFiles = (SBStringList.TElStringList)(listObject);
					listObject = validSignedFiles;
					zQ.T(ref listObject);
					validSignedFiles = (SBStringList.TElStringList)(listObject);
				}
			}
		}

		/// <summary>
		/// Returns the current extraction mode, from 0 to 3. Any other stored value is reported as
		/// 0.
		/// </summary>
		public int N()
		{
			switch ((fExtractionMode))
			{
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

		/// <summary>
		/// Stores mode values 0 to 3. Any other value is reported through zQ.o and leaves the
		/// current mode unchanged.
		/// </summary>
		public void C([EX("ASiCExtractionMode")] int k)
		{
			switch ((k))
			{
				case 1:
					fExtractionMode = 1;
					break;
				case 2:
					fExtractionMode = 2;
					break;
				case 3:
					fExtractionMode = 3;
					break;
				case 0:
					fExtractionMode = 0;
					break;
				default:
					zQ.o(16777220, ("Unsupported extraction mode"));
					break;
			}
		}

		/// <summary>
		/// Instantiates a new TElASiCVerifier class.
		/// </summary>
		public mBB(object k, object s): base(k, s)
		{
			// The owner is kept in eci only when it is an mBu.
			if ((k is mBu))
				eci = (mBu)(k);
			// Defaults: eet is true, so RemoveSignatureFromSource calls S. The extraction mode
			// starts at 0, so nothing is extracted.
			ecj = "ASiCVerifier";
			eet = true;
			fExtractionMode = 0;
			fStringValue = "";
			fqd = true;
		}

		public override void Es()
		{
			base.Es();
		}

		[EC("Verify")]
		public void v()
		{
			// fqc selects between working on the opened container and loading from the source.
			if ((fqc))
				VerifyOpened();
			else
				VerifyFromSource();
		}

		public void N(int k)
		{
			if ((fqc))
				RemoveSignatureOpened(k);
			else
				RemoveSignatureFromSource(k);
		}

		public override zm.pZ Eb()
		{
			return mBB.xi.v;
		}

		void VerifyOpened()
		{
			if ((!(fqc)))
				zQ.o(1048579, ("The document is not opened"));
			// Clears ees before any work. When signatures exist, S runs, and efc is set from the
			// last entry of efa.
			ees = false;
			if ((efa.get_Count() > 0))
			{
				S();
				efc = efa.C(efa.get_Count() - 1);
			}
			Q();
		}

		void VerifyFromSource()
		{
			try
			{
				// The step order matters. e, base.Q and a must complete before efa is inspected,
				// and Q extracts only after S has run.
				ecp = zQ.g();
				ees = false;
				base.v();
				try
				{
					e();
					base.Q();
					a();
					if ((efa.get_Count() > 0))
					{
						S();
						efc = efa.C(efa.get_Count() - 1);
					}
					Q();
				}
				finally
				{
					// Runs even on failure. Verification passes false to o, while
					// RemoveSignatureFromSource passes true.
					u();
					o(false);
				}
			}
			catch (System.Exception vq)
			{
				// Any failure clears ees and is passed to mvn.Vg.
				ees = false;
				mvn.Vg(vq);
			}
		}

		void RemoveSignatureOpened(int k)
		{
			if ((!(fqc)))
				zQ.o(1048579, ("The document is not opened"));
			// Example with two signatures: k = 2 fails the bounds check, k = 1 removes one
			// signature through B, and any negative k removes them all.
			if ((efa.get_Count() == 0))
				zQ.o(16777224, ("The document is not signed"));
			if ((((k >= 0) && (efa.get_Count() <= k))))
				zQ.o(1048577, ("Index out of bounds"));
			try
			{
				if ((k >= 0))
					B(k);
				else
				{
					// Deletes the signatures from the archive, then clears both efa and efd so
					// they match the archive.
					fpz.DeleteAllSignatures();
					efa.Clear();
					efd.Clear();
				}
			}
			catch (zW)
			{
				// zW exceptions propagate unchanged, and every other exception goes through
				// mvn.Vg.
				throw;
			}
			catch (System.Exception vr)
			{
				mvn.Vg(vr);
			}
		}

		void RemoveSignatureFromSource(int k)
		{
			try
			{
				ecp = zQ.g();
				ees = false;
				base.v();
				try
				{
					e();
					base.Q();
					// S runs here only when eet is set. In the constructor, eet starts as true.
					if ((((eet) && (efa.get_Count() > 0))))
						S();
					a();
					Q();
					// These checks happen after loading, because efa is only filled by the steps
					// above.
					if ((efa.get_Count() == 0))
						zQ.o(16777224, ("The document is not signed"));
					if ((((k >= 0) && (efa.get_Count() <= k))))
						zQ.o(1048577, ("Index out of bounds"));
					if ((k >= 0))
						B(k);
					else
						fpz.DeleteAllSignatures();
					// Passes the modified container to L with true after the removal.
					L(fpz, true);
				}
				finally
				{
					u();
					o(true);
				}
			}
			catch (System.Exception vs)
			{
				ees = false;
				mvn.Vg(vs);
			}
		}

		/// <summary>
		/// Factory for mBB. It has a single shared instance v, created in the static constructor
		/// and returned by Eb. yW builds a new verifier from the same two arguments.
		/// </summary>
		public class xi : mBF.xO
		{
			static internal readonly mBB.xi v;

			public xi()
			{
			}

			public override System.Type Ef()
			{
				return (typeof(mBB));
			}

			static xi()
			{
				v = new mBB.xi();
			}

			public override object yW(object k, object s)
			{
				return new mBB(k, s);
			}
		}
	}

	internal sealed class mBA
	{
		/// <summary>
		/// Maps one set of level codes to another. Several inputs share an output: 5 and 6 give 6,
		/// 7 and 8 give 7, 17 and 18 give 13, and 19 and 20 give 15. Unknown inputs are reported
		/// through zQ.o, and the method then returns 0.
		/// </summary>
		public static int v(int k)
		{
			switch ((k))
			{
				case 1:
					return 2;
				case 2:
					return 3;
				case 3:
					return 4;
				case 4:
					return 5;
				case 5:
				case 6:
					return 6;
				case 7:
				case 8:
					return 7;
				case 13:
					return 9;
				case 14:
					return 10;
				case 15:
					return 11;
				case 16:
					return 12;
				case 17:
				case 18:
					return 13;
				case 19:
				case 20:
					return 15;
				case 22:
					return 8;
				case 21:
					return 16;
				default:
					zQ.o(16777217, ("Unsupported level"));
					break;
			}
			return 0;
		}

		/// <summary>
		/// Partial reverse of v, except that unknown inputs return 0 with no error. A round trip
		/// can change the value. For example, v(6) is 6, and e(6) is 5.
		/// </summary>
		public static int e(short k)
		{
			switch ((k))
			{
				case 2:
					return 1;
				case 3:
					return 2;
				case 4:
					return 3;
				case 5:
					return 4;
				case 6:
					return 5;
				case 7:
					return 7;
				case 8:
					return 22;
				case 9:
					return 13;
				case 10:
					return 14;
				case 11:
					return 15;
				case 12:
					return 16;
				case 13:
					return 17;
				case 15:
					return 19;
				case 16:
					return 21;
			}
			return 0;
		}

		/// <summary>
		/// Parses a comma-separated list into bits. "usep7mextensionforextendedcades" sets 1 and
		/// "encodeiri" sets 2, compared without case. For example, "EncodeIRI,
		/// UseP7MExtensionForExtendedCAdES" gives 3.
		/// </summary>
		public static int Q(string k)
		{
			string remaining;
			int result;
			remaining = zQ.Io(zQ.h(k));
			// An empty input or "none" in any case yields 0.
			if (((zQ.C(remaining)) || (SBStrUtils.__Global.StringEquals((remaining), ("none"), true))))
			{
				result = 0;
				return result;
			}
			result = 0;
			while (!(zQ.C(remaining)))
			{
				string item;
				int commaPos;
				commaPos = zQ.MM(remaining, (","));
				// A comma splits off the item before it, and the rest continues the loop. Without
				// a comma, the whole remainder is the last item.
				if ((commaPos >= zQ.C()))
				{
					item = zQ.h(zQ.g(remaining, zQ.C(), commaPos - zQ.C()));
					remaining = zQ.h(zQ.Mj(remaining, commaPos + 1));
				}
				else
				{
					item = remaining;
					remaining = "";
				}
				if (SBStrUtils.__Global.StringEquals((item), ("usep7mextensionforextendedcades"), true))
					result |= 0x1;
				else
					if (SBStrUtils.__Global.StringEquals((item), ("encodeiri"), true))
						result |= 0x2;
					else
						throw new zW(1048580, ("Invalid value"));
			}
			return result;
		}

		/// <summary>
		/// Formats bits 1 and 2 as names joined by a comma. Other bits are ignored, and 0 gives an
		/// empty string. For example, 3 gives "UseP7MExtensionForExtendedCAdES,EncodeIRI", which Q
		/// parses back to 3.
		/// </summary>
		public static string S(int k)
		{
			string result;
			result = "";
			if (((1 & k) > 0))
				result = ("UseP7MExtensionForExtendedCAdES");
			if (((2 & k) > 0))
			{
				if ((!(zQ.C(result))))
					result += (",");
				result += ("EncodeIRI");
			}
			return result;
		}
	}
}
