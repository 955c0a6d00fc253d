/*
 * A plain holder for two characters and four integers, set only through the six-argument
 * constructor and read back one field per getter; the parameterless constructor leaves both
 * characters as the null character and every number at 0.
 */
namespace ibe160C
{
	//Holds two delimiter characters and four numeric settings.
	internal sealed class ICv : uK 
	{
		private char firstDelimiter;
		private char secondDelimiter;
		private int firstValue;
		private int secondValue;
		private int thirdValue;
		private int fourthValue;

		public ICv() 
		{
			this.firstDelimiter = '\0';
			this.secondDelimiter = '\0';
			this.firstValue = 0;
			this.secondValue = 0;
			this.thirdValue = 0;
			this.fourthValue = 0;
		}

		/// <summary>
		/// Argument order matches the getters: e and o give the characters, then U, w, v and l give
		/// the numbers.
		/// </summary>
		public ICv(char firstDelimiter, char secondDelimiter, int firstValue, int secondValue, int thirdValue, int fourthValue) 
		{
			this.firstDelimiter = firstDelimiter;
			this.secondDelimiter = secondDelimiter;
			this.firstValue = firstValue;
			this.secondValue = secondValue;
			this.thirdValue = thirdValue;
			this.fourthValue = fourthValue;
		}

		public char e() 
		{
			return firstDelimiter;
		}

		public char o() 
		{
			return secondDelimiter;
		}

		public int U() 
		{
			return firstValue;
		}

		public int w() 
		{
			return secondValue;
		}

		public int v() 
		{
			return thirdValue;
		}

		public int l() 
		{
			return fourthValue;
		}
	}
}
