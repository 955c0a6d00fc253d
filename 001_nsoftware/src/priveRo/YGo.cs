/*
 * Holds a string value that the constructor or X sets and E reads. Oj stores jRj.LU's result for
 * i, runs the base parse, then empties base.b.
 */
using System;

namespace priveRo
{
	internal sealed class YGo: YNc
	{
		private string text;
		public YGo(): this("","") 
		{}
		
		private bool detected = false;
		public YGo(string name, string value)
		{
			this.mZ(name);
			X(value);
			M("form-data");
		}
		protected internal override string BU() 
		{
			return "";
		}
		public string E()
		{
			return text;
		}
		public void X(string value)
		{
			text = value;
		}
		public override void Oj(string source)
		{
			detected = jRj.LU(source);
			base.Oj(source);
			// Runs after base.Oj, so anything the base parse added to b is discarded.
			base.b.Clear();
		}
		/// <summary>
		/// Runs the base parse only, leaving the flag unchanged and b uncleared.
		/// </summary>
		public void b(string source)
		{
			base.Oj(source);
		}
		public bool i()
		{
			return detected;
		}
		public override System.Object Clone()
		{
			return MemberwiseClone();
		}
		
	}
}
