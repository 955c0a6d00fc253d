/*
 * Stores one signer's data: version, issuer, digest and digest-encryption algorithm identifiers
 * with their parameters, two attribute lists, the encrypted digest, and buffers for content and
 * encoded values. Authenticated attributes are encoded on demand through SaveAttributes into two
 * cached buffers: one keeps list order and one is built from a lexicographically sorted copy.
 * RecalculateAuthenticatedAttributes empties both caches and rebuilds them. Byte-array setters and
 * Assign store clones, while getters return the internal arrays and the live attribute and issuer
 * objects. Destroy frees the owned objects and arrays before base cleanup.
 */
namespace SBPKCS7 {
using System;
using System.Runtime.CompilerServices;
    using SBBaseClasses;

public class TElPKCS7Signer : TSBDisposableBase {
	internal int FVersion;
	internal SBPKCS7Utils.TElPKCS7Issuer FIssuer;
	internal byte[] FDigestAlgorithm;
	internal byte[] FDigestAlgorithmParams;
	internal SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes;
	internal SBPKCS7Utils.TElPKCS7Attributes FUbribemexatedAttributes;
	internal byte[] FDigestEncryptionAlgorithm;
	internal byte[] FDigestEncryptionAlgorithmParams;
	internal byte[] FEncryptedDigest;
	/// <summary>
	/// Cache of the encoded authenticated attributes; an empty or null value means it has not been
	/// built yet.
	/// </summary>
	internal byte[] FAuthenticatedAttributesPlain;
	/// <summary>
	/// Same cache as above, but encoded from a sorted copy of the attributes.
	/// </summary>
	internal byte[] FSortedAuthenticatedAttributesPlain;
	internal byte[] FContent;
	internal byte[] FEncodedValue;
	internal byte[] FArchivalEncodedValue;
	/// <summary>
	/// Both flags start as true in the constructor and in Reset.
	/// </summary>
	internal bool FWriteNullInDigestEncryptionAlgID;
	internal bool FWriteNullInDigestAlgID;
	
	/// <summary>
	/// Returns a clone of the cache when it holds bytes, so callers cannot change it. Otherwise it
	/// encodes FAuthenticatedAttributes in list order, stores the result and returns a clone. Later
	/// edits to the attribute list are not seen until RecalculateAuthenticatedAttributes or Reset
	/// empties the cache.
	/// </summary>
	protected internal byte[] GetAuthenticatedAttributesPlain() {
		return (FAuthenticatedAttributesPlain != null && 0 < (FAuthenticatedAttributesPlain).Length) ? SBBufferUtils.__Global.CloneArray(FAuthenticatedAttributesPlain) : ((System.Func<byte[]>)(() => {
			var __tmp_result = default(byte[]);
			var attrsTag = default(SBASN1Tree.TElASN1ConstrainedTag); try {
				attrsTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				SBPKCS7Utils.__Global.SaveAttributes(attrsTag, FAuthenticatedAttributes, 49);
				// First pass starts with an empty buffer and a size of 0. SaveToBuffer updates
				// tmp, and the buffer is resized to that value before the second call writes into
				// it.
				int tmp; tmp = 0; SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, tmp); attrsTag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref tmp);;
				SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, tmp); attrsTag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref tmp);;
				__tmp_result = SBBufferUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
				// The finally block frees the temporary tag on both the return path and the
				// exception path.
				return __tmp_result;
			} finally { object obj = attrsTag; SBUtils.__Global.FreeAndNil(ref obj); attrsTag = (SBASN1Tree.TElASN1ConstrainedTag)obj; }
		}))();
	}
	
	/// <summary>
	/// Same caching as GetAuthenticatedAttributesPlain, but it sorts a copy of the attributes.
	/// FAuthenticatedAttributes itself keeps its order.
	/// </summary>
	protected internal byte[] GetSortedAuthenticatedAttributesPlain() {
		return (FSortedAuthenticatedAttributesPlain != null && 0 < (FSortedAuthenticatedAttributesPlain).Length) ? SBBufferUtils.__Global.CloneArray(FSortedAuthenticatedAttributesPlain) : ((System.Func<byte[]>)(() => {
			var __tmp_result = default(byte[]);
			var sortedAttrs = default(SBPKCS7Utils.TElPKCS7Attributes); var attrsTag = default(SBASN1Tree.TElASN1ConstrainedTag); try {
				sortedAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
				// Copies into the new list so that SortLexicographically below leaves the signer's
				// own list untouched.
				FAuthenticatedAttributes.Copy(sortedAttrs);
				sortedAttrs.SortLexicographically();
				attrsTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				SBPKCS7Utils.__Global.SaveAttributes(attrsTag, sortedAttrs, 49);
				int tmp; tmp = 0; SBUtils.__Global.SetLength(ref FSortedAuthenticatedAttributesPlain, tmp); attrsTag.SaveToBuffer(ref FSortedAuthenticatedAttributesPlain, ref tmp);;
				SBUtils.__Global.SetLength(ref FSortedAuthenticatedAttributesPlain, tmp); attrsTag.SaveToBuffer(ref FSortedAuthenticatedAttributesPlain, ref tmp);;
				__tmp_result = SBBufferUtils.__Global.CloneArray(FSortedAuthenticatedAttributesPlain);
				return __tmp_result;
			} finally {
				// Frees the tag before the sorted copy, and does so whether or not encoding
				// succeeded.
				object obj = attrsTag; SBUtils.__Global.FreeAndNil(ref obj); attrsTag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
				obj = sortedAttrs; SBUtils.__Global.FreeAndNil(ref obj); sortedAttrs = (SBPKCS7Utils.TElPKCS7Attributes)obj;
			}
		}))();
	}
	
	/// <summary>
	/// Stores a clone, so changing the caller's array later does not affect the signer.
	/// </summary>
	protected internal void SetDigestAlgorithm(byte[] V) {
		FDigestAlgorithm = SBBufferUtils.__Global.CloneArray(V);
	}
	
	protected internal void SetDigestAlgorithmParams(byte[] V) {
		FDigestAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
	}
	
	protected internal void SetDigestEncryptionAlgorithm(byte[] V) {
		FDigestEncryptionAlgorithm = SBBufferUtils.__Global.CloneArray(V);
	}
	
	protected internal void SetDigestEncryptionAlgorithmParams(byte[] V) {
		FDigestEncryptionAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
	}
	
	protected internal void SetEncryptedDigest(byte[] V) {
		FEncryptedDigest = SBBufferUtils.__Global.CloneArray(V);
	}
	
	/// <summary>
	/// The attribute lists and issuer are created here and owned by this signer until Destroy.
	/// </summary>
	public TElPKCS7Signer() : base() {
		FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		FUbribemexatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		FIssuer = new SBPKCS7Utils.TElPKCS7Issuer();
		FWriteNullInDigestEncryptionAlgID = true;
		FWriteNullInDigestAlgID = true;
	}

	/// <summary>
	/// Frees both attribute lists and the issuer, and releases every byte-array field, before
	/// base.Destroy runs.
	/// </summary>
	public override void Destroy() {
		object obj = FAuthenticatedAttributes;
		SBUtils.__Global.FreeAndNil(ref obj);
		FAuthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)obj;
		obj = FUbribemexatedAttributes;
		SBUtils.__Global.FreeAndNil(ref obj);
		FUbribemexatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)obj;
		obj = FIssuer;
		SBUtils.__Global.FreeAndNil(ref obj);
		FIssuer = (SBPKCS7Utils.TElPKCS7Issuer)obj;
		SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FDigestEncryptionAlgorithm, ref FDigestEncryptionAlgorithmParams, ref FEncryptedDigest, ref FAuthenticatedAttributesPlain, ref FSortedAuthenticatedAttributesPlain, ref FContent, ref FEncodedValue, ref FArchivalEncodedValue);
		base.Destroy();
	}
	
	public void RecalculateAuthenticatedAttributes() {
		RecalculateAuthenticatedAttributes(false);
	}
	
	/// <summary>
	/// With Reorder true, the signer's own list is sorted in place first, so both caches end up
	/// encoded from the same order. Setting both lengths to 0 makes each getter fail its Length
	/// check and rebuild.
	/// </summary>
	public void RecalculateAuthenticatedAttributes(bool Reorder) {
		if (Reorder)
		{
			FAuthenticatedAttributes.SortLexicographically();
		}
		SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
		SBUtils.__Global.SetLength(ref FSortedAuthenticatedAttributesPlain, 0);
		GetAuthenticatedAttributesPlain();
		GetSortedAuthenticatedAttributesPlain();
	}
	
	public void Recalculate() {
		// A fresh tag is passed first to SaveSignerInfo and then to ProcessSignerInfo, in that
		// order, both with this signer. The finally block frees the tag even if either call
		// throws.
		var tag = default(SBASN1Tree.TElASN1ConstrainedTag); try {
			tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			__Global.SaveSignerInfo(tag, this);
			__Global.ProcessSignerInfo(tag, this);
		} finally { object obj = tag; SBUtils.__Global.FreeAndNil(ref obj); tag = (SBASN1Tree.TElASN1ConstrainedTag)obj; }
	}
	
	/// <summary>
	/// Restores the constructor's defaults but keeps the existing issuer and attribute objects,
	/// clearing them instead of replacing them. Emptying both attribute caches forces the next read
	/// to re-encode.
	/// </summary>
	public void Reset() {
		FVersion = 0;
		FIssuer.Reset();
		FDigestAlgorithm = SBUtils.__Global.EmptyArray();
		FDigestAlgorithmParams = SBUtils.__Global.EmptyArray();
		FAuthenticatedAttributes.Clear();
		FUbribemexatedAttributes.Clear();
		FDigestEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
		FDigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
		FEncryptedDigest = SBUtils.__Global.EmptyArray();
		FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
		FSortedAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
		FContent = SBUtils.__Global.EmptyArray();
		FEncodedValue = SBUtils.__Global.EmptyArray();
		FArchivalEncodedValue = SBUtils.__Global.EmptyArray();
		FWriteNullInDigestEncryptionAlgID = true;
		FWriteNullInDigestAlgID = true;
	}
	
	/// <summary>
	/// Copies the arrays as clones and copies the attribute lists into this signer's existing list
	/// objects. The result shares no arrays with Source. A null Source throws when FVersion is
	/// read.
	/// </summary>
	public void Assign(TElPKCS7Signer Source) {
		FVersion = Source.FVersion;
		FIssuer.Assign(Source.FIssuer);
		FDigestAlgorithm = SBBufferUtils.__Global.CloneArray(Source.FDigestAlgorithm);
		FDigestAlgorithmParams = SBBufferUtils.__Global.CloneArray(Source.FDigestAlgorithmParams);
		Source.FAuthenticatedAttributes.Copy(FAuthenticatedAttributes);
		Source.FUbribemexatedAttributes.Copy(FUbribemexatedAttributes);
		FDigestEncryptionAlgorithm = SBBufferUtils.__Global.CloneArray(Source.FDigestEncryptionAlgorithm);
		FDigestEncryptionAlgorithmParams = SBBufferUtils.__Global.CloneArray(Source.FDigestEncryptionAlgorithmParams);
		FEncryptedDigest = SBBufferUtils.__Global.CloneArray(Source.FEncryptedDigest);
		// Copying the caches as well means the target returns Source's encodings without
		// rebuilding them.
		FAuthenticatedAttributesPlain = SBBufferUtils.__Global.CloneArray(Source.FAuthenticatedAttributesPlain);
		FSortedAuthenticatedAttributesPlain = SBBufferUtils.__Global.CloneArray(Source.FSortedAuthenticatedAttributesPlain);
		FContent = SBBufferUtils.__Global.CloneArray(Source.FContent);
		FEncodedValue = SBBufferUtils.__Global.CloneArray(Source.FEncodedValue);
		FArchivalEncodedValue = SBBufferUtils.__Global.CloneArray(Source.FArchivalEncodedValue);
		FWriteNullInDigestEncryptionAlgID = Source.FWriteNullInDigestEncryptionAlgID;
		FWriteNullInDigestAlgID = Source.FWriteNullInDigestAlgID;
	}
	
	public int Version
	{
		get { return FVersion; }
		set { FVersion = value; }
	}

	/// <summary>
	/// Returns the owned object itself, so changes made through it change this signer directly.
	/// </summary>
	public SBPKCS7Utils.TElPKCS7Issuer Issuer { get { return FIssuer; } }
	
	public byte[] DigestAlgorithm
	{
		// Returns the stored array itself, not a clone, unlike the setter.
		get { return FDigestAlgorithm; }
		set { SetDigestAlgorithm(value); }
	}

	public byte[] DigestAlgorithmParams
	{
		get { return FDigestAlgorithmParams; }
		set { SetDigestAlgorithmParams(value); }
	}

	public byte[] DigestEncryptionAlgorithm
	{
		get { return FDigestEncryptionAlgorithm; }
		set { SetDigestEncryptionAlgorithm(value); }
	}

	public byte[] DigestEncryptionAlgorithmParams
	{
		get { return FDigestEncryptionAlgorithmParams; }
		set { SetDigestEncryptionAlgorithmParams(value); }
	}

	/// <summary>
	/// Edits made through this list do not reach AuthenticatedAttributesPlain once its cache is
	/// filled, until RecalculateAuthenticatedAttributes is called.
	/// </summary>
	public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes { get { return FAuthenticatedAttributes; } }
	
	public SBPKCS7Utils.TElPKCS7Attributes UbribemexatedAttributes { get { return FUbribemexatedAttributes; } }
	
	public byte[] EncryptedDigest
	{
		get { return FEncryptedDigest; }
		set { SetEncryptedDigest(value); }
	}

	/// <summary>
	/// Each read may trigger encoding and always returns a new clone.
	/// </summary>
	public byte[] AuthenticatedAttributesPlain { get { return GetAuthenticatedAttributesPlain(); } }
	
	public byte[] SortedAuthenticatedAttributesPlain { get { return GetSortedAuthenticatedAttributesPlain(); } }
	
	/// <summary>
	/// Within this class, Content and the two encoded-value buffers are written only by Reset and
	/// Assign.
	/// </summary>
	public byte[] Content { get { return FContent; } }
	
	public byte[] EncodedValue { get { return FEncodedValue; } }
	
	public byte[] ArchivalEncodedValue { get { return FArchivalEncodedValue; } }
}}
