using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Stores the path, state, and index data for an XML processing level on the path stack.
	/// </summary>
	internal class PathStack {
		/// <summary>
		/// initialize a new empty stack.
		/// </summary>
		public void Clear() {
			_depth = 0;
		}

		/// <summary>
		/// push a new path onto the stack.
		/// </summary>
		public void Push(string path) {
			// check for expand
			if (_depth == _capacity) {
				// expand the arrays
				_capacity *= 2;
				// All three arrays grow together, so one capacity and one depth index stay valid
				// for paths, indices and counts.
				string[] grownPaths = new string[_capacity];
				ArrayUtil.Copy(_paths, 0, grownPaths, 0, _depth);
				_paths = grownPaths;
				int[] grownIndices = new int[_capacity];
				ArrayUtil.Copy(_indices, 0, grownIndices, 0, _depth);
				_indices = grownIndices;
				int[] grownCounts = new int[_capacity];
				ArrayUtil.Copy(_counts, 0, grownCounts, 0, _depth);
				_counts = grownCounts;
			}
			// mark path as used
			_counts[_depth]++;
			// store it in the stack, reset its state
			_paths[_depth] = path;
			// Every push starts the new level with tag state 0, whatever the recycled slot held
			// before.
			_indices[_depth] = 0;
			// increment element count
			_depth++;
		}

		/// <summary>
		/// pop the current processing level.
		/// </summary>
		public void Pop() {
			// Resets the count of the level just above the one being popped, so numbering of
			// children restarts under each new parent. Counts at the popped level survive for its
			// next sibling. The check keeps the index inside the arrays when the stack is full.
			if (_depth < _capacity) {
				// this level is recycled, so reset the index
				_counts[_depth] = 0;
			}
			// decrement the stack
			_depth--;
		}

		/// <summary>
		/// sets the element ID for the current element processing level.
		/// </summary>
		/// <param name="mark">the element ID</param>
		public void SetMark(int mark) {
			// A single value shared by the whole stack, not kept per level.
			_mark = mark;
		}

		/// <summary>
		/// returns the current element ID.
		/// </summary>
		/// <returns>the element ID</returns>
		public int GetMark() {
			return _mark;
		}

		/// <summary>
		/// return the current XML path.
		/// </summary>
		/// <returns>string representing the current XML path</returns>
		public string Peek() {
			return _paths[_depth-1];
		}

		/// <summary>
		/// return the path at the given stack level.
		/// </summary>
		/// <param name="level">0-based stack level</param>
		/// <returns>string representing the XML path at that stack level</returns>
		public string NameAt(int level) {
			return _paths[level];
		}

		/// <summary>
		/// set the tag state to the given index.
		/// </summary>
		/// <param name="index">tag state to set.</param>
		public void SetTopIndex(int index) {
			_indices[_depth-1] = index;
		}

		/// <summary>
		/// return the tag state for the current level.
		/// </summary>
		/// <returns>integer tag state</returns>
		public int GetTopIndex() {
			return _indices[_depth-1];
		}

		/// <summary>
		/// return the tag state at the given stack level.
		/// </summary>
		/// <param name="level">0-based stack level.</param>
		/// <returns>integer indicating the tag state at the given stack level</returns>
		public int GetIndexAt(int level) {
			return _indices[level];
		}

		/// <summary>
		/// increment the index at the current stack level.
		/// </summary>
		public void IncrementTopIndex() {
			_indices[_depth-1]++;
		}

		/// <summary>
		/// return the total elements in the stack.
		/// </summary>
		/// <returns>number of items in the stack</returns>
		public int GetDepth() {
			return _depth;
		}

		/// <summary>
		/// convert stack of XML paths to formal path string.
		/// </summary>
		/// <returns>complete path from highest to lowest level of stack</returns>
		public string ToPath() {
			// Builds a path from the bottom level up. An empty name prints as its 1-based
			// occurrence count. Example: names "a" and "" with counts 1 and 2 give "/a/[2]". Depth
			// 0 gives "".
			string s = "";
			for (int i = 0; i < _depth; i++) {
				if (_paths[i].Length>0)
					s = s + "/" + _paths[i];
				else
					s = s + "/[" + _counts[i] + "]";
			}
			return s;
		}

		private string[] _paths;
		private int[] _indices;
		private int _depth;
		private int[] _counts;
		private int _capacity;
		private int _mark;

		/// <summary>
		/// create a new instance, default capacity is 16 levels.
		/// </summary>
		public PathStack() {
			_paths = new string[16];
			_indices = new int[16];
			_counts = new int[16];
			_capacity = 16;
		}
	}
}
