/*
 * Stores a qualifier's numeric kind and its list of values, which Parse fills from a code and a
 * data string. ParseKind picks the kind from the code's first character, or from its second when
 * the first is 'D'. A leading 'D' also switches data handling from two-character steps to a
 * comma-separated list.
 */
namespace ibe160C
{
	using System;

	/// <summary>
	/// Summary description for neXQualifier.
	/// </summary>
	internal sealed partial class EdiQualifier : uK
	{
		private int kind;

		// Lists
		private EngineArrayList values = new EngineArrayList();

		public EdiQualifier()
		{
			kind = 0;
		}

		public int GetKind()
		{
			return kind;
		}

		public void SetKind(int value)
		{
			kind = value;
		}

		public string GetValue(int index)
		{
			return (string)values.T(index);
		}

		public int GetValueCount()
		{
			return values.j();
		}

		public void Parse(string code, string data)
		{
			bool delimited = false;
			// An empty code throws here, and a lone "D" throws on the next read, because indexing
			// past the end of a string fails.
			char kindChar = code[0];
			if (kindChar == 'D')
			{
				kindChar = code[1];
				delimited = true;
			}

			SetKind(ParseKind(kindChar));
			// Each Parse replaces the previous values rather than adding to them.
			values.Clear();
			if (!delimited)
			{
				int length = data.Length;
				int index = 0;
				while (index < length)
				{
					values.Add(Pb.W(data, index, index + 2));
					index += 2;
				}
			}
			else
			{
				data = Pb.W(data, 1, data.Length);
				string[] parts = Pb.fi(data, ",");
				int i = 0;
				while (i < parts.Length)
				{
					values.Add(parts[i].Trim());
					i++;
				}
			}
		}

		/// <summary>
		/// Maps digits, and letters in either case, to kinds 1 to 7. '4' and '7' have no letter
		/// form, and any other character gives 0.
		/// </summary>
		private int ParseKind(char kindChar)
		{
			switch (kindChar)
			{
			case '1':
			case 'E':
			case 'e':
				return 1;
			case '2':
			case 'P':
			case 'p':
				return 2;
			case '3':
			case 'R':
			case 'r':
				return 3;
			case '4':
				return 4;
			case '5':
			case 'C':
			case 'c':
				return 5;
			case '6':
			case 'L':
			case 'l':
				return 6;
			case '7':
				return 7;
			default:
				return 0;
			}
		}
	}
}
