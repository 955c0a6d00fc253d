/*
 * Builds key-exchange shares. EccKeyShare does elliptic-curve Diffie-Hellman, MlKemKeyShare does
 * ML-KEM encapsulation, and HybridKeyShare joins one of each into a single share and a single
 * secret. The calls run in a set order: a group id fixes the curve or parameter set, then key
 * pairs are generated, then peer bytes are imported, and the shared secret is read last. The
 * ML-KEM side's role depends on whether it holds a private key. With one, it sends its public key
 * and decapsulates the peer's ciphertext; without one, it encapsulates to the peer's public key.
 * Cryptographic failures surface as MailException.
 */
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using IPWorks.KeyChecks;

namespace KerberosClient
{
	/// <summary>
	/// _peerKey also carries the chosen curve, so SetNamedCurve or SetTlsGroup must run before
	/// GenerateKeyPair, which reads _peerKey.Curve.
	/// </summary>
	class EccKeyShare : ExchangeParameters
	{
		/// <summary>
		/// Raw keys are sent as their stored bytes; other keys are encoded with
		/// EncodePublicKey(false).
		/// </summary>
		public override byte[] ExportPublicKey()
		{
			if (_localKey.IsRawKey())
			{
				return _localKey.RawKey;
			}
			return _localKey.EncodePublicKey(false);
		}

		public override byte[] GetKeyShare()
		{
			return ExportPublicKey();
		}

		public override void OnHandshakeStart(AsnInteger value)
		{
		}

		public override void OnHandshakeEnd(AsnInteger value)
		{
		}

		public override void Reset()
		{
		}

		/// <summary>
		/// The group argument is ignored; the curve must already be set on _peerKey.
		/// </summary>
		public override void OnGroupSelected(int group)
		{
			GenerateKeyPair();
		}

		public override byte[] DeriveSharedSecret()
		{
			// Needs both a generated or assigned local key and an imported or set peer key.
			return CertificateSigner.ComputeEcdhSecret(_localKey, _peerKey);
		}

		public override byte[] GetSharedSecret()
		{
			return DeriveSharedSecret();
		}

		public void GenerateKeyPair()
		{
			_localKey = CertificateSigner.GenerateEcKey(_peerKey.Curve);
		}

		public void AssignKeyPair(EcParams key)
		{
			_localKey = key;
		}

		/// <summary>
		/// The raw-key test is made on _peerKey, so the curve must be set first. KeySize is in
		/// bits: a raw 32-byte key gives 256, and a decoded key counts its public point bytes, or 0
		/// when there is no point.
		/// </summary>
		public override void ImportPublicKey(byte[] data)
		{
			if (_peerKey.IsRawKey())
			{
				_peerKey.RawKey = data;
				KeySize = data.Length * 8;
				return;
			}
			_peerKey.DecodePublicKey(data);
			KeySize = (_peerKey.PublicPoint == null) ? 0 : (_peerKey.PublicPoint.Length * 8);
		}

		public void SetPeerPublicKey(EcParams key)
		{
			if (_peerKey == null)
			{
				_peerKey = new EcParams();
			}
			_peerKey.CopyFrom(key, false);
			KeySize = _peerKey.GetKeySize();
		}

		public void SetNamedCurve(int curve)
		{
			if (_peerKey == null)
			{
				_peerKey = new EcParams();
			}
			_peerKey.Curve = curve;
		}

		/// <summary>
		/// With setGroup false only the curve changes and GroupId keeps its value; an unknown id
		/// throws before anything is changed.
		/// </summary>
		public void SetTlsGroup(int tlsCurveId, bool setGroup)
		{
			int curve = FromTlsCurveId(tlsCurveId);
			SetNamedCurve(curve);
			if (setGroup)
			{
				GroupId = tlsCurveId;
			}
		}

		public int GetTlsGroup()
		{
			return ToTlsCurveId(_peerKey.Curve);
		}

		/// <summary>
		/// Maps curve numbers as 0→23, 1→24, 2→25, 3 and 5→29, and 4 and 6→30; any other number
		/// throws.
		/// </summary>
		public static int ToTlsCurveId(int curve)
		{
			int result;
			if (curve != 0)
			{
				if (curve != 1)
				{
					if (curve != 2)
					{
						if (curve != 3)
						{
							if (curve == 4)
							{
								result = 30;
							}
							else
							{
								if (curve != 5)
								{
									if (curve == 6)
									{
										return 30;
									}
									throw new MailException("Unknown ECC curve algorithm.");
								}
								result = 29;
							}
						}
						else
						{
							result = 29;
						}
					}
					else
					{
						result = 25;
					}
				}
				else
				{
					result = 24;
				}
			}
			else
			{
				result = 23;
			}
			return result;
		}

		/// <summary>
		/// Accepts only 23, 24, 25, 29 and 30; for example, 29 yields 5 and 30 yields 6.
		/// </summary>
		public static int FromTlsCurveId(int tlsCurveId)
		{
			int result;
			switch (tlsCurveId)
			{
			case 23:
				result = 0;
				break;
			case 24:
				result = 1;
				break;
			case 25:
				result = 2;
				break;
			default:
				switch (tlsCurveId)
				{
				case 29:
					result = 5;
					break;
				case 30:
					result = 6;
					break;
				default:
					throw new MailException("Unknown TLS ECC curve id.");
				}
				break;
			}
			return result;
		}

		EcParams _localKey;

		EcParams _peerKey;
	}
	class MlKemKeyShare : ExchangeParameters
	{
		/// <summary>
		/// With a key pair this returns our public key. Otherwise it encapsulates to the peer
		/// public key stored by ImportPeerData, keeps element 1 as the secret and returns element 0
		/// as the ciphertext. Each call on this side overwrites _sharedSecret.
		/// </summary>
		public override byte[] EncapsulateKey()
		{
			if (HasKeyPair())
			{
				return _publicKey;
			}
			try
			{
				byte[][] encapsulated = CertificateSigner.MlKemEncapsulate(_publicKey);
				_sharedSecret = encapsulated[1];
				return encapsulated[0];
			}
			catch (CryptographicException ex)
			{
				throw new MailException(ex);
			}
		}

		public override byte[] GetKeyShare()
		{
			return EncapsulateKey();
		}

		public override void OnHandshakeStart(AsnInteger value)
		{
		}

		public override void OnHandshakeEnd(AsnInteger value)
		{
		}

		public override void Reset()
		{
		}

		/// <summary>
		/// With a key pair this decapsulates the ciphertext stored by ImportPeerData. Otherwise it
		/// returns the secret saved by EncapsulateKey, which is null if that has not run.
		/// </summary>
		public override byte[] DecapsulateSecret()
		{
			byte[] result;
			if (HasKeyPair())
			{
				try
				{
					result = CertificateSigner.MlKemDecapsulate(_privateKey, _ciphertext);
				}
				catch (CryptographicException ex)
				{
					throw new MailException(ex);
				}
			}
			else
			{
				result = _sharedSecret;
			}
			return result;
		}

		public override byte[] GetSharedSecret()
		{
			return DecapsulateSecret();
		}

		/// <summary>
		/// The same bytes are treated as a ciphertext by the key-pair holder and as a public key
		/// otherwise.
		/// </summary>
		public override void ImportPeerData(byte[] data)
		{
			if (HasKeyPair())
			{
				_ciphertext = data;
				return;
			}
			_publicKey = data;
		}

		public void SetParameterSet(int parameterSet)
		{
			_parameterSet = parameterSet;
		}

		/// <summary>
		/// Maps 512→512, 513→768 and 514→MlKem1024; other ids throw and leave GroupId unchanged.
		/// </summary>
		public void SetGroup(int group)
		{
			if (group == 512)
			{
				_parameterSet = 512;
			}
			else if (group == 513)
			{
				_parameterSet = 768;
			}
			else
			{
				if (group != 514)
				{
					throw new MailException("Unknown ML-KEM group id.");
				}
				_parameterSet = MlKem1024;
			}
			GroupId = group;
		}

		public void GenerateKeyPair()
		{
			byte[][] keyPair = CertificateSigner.MlKemGenerateKeyPair(_parameterSet);
			_privateKey = keyPair[0];
			_publicKey = keyPair[1];
		}

		/// <summary>
		/// Only the private key is checked, so GenerateKeyPair alone puts this share in the
		/// decapsulating role.
		/// </summary>
		public bool HasKeyPair()
		{
			return _privateKey != null;
		}

		int _parameterSet;

		byte[] _privateKey;

		byte[] _publicKey;

		byte[] _ciphertext;

		byte[] _sharedSecret;
	}
	class HybridKeyShare : ExchangeParameters
	{
		public override void OnHandshakeStart(AsnInteger value)
		{
		}

		public override void OnHandshakeEnd(AsnInteger value)
		{
		}

		public override void Reset()
		{
		}

		/// <summary>
		/// Group 4588 puts the ML-KEM part first, and every other group puts the ECDH part first;
		/// ImportPeerShare and DeriveSharedSecret use the same order. On the encapsulating side
		/// this call performs the encapsulation, so the peer share must be imported first.
		/// </summary>
		public override byte[] ExportPublicKey()
		{
			ByteBuffer buffer = new ByteBuffer();
			if (GroupId == 4588)
			{
				buffer.Append(MlKemShare.EncapsulateKey());
				buffer.Append(EcdhShare.ExportPublicKey());
			}
			else
			{
				buffer.Append(EcdhShare.ExportPublicKey());
				buffer.Append(MlKemShare.EncapsulateKey());
			}
			return buffer.ToArray();
		}

		public override byte[] GetKeyShare()
		{
			return ExportPublicKey();
		}

		/// <summary>
		/// For example, group 4587 holding a key pair expects 65 + 1088 = 1153 bytes, and 65 + 1184
		/// without one. For a GroupId outside the three, both lengths stay 0 and only an empty
		/// array passes.
		/// </summary>
		public override void ImportPeerShare(byte[] data)
		{
			int ecLength = 0;
			int kemLength = 0;
			if (GroupId == 4588)
			{
				ecLength = 32;
				kemLength = (MlKemShare.HasKeyPair() ? 1088 : 1184);
			}
			else if (GroupId == 4587)
			{
				ecLength = 65;
				kemLength = (MlKemShare.HasKeyPair() ? 1088 : 1184);
			}
			else if (GroupId == 4589)
			{
				ecLength = 97;
				kemLength = (MlKemShare.HasKeyPair() ? 1568 : 1568);
			}
			if (data.Length != ecLength + kemLength)
			{
				throw new MailException("Invalid share size.");
			}
			byte[] ecShare = new byte[ecLength];
			byte[] kemShare = new byte[kemLength];
			if (GroupId == 4588)
			{
				ArrayHelper.Copy(data, 0, kemShare, 0, kemLength);
				ArrayHelper.Copy(data, kemLength, ecShare, 0, ecLength);
			}
			else
			{
				ArrayHelper.Copy(data, 0, ecShare, 0, ecLength);
				ArrayHelper.Copy(data, ecLength, kemShare, 0, kemLength);
			}
			EcdhShare.ImportPublicKey(ecShare);
			MlKemShare.ImportPeerData(kemShare);
		}

		public override byte[] DeriveSharedSecret()
		{
			ByteBuffer buffer = new ByteBuffer();
			if (GroupId == 4588)
			{
				buffer.Append(MlKemShare.DecapsulateSecret());
				buffer.Append(EcdhShare.DeriveSharedSecret());
			}
			else
			{
				buffer.Append(EcdhShare.DeriveSharedSecret());
				buffer.Append(MlKemShare.DecapsulateSecret());
			}
			return buffer.ToArray();
		}

		public override byte[] GetSharedSecret()
		{
			return DeriveSharedSecret();
		}

		/// <summary>
		/// Curve numbers 5, 0 and 1 map through ToTlsCurveId to 29, 23 and 24. Only this object's
		/// GroupId is set; the inner shares keep theirs.
		/// </summary>
		public void SetGroup(int group)
		{
			if (group == 4588)
			{
				EcdhShare.SetNamedCurve(5);
				MlKemShare.SetParameterSet(768);
			}
			else if (group == 4587)
			{
				EcdhShare.SetNamedCurve(0);
				MlKemShare.SetParameterSet(768);
			}
			else
			{
				if (group != 4589)
				{
					throw new MailException("Unknown hybrid group id.");
				}
				EcdhShare.SetNamedCurve(1);
				MlKemShare.SetParameterSet(MlKem1024);
			}
			GroupId = group;
		}

		/// <summary>
		/// Call after SetGroup, since both generators read the curve and parameter set it stored.
		/// </summary>
		public void GenerateKeyPairs()
		{
			EcdhShare.GenerateKeyPair();
			MlKemShare.GenerateKeyPair();
		}

		/// <summary>
		/// Leaves the ML-KEM share without a private key, so it will encapsulate to the peer's
		/// public key instead.
		/// </summary>
		public void GenerateEcdhKeyPair()
		{
			EcdhShare.GenerateKeyPair();
		}

		internal EccKeyShare EcdhShare = new EccKeyShare();

		internal MlKemKeyShare MlKemShare = new MlKemKeyShare();
	}
}
