// Written for the build from its callers: the built-in key container's file model is absent from the first commit.
// Minimal, with the members the first-commit TElBuiltInCryptoKey, TElBuiltInCryptoObject, TElBuiltInCryptoKeyContainerObjectContext
// (TElBuiltInCryptoKey.cs), the password delegates (SBCryptoProvBuiltIn.Types.cs) and the encapsulated key/attribute/object elements
// use: an element chain (an element wraps its inner element), its attributes and identifying properties, and element infos
// that hold a chain for the container file. No protection kind is written (nothing built protects an element), so every
// element is unprotected and unprotecting a chain has nothing to do.
using System;
using SBBaseClasses;
using SBCryptoProv;
using SBRDN;

namespace SBCryptoProvBuiltIn
{
	/// <summary>Key kinds of an encapsulated key (the container tags public 1, private 2, symmetric 4).</summary>
	internal static class EBuiltInCryptoKeyType
	{
		public const int ektRSAPublic = 1;
		public const int ektRSAPrivate = 2;
		public const int ektDSA = 3;
		public const int ektSymmetric = 4;
	}

	public class EElBuiltInCryptoKeyContainerFileError : EElBuiltInCryptoProviderError
	{
		public EElBuiltInCryptoKeyContainerFileError(string AMessage) : base(AMessage) { }
		public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	internal class TElBuiltInCryptoKeyContainerFileProtectionInfo
	{
	}

	internal class TElBuiltInCryptoKeyContainerFileEncapsulatedElement : TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FCryptoProvider;
		protected internal TElBuiltInCryptoKeyContainerFile FOwner;
		protected internal TElRelativeDistinguishedName FAttributes;
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FInnerElement;
		protected internal byte[] FID, FObjLabel, FSubject, FIssuer;

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
		{
			FCryptoProvider = CryptoProv;
			FOwner = Owner;
			FAttributes = new TElRelativeDistinguishedName();
		}

		public virtual void Reset()
		{
			FID = SBUtils.__Global.EmptyArray();
			FObjLabel = SBUtils.__Global.EmptyArray();
			FSubject = SBUtils.__Global.EmptyArray();
			FIssuer = SBUtils.__Global.EmptyArray();
			FInnerElement = null;
		}

		public virtual void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			FID = SBBufferUtils.__Global.CloneArray(Source.FID);
			FObjLabel = SBBufferUtils.__Global.CloneArray(Source.FObjLabel);
			FSubject = SBBufferUtils.__Global.CloneArray(Source.FSubject);
			FIssuer = SBBufferUtils.__Global.CloneArray(Source.FIssuer);
		}

		protected internal virtual void LoadElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
		}

		protected internal virtual void SaveElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
		}

		protected internal virtual TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedElement(FCryptoProvider, FOwner);
		}

		public bool IsUnprotected { get { return true; } }
		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement InnerElement { get { return FInnerElement; } set { FInnerElement = value; } }
		public TElRelativeDistinguishedName Attributes { get { return FAttributes; } }
		public byte[] ID { get { return FID; } set { FID = value; } }
		public byte[] ObjLabel { get { return FObjLabel; } set { FObjLabel = value; } }
		public byte[] Subject { get { return FSubject; } set { FSubject = value; } }
		public byte[] Issuer { get { return FIssuer; } set { FIssuer = value; } }
	}

	/// <summary>An entry of the container file: its element chain, outermost first.</summary>
	internal class TElBuiltInCryptoKeyContainerFileElementInfo
	{
		protected internal TElBuiltInCryptoKeyContainerFile FOwner;
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FEncapsulatedElement;

		public TElBuiltInCryptoKeyContainerFileElementInfo(TElBuiltInCryptoKeyContainerFile Owner, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element)
		{
			FOwner = Owner;
			FEncapsulatedElement = Element;
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement EncapsulatedElement { get { return FEncapsulatedElement; } }

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement GetInnermostElement()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement E = FEncapsulatedElement;
			while (E != null && E.InnerElement != null)
				E = E.InnerElement;
			return E;
		}
	}

	internal class TElBuiltInCryptoKeyContainerFileKeyInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		public TElBuiltInCryptoKeyContainerFileKeyInfo(TElBuiltInCryptoKeyContainerFile Owner, TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key) : base(Owner, Key) { }
	}

	internal class TElBuiltInCryptoKeyContainerFileObjectInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		public TElBuiltInCryptoKeyContainerFileObjectInfo(TElBuiltInCryptoKeyContainerFile Owner, TElBuiltInCryptoKeyContainerFileEncapsulatedObject Obj) : base(Owner, Obj) { }
	}

	/// <summary>The container file: the owner of the elements, which unprotects an element chain.</summary>
	internal class TElBuiltInCryptoKeyContainerFile
	{
		public void UnprotectElementChain(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element)
		{
		}
	}
}
