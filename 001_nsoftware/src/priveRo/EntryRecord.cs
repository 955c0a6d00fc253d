/*
 * Holds a name, two long values and a flag, set only by a constructor and read through getters,
 * with Clone returning a field-by-field copy.
 */
using jRU = AeadCipher.CloneableBase;
namespace priveRo
{
	internal sealed class EntryRecord : jRU
	{
		private string name;

		private long firstNumber;

		private long secondNumber;

		private bool flag;

		public EntryRecord(string name, long firstNumber, long secondNumber, bool flag)
		{
			this.name = name;
			this.firstNumber = firstNumber;
			this.secondNumber = secondNumber;
			this.flag = flag;
		}

		/// <summary>
		/// Sets the name to an empty string rather than null.
		/// </summary>
		public EntryRecord()
		{
			name = "";
			firstNumber = 0L;
			secondNumber = 0L;
			flag = false;
		}

		public string GetName()
		{
			return name;
		}

		public long GetFirstNumber()
		{
			return firstNumber;
		}

		public long GetSecondNumber()
		{
			return secondNumber;
		}

		public bool GetFlag()
		{
			return flag;
		}

		public override object Clone()
		{
			// A shallow copy is enough here because all four fields are strings or value types.
			return MemberwiseClone();
		}
	}
}
