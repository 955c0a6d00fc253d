using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using Collections;

namespace Collections
{
	/// <summary>
	/// A wrapper class of the lower-level <see cref="SignatureNodeBase"/>, representing a single XAdES signature.
	/// </summary>
	[ItemDescriptor("XAdESSignature", 1804, "")]
	public class XAdESSignature : Collections.SignatureNodeBase
	{
		public override CryptoKeyBase CreateInstance()
		{
			return new XAdESSignature();
		}

		public override void CopyFrom(CryptoKeyBase source)
		{
			// Copying is allowed only from another XAdESSignature; any other source raises an
			// invalid type error before base copying starts.
			if (source is XAdESSignature == false) CollectionHelper.RaiseInvalidType();
			base.CopyFrom(source);
		}
	}
}
