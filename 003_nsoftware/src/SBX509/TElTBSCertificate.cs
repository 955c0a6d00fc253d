// Written from its callers (ParseTbsCertificate, LoadSubjectPublicKeyInfo, SaveKeyToBufferPEM in this unit): the to-be-signed
// part of a certificate, its subject public key info and the certificate/key file format enums are absent from the first
// commit. Only the members those callers use.
using System;

namespace SBX509
{
	/// <summary>
	/// Certificate file formats, numbered as the unit's cf* constants and LoadFromBufferAuto's switch.
	/// </summary>
	public enum TSBCertFileFormat
	{
		cffUnknown = 0,
		cffBinaryDER = 1,
		cffBase64 = 2,
		cffBinaryPFX = 3,
		cffOldBase64 = 4,
	}

	/// <summary>
	/// Key file formats, numbered as the unit's kff* constants and LoadKeyFromBufferAuto's switch.
	/// </summary>
	public enum TSBKeyFileFormat
	{
		kffUnknown = 0,
		kffBinaryDER = 1,
		kffBase64 = 2,
		kffBinaryPFX = 3,
		kffBinaryPVK = 4,
		kffNET = 5,
		kffBinaryPKCS8 = 6,
	}

	/// <summary>
	/// The SubjectPublicKeyInfo of a loaded certificate: its algorithm identifier, the whole encoded structure and the BIT
	/// STRING content (the leading unused-bits octet included).
	/// </summary>
	public class TElSubjectPublicKeyInfo
	{
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FAlgorithm;
		protected internal byte[] FFullData;
		protected internal byte[] FRawData;

		public void Clear()
		{
			if (SBUtils.__Global.IsAlive(FAlgorithm))
			{
				object tempObj = FAlgorithm;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObj;
			}
			SBUtils.__Global.ReleaseArray(ref FFullData);
			SBUtils.__Global.ReleaseArray(ref FRawData);
		}

		/// <summary>
		/// The SB_CERT_ALGORITHM_* code of the key algorithm: the identifier's algorithm, or 65535 when no identifier was read.
		/// </summary>
		public int PublicKeyAlgorithm
		{
			get
			{
				if (!SBUtils.__Global.IsAlive(FAlgorithm))
				{
					return 65535;
				}
				return FAlgorithm.Algorithm;
			}
		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier Algorithm
		{
			get { return FAlgorithm; }
		}

		public byte[] FullData
		{
			get { return FFullData; }
		}

		public byte[] RawData
		{
			get { return FRawData; }
		}
	}

	/// <summary>
	/// The TBSCertificate fields a loaded certificate keeps (the names are in the certificate's RDN objects, the extensions in
	/// its extension container).
	/// </summary>
	public class TElTBSCertificate
	{
		protected internal byte FVersion;
		protected internal byte[] FSerialNumber;
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureIdentifier;
		protected internal TValidity FValidity;
		protected internal byte[] FIssuerUniqueID;
		protected internal byte[] FSubjectUniqueID;
		protected internal TElSubjectPublicKeyInfo FSubjectPublicKeyInfo = new TElSubjectPublicKeyInfo();

		public void Clear()
		{
			FVersion = 0;
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			if (SBUtils.__Global.IsAlive(FSignatureIdentifier))
			{
				object tempObj = FSignatureIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FSignatureIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObj;
			}
			FValidity.NotBefore = SBDateUtils.__Global.EmptyDateTime();
			FValidity.NotAfter = SBDateUtils.__Global.EmptyDateTime();
			SBUtils.__Global.ReleaseArray(ref FIssuerUniqueID);
			SBUtils.__Global.ReleaseArray(ref FSubjectUniqueID);
			FSubjectPublicKeyInfo.Clear();
		}
	}
}
