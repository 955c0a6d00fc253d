using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// An array stack that only holds integers. Automatically expands.
	/// </summary>
	internal class IntStack {
		/// <summary>
		/// pop (remove) the top element and return it.
		/// </summary>
		public int Pop() { return _items[--_count]; }

		/// <summary>
		/// get the top element (the stack must not be empty).
		/// </summary>
		public int Peek() { return _items[_count - 1]; }

		/// <summary>
		/// get the number of elements in the stack.
		/// </summary>
		public int Size() { return _count; }

		/// <summary>
		/// empty this stack.
		/// </summary>
		public void Clear () {
			_count = 0;
		}

		/// <summary>
		/// push an element onto the stack.
		/// </summary>
		public void Push(int value) {
			// Stores first and grows once the array becomes full, so a free slot always exists
			// before the next push. Example: the 16th push fills slot 15 and capacity becomes 32.
			_items[_count++] = value;
			if (_count == _capacity) {
				_capacity *= 2;
				int[] grown = new int[_capacity];
				ArrayUtil.Copy(_items, 0, grown, 0, _count);
				_items = grown;
			}
		}
	
		private int[] _items;
		private int _count;
		private int _capacity;

		/// <summary>
		/// constructs a new IntStack, default capacity is 16 elements.
		/// </summary>
		public IntStack() {
			_items = new int[16];
			_capacity = 16;
		}
	
	}

}
