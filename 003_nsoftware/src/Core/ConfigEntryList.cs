/*
 * A collection of SignatureConfig entries. Each added entry that has no BaseUri gets an
 * "S<number>" id that is unique among entries sharing its Uri2. Entries can be looked up by
 * FullUri, and copying is refused from any other collection type.
 */
namespace Core {

using System;
using System.Collections;

public class ConfigEntryList : ObjectCollection, IList {
	/// <summary>
	/// The base class records the item first, so the new entry is already in the list. Its empty
	/// BaseUri makes NextSerialNumber skip it. For example, existing ids S0 and S4 with the same
	/// Uri2 give the new entry S5.
	/// </summary>
	protected internal override void OnAdded(int index, Object item) {
		base.OnAdded(index, item);
		SignatureConfig entry = (SignatureConfig) item;
		if (ValueUtilities.IsNullOrEmptyString(entry.BaseUri)) {
			entry.BaseUri = "S" + ValueUtilities.IntToString(this.NextSerialNumber(entry.Uri2));
		}
	}
	public SignatureConfig GetEntry(int index) {
		ConfigEntryList list = this;
		SignatureConfig entry = (SignatureConfig) list.GetItem(index);
		return entry;
	}
	/// <summary>
	/// A linear search that compares FullUri with a case-sensitive ==. It returns the first
	/// matching index, or -1 when nothing matches or the list is empty.
	/// </summary>
	public int IndexOfName(string name) {
		ConfigEntryList list = this;
		int i; int result = -1; int last = list.Count - 1;
		for (i = 0; i <= last; i++) {
			if (list.GetEntry(i).FullUri == name) {
				result = i;
				break;
			}
		}
		return result;
	}
	public override void CopyFrom(ObjectCollection source) {
		if (!(source is ConfigEntryList)) {
			ValueUtilities.ThrowInvalidObjectType();
		}
		base.CopyFrom(source);
	}
	public ConfigEntryList() {
	}
	/// <summary>
	/// Returns one more than the largest number found in ids of the form "S&lt;number&gt;",
	/// counting only entries whose Uri2 matches. For example, ids S2, S7 and Sx give 8. Ids that do
	/// not parse yield -1 and are ignored, so with no usable ids the result is 0.
	/// </summary>
	internal int NextSerialNumber(string uri) {
		ConfigEntryList list = this;
		string id;
		long number;
		int i;
		int next = 0; int last = list.Count - 1;
		for (i = 0; i <= last; i++) {
			if (SBStrUtils.__Global.StringEquals(list.GetEntry(i).Uri2, uri)) {
				id = list.GetEntry(i).BaseUri;
				if (((id != null) ?  id.Length : 0) >  1 &&  id[ValueUtilities.Zero()] == 'S') {
					number = ValueUtilities.ParseLongOrDefault(ValueUtilities.SubstringFrom(id, ValueUtilities.Zero() + 1), -1);
					if (number >= next) {
						next = (int) number + 1;
					}
				}
			}
		}
		return next;
	}
}
}
