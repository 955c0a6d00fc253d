/*
 * Recomputes the digest of each signature reference by streaming the document through this writer.
 * VerifyReferencesAsync checks the results against the digests the references held on entry, while
 * ComputeDigestsAsync only confirms that a digest was produced. Both entry points store the
 * SignatureContext, clear each reference's digest field, call WriteReference, and then run the
 * flush between the ProcessRange calls. During the flush, HandleElement and the CompleteOutput
 * overrides feed every reference whose IsEnabled is false. References with IsEnabled true are
 * neither fed nor checked, and failures raise ArchiveException 603.
 */
using System;
using System.Threading.Tasks;

namespace XmlEncryption {

internal sealed class DigestVerifier : NamespaceScopeWriter {
	private SignatureContext signature;
	internal static byte[] cachedBytes;
	/// <summary>
	/// Filled in References order by the first loop of VerifyReferencesAsync, so entry i here lines
	/// up with reference i in the check loop.
	/// </summary>
	private StringList signatures = new StringList();

	public DigestVerifier() : base(null, new object()) {
	}

	public async Task VerifyReferencesAsync(SignatureContext signature, bool enveloped, bool comments) 
	{
		this.signature = signature;
		this.signatures.U();
		String normalizeNodeName = (this.signature.DefaultPrefixList.xu() > 0 ? this.signature.DefaultPrefixList.xw() : null);
		int i;

		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			// GetInclusivePrefixes holds the reference's digest value: ParseReferences sets it
			// from DigestValue and BuildSignature writes it back there. It is captured here before
			// being cleared for recomputation.
			this.signatures.e(r.GetInclusivePrefixes());
			r.SetInclusivePrefixes("");
			r.WriteReference(((SignatureUtilities)this).GetListener(), true, enveloped, comments, normalizeNodeName);
		}
		// The references only receive input through the overrides below during this flush, so each
		// one must already have gone through WriteReference.
		this.ProcessRange(0, 0);
		await ((XmlStreamWriter)this).FlushAsync();
		this.ProcessRange(100, 0);

		ByteBuffer3 expected = new ByteBuffer3();
		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			if (r.IsEnabled()) {
				continue;
			}
			expected.v(this.signatures.p(i));
			if (!expected.Q(r.GetInclusivePrefixes())) {
				ByteBuffer3 message = new ByteBuffer3();
				// A zero result from r on the recomputed value selects the missing-element
				// message; anything else is a mismatch. In both messages {0} takes GetId, the
				// Reference URI attribute, and {1} takes GetUri.
				if (((Constants)this).r(r.GetInclusivePrefixes()) == 0) {
					message.v("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
					message.U("{0}", r.GetId());
					message.U("{1}", r.GetUri());
				}
				else {
					message.v("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
					message.U("{0}", r.GetId());
					message.U("{1}", expected.xw());
					message.U("{2}", r.GetInclusivePrefixes());
				}
				NotifyOpen(FormatInt("Error matching digest {0} value:", i));
				NotifyOpen(message.xw());
				throw new ArchiveException(603, message.xw());
			}
		}
	}

	public async Task ComputeDigestsAsync(SignatureContext signature, bool enveloped, bool comments) 
	{
		this.signature = signature;
		int i;

		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			r.SetInclusivePrefixes("");
			r.WriteReference(((SignatureUtilities)this).GetListener(), false, enveloped, comments, null);
		}
		this.ProcessRange(0, 0);
		await ((XmlStreamWriter)this).FlushAsync();
		this.ProcessRange(100, 0);

		ByteBuffer3 empty = new ByteBuffer3();
		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			if (r.IsEnabled()) {
				continue;
			}
			// A digest that still matches a new, untouched ByteBuffer3 after the pass is reported
			// as the referenced element not being found.
			if (empty.Q(r.GetInclusivePrefixes())) {
				ByteBuffer3 message = new ByteBuffer3();
				message.v("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
				message.U("{0}", r.GetId());
				message.U("{1}", r.GetUri());
				throw new ArchiveException(603, message.xw());
			}
		}
	}

	protected internal override void HandleElement(int type, string name, string prefix, string uri, string value) {
		this.AdvanceOffset(StringUtils.nc(name).Length, 0);

		int i;
		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			if (!r.IsEnabled()) {
				r.ProcessInput(name, false);
			}
		}
	}

	/// <summary>
	/// Closes each fed reference with ProcessInput("", true) before the base writer completes; the
	/// async override below keeps the same order.
	/// </summary>
	protected internal override void CompleteOutput() {
		int i;
		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			if (!r.IsEnabled()) {
				r.ProcessInput("", true);
			}
		}
		base.CompleteOutput();
	}

	protected internal override async Task CompleteOutputAsync() {
		int i;
		for (i = 0; i < this.signature.References.Count; i++) {
			SignatureReference r = (SignatureReference)this.signature.References[i];
			if (!r.IsEnabled()) {
				r.ProcessInput("", true);
			}
		}
		await base.CompleteOutputAsync();
	}
}

}
