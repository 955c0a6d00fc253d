using System;
using nsoftware.async;

namespace ipw240P {

internal sealed class VParam {
	private string sequence;
	private string uid;
	private string etag;

	public VParam() : this("", "", "") {
	}

	public VParam(string sequence, string uid) : this(sequence, uid, "") {
	}

	public VParam(string sequence, string uid, string etag) {
		this.sequence = sequence;
		this.uid = uid;
		this.etag = etag;
	}

	public string GetSequence() {
		return sequence;
	}

	public string GetUid() {
		return this.uid;
	}

	public string GetETag() {
		return etag;
	}

	/// <summary>
	/// Sets the sequence number for the current event.
	/// </summary>
	/// <param name="value">Sequence number for the current event.</param>
	public void SetSequence(string value) {
		sequence = value;
	}

	/// <summary>
	/// Sets the event's unique identifier.
	/// </summary>
	/// <param name="value">The event's unique identifier.</param>
	public void SetUid(string value) {
		this.uid = value;
	}

	/// <summary>
	/// Sets the eTag of the event.
	/// </summary>
	/// <param name="value">the eTag of the event.</param>
	public void SetETag(string value) {
		etag = value;
	}

	public object Clone() {
		return MemberwiseClone();
	}

	/// <param name="source">VParam object to copy</param>
	/// <returns>a copy of the VParam object</returns>
	public static VParam Copy(object source) {
		if (source == null) return null;
		else {
			VParam copy = new VParam();
			if (source is VParam) {
				VParam param = (VParam)source;
				copy.sequence = param.sequence;
				copy.uid = param.uid;
				copy.etag = param.etag;
			}
			return copy;
		}
	}

	/// <summary>
	/// Checks two VParam objects for equality.
	/// </summary>
	/// <param name="left">the object to the left of the = sign</param>
	/// <param name="right">the object to the right of the = sign</param>
	/// <returns>True if equal, False if not</returns>
	public static bool AreEqual(object left, object right) {
		VParam x = left == null ? new VParam() : (VParam)left;
		VParam y = right == null ? new VParam() : (VParam)right;
		return x.sequence.Equals(y.sequence) && x.uid.Equals(y.uid) && x.etag.Equals(y.etag);
	}
} // end of VParam

} // end of namespace
