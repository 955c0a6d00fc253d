/*
 * Holds a mutable string and int pair that can be read, replaced and copied.
 */
using VPc = AeadCipher.CloneableBase;
namespace norviNor
{
	internal sealed class TextNumberPair : VPc
	{
		private string text;
		private int number;
		/// <summary>
		/// Defaults to empty text and zero.
		/// </summary>
		public TextNumberPair() : this("",0)
		{
			
		}
		public TextNumberPair(string value) : this(value,0)
		{			
		}
		public TextNumberPair(string value, int count)
		{
			this.text = value;
			this.number = count;
		}
		public string GetText()
		{
			return text;
		}
		public int GetNumber()
		{
			return number;
		}
		public void SetText(string value)
		{
			text = value;
		}
		public void SetNumber(int value)
		{
			number = value;
		}
		
		/// <summary>
		/// A shallow copy, but the setters replace fields rather than alter them, so later changes
		/// to one copy never reach the other.
		/// </summary>
		public override object Clone() { return this.MemberwiseClone();}
	}
}
