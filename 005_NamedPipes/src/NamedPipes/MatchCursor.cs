/*
 * Walks a precomputed MatchCollection one match at a time. It tracks where the current match
 * starts and ends and where the previous one ended, so the text between matches can be sliced out.
 * Reset moves onto the first match and records whether any exists. ReplaceAll rebuilds the input
 * by alternating these gaps with each match's substitution, then resets again.
 */
using Configuration;
using System.Text.RegularExpressions;

namespace NamedPipes {
internal class MatchCursor {
	private MatchCollection matches;

	private int index;

	private Match current;

	private int matchStart;

	private int matchEnd;

	private int previousEnd;

	private bool hasMatches;

	private string input = "";

	public MatchCursor(string a, MatchCollection b) {
		this.input = a;
		this.matches = b;
		this.Reset();
	}

	public bool HasMatches() {
		return hasMatches;
	}

	public bool MoveNext() {
		var a = false;
		if (this.matches != null) {
			a = this.index < this.matches.Count;
			if (a) {
				current = this.matches[this.index++];
				this.previousEnd = this.matchEnd;
				this.matchStart = this.current.Index;
				this.matchEnd = this.matchStart + this.current.Length;
			}
			else {
				this.current = null;
			}
		}
		return a;
	}

	public bool IsSuccessful() {
		return hasMatches;
	}

	public bool IsGroupEmpty(int a) {
		var b = this.GetGroupValue(a);
		return b == null || b.Length == 0;
	}

	public string GetGroupValue(int a) {
		return current.Groups[a].Value;
	}

	public void Reset() {
		this.index = 0;
		this.current = null;
		this.matchStart = 0;
		this.matchEnd = 0;
		this.previousEnd = 0;
		// Reset advances onto match 0 itself, so after construction the next MoveNext yields match
		// 1.
		this.hasMatches = this.MoveNext();
	}

	public string GetSegmentBeforeMatch() {
		return StringHelper.Slice(input, previousEnd, matchStart);
	}

	public void AppendReplacement(TextBuilder a, string b) {
		a.AppendText(current.Result(b));
	}

	public string GetReplacement(string a) {
		TextBuilder b = new TextBuilder();
		this.AppendReplacement(b, a);
		return b.ToText();
	}

	public string GetTrailingText() {
		return StringHelper.SliceFrom(this.input, this.matchEnd);
	}

	/// <summary>
	/// Needs at least one match, because the first replacement is appended before MoveNext is
	/// tested; RegexPattern.Replace checks HasMatches first. For example, "a1b2c" with pattern \d
	/// and replacement "#" appends "a", "#", "b", "#", then the trailing "c".
	/// </summary>
	public void ReplaceInto(TextBuilder a, string b) {
		this.Reset();
		do {
			a.AppendText(GetSegmentBeforeMatch());
			this.AppendReplacement(a, b);
		}
		while (this.MoveNext());
		a.AppendText(GetTrailingText());
		this.Reset();
	}

	public string ReplaceAll(string a) {
		TextBuilder b = new TextBuilder();
		this.ReplaceInto(b, a);
		return b.ToText();
	}
}
}
