/*
 * Cursor over the children of one ONz node. It keeps a position, a count of how often the current
 * child has been used, and a link to the parent cursor for nested nodes. v() and mv() move
 * forward, w() opens a child cursor at position 0 and t() gives the parent back. The accessors
 * read the child at the current position and return "", 0, -1, false or null when the position is
 * out of range. Y(segment) decides whether a segment fits here, trying same-level neighbours
 * through FindMatch, which scores each candidate with CountErrors.
 */
namespace braranex
{
	sealed internal class OLU : Lz
	{
		private ONz node;
		private int position;
		private braranex.OLU parent;
		private int occurrences;
		public OLU()
		{
			this.parent = null;
			this.node = null;
			this.position = 0;
			this.occurrences = 0;
		}
		public OLU( braranex.OLU parent,  braranex.ONz node,  int position)
		{
			this.parent = parent;
			this.node = node;
			this.position = position;
			this.occurrences = 0;
		}
		/// <summary>
		/// Moves one step and resets occurrences. After the last child it returns false and leaves
		/// the position past the end, where every accessor returns its default.
		/// </summary>
		public bool v() {
			this.position++;
			this.occurrences = 0;
			return this.position < this.node.n();
		}
		/// <summary>
		/// R() == 2 is the same node kind that CountErrors casts to OLk.
		/// </summary>
		public bool X() {
			return this.node.R() == 2;
		}
		public string e() {
			if (this.position >= 0 && this.position < this.node.n()) {
				braranex.ONz child = this.node.RQ(this.position);
				return child.JN();
			}
			return "";
		}
		public int P() {
			if (this.position >= 0 && this.position < this.node.n()) {
				braranex.ONz child = this.node.RQ(this.position);
				return child.v();
			}
			return 0;
		}
		public int h() {
			if (this.position >= 0 && this.position < this.node.n()) {
				braranex.ONz child = this.node.RQ(this.position);
				return child.e();
			}
			return -1;
		}
		/// <summary>
		/// Out of range, e() gives "", so the name is tested against an empty string.
		/// </summary>
		public bool h( string name) {
			braranex.dk current = new braranex.dk();
			current.d(this.e());
			return current.R(name);
		}
		public string S() {
			if (this.position >= 0 && this.position < this.node.n()) {
				braranex.OLk loop = this.node.RS(this.position);
				return loop.t();
			}
			return "";
		}
		public bool F() {
			if (this.position >= 0 && this.position < this.node.n()) {
				return this.node.Ru(this.position);
			}
			return false;
		}
		public braranex.OdO c() {
			if (this.position >= 0 && this.position < this.node.n()) {
				return this.node.RR(this.position);
			}
			return null;
		}
		public void I() {
			this.occurrences++;
		}
		public int Q() {
			return this.occurrences;
		}
		public void Y( braranex.ORp handler,  int code,  string text) {
			if (this.position >= 0 && this.position < this.node.n()) {
				braranex.ONz child = this.node.RQ(this.position);
				child.I(handler, this.occurrences, code, text);
			}
		}
		/// <summary>
		/// Reports only when the child's u() is false and nothing has been counted at this position
		/// yet. segment.R() is passed, or null when there is no segment.
		/// </summary>
		public void c( braranex.ORp handler,  int code,  braranex.OWN segment) {
			if (this.position >= 0 && this.position < this.node.n()) {
				braranex.ONz child = this.node.RQ(this.position);
				if (!child.u() && this.occurrences <= 0) {
					child.M(handler, code, segment != null ? segment.R() : null);
				}
			}
		}
		/// <summary>
		/// The new cursor has this one as parent, so t() on it returns here.
		/// </summary>
		public braranex.OLU w() {
			if (this.position >= 0 && this.position < this.node.n()) {
				return new braranex.OLU(this, this.node.RQ(this.position), 0);
			}
			return null;
		}
		public braranex.OLU t() {
			return this.parent;
		}
		/// <summary>
		/// Skips forward to the next child whose e() is at most the current child's, ignoring
		/// children whose w() holds; with a current e() of -1, any next such child is taken. For
		/// example, from level 2 over children at levels 3, 3 and 2, it stops at the third. On
		/// false the position is unchanged, but occurrences has still been reset.
		/// </summary>
		public bool mv() {
			this.occurrences = 0;
			if (this.position < 0 || this.position >= this.node.n()) return false;
			braranex.ONz child = this.node.RQ(this.position);
			int level = child.e();
			for (int i = this.position + 1; i < this.node.n(); i++) {
				child = this.node.RQ(i);
				if (child.w()) {
					continue;
				}
				if (level == -1) {
					this.position = i;
					return true;
				}
				if (child.e() <= level) {
					this.position = i;
					return true;
				}
			}
			return false;
		}
		public bool Y( braranex.OWN segment) {
			if (this.position < 0 || this.position >= this.node.n()) return false;
			if (!this.h(segment.w())) return false;
			// On an R() == 2 node at position 0, once occurrences reach the child's positive P(),
			// the segment is refused here.
			if (this.node.R() == 2 && this.position == 0 && this.P() > 0 && this.Q() >= this.P()) {
				return false;
			}
			// A level of -1 skips the neighbour search entirely.
			int level = this.h();
			if (level != -1) {
				int match = braranex.OLU.FindMatch(this, level, segment);
				if (match >= 0) {
					this.position = match;
					return true;
				}
				// If any ancestor cursor finds a clean match for the segment, this cursor refuses
				// it, leaving the segment for that ancestor.
				for (braranex.OLU ancestor = this.parent; ancestor != null; ancestor = ancestor.parent) {
					if (braranex.OLU.FindMatch(ancestor, level, segment) >= 0) return false;
				}
			}
			// The name test already passed above and the position has not moved, so this returns
			// true and keeps the current child even when its definition reported errors.
			return this.h(segment.w());
		}
		/// <summary>
		/// Returns the current position when that child validates with no errors. Otherwise it
		/// scans forward and then backward through neighbours with the current child's e() value,
		/// skipping w() children and stopping at the first different value. It returns the first
		/// same-named child with no errors, or -1.
		/// </summary>
		private static int FindMatch( braranex.OLU cursor,  int level,  braranex.OWN segment) {
			if (cursor.position < 0 || cursor.position >= cursor.node.n()) return -1;
			if (!cursor.h(segment.w())) return -1;
			if (cursor.CountErrors(cursor.position, segment) == 0) return cursor.position;
			int currentLevel = cursor.h();
			for (int i = cursor.position + 1; i < cursor.node.n(); i++) {
				braranex.ONz child = cursor.node.RQ(i);
				if (child.w()) {
					continue;
				}
				if (child.e() != currentLevel) {
					break;
				}
				braranex.dk name = new braranex.dk();
				name.d(child.JN());
				if (name.R(segment.w()) && cursor.CountErrors(i, segment) == 0) {
					return i;
				}
			}
			for (int i = cursor.position - 1; i >= 0; i--) {
				braranex.ONz child = cursor.node.RQ(i);
				if (child.w()) {
					continue;
				}
				if (child.e() != currentLevel) {
					break;
				}
				braranex.dk name = new braranex.dk();
				name.d(child.JN());
				if (name.R(segment.w()) && cursor.CountErrors(i, segment) == 0) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// A child of kind 2 is checked against its first entry RR(0), and a child of kind 1
		/// against itself as OdO.
		/// </summary>
		private int CountErrors( int index,  braranex.OWN segment) {
			braranex.ONz child = this.node.RQ(index);
			braranex.OLW collector = new braranex.OLW();
			braranex.OdO definition = null;
			if (child.R() == 2) {
				braranex.OLk loop = (braranex.OLk) child;
				definition = loop.RR(0);
			} else if (child.R() == 1) {
				definition = (braranex.OdO) child;
			}
			if (definition != null) {
				segment.X(definition, collector);
				return collector.Q();
			}
			// Any other kind yields 10000, so it can never count as an error-free match.
			return 10000;
		}
	} // End class
} // End namespace
