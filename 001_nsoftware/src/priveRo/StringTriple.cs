/*
 * Holds three replaceable strings, exposed through paired getters and setters, and can copy
 * itself.
 */
using System;

namespace priveRo {
	internal class StringTriple : jRU {
  		protected internal String first;
  		protected internal String second;
  		protected internal String third;

  		/// <summary>
  		/// Starts every field as an empty string rather than null.
  		/// </summary>
  		public StringTriple() : this("", "", "") {
  		}

  		public StringTriple(String firstValue, String secondValue, String thirdValue) {
    		first = firstValue;
    		this.second = secondValue;
    		third = thirdValue;
  		}

  		public String GetFirst()
  		{
  		    return first;
  		}

  		public String GetSecond()
  		{
  		    return this.second;
  		}

  		public String GetThird()
  		{
  		    return third;
  		}

  		public void SetFirst(String value)
  		{
  		    first = value;
  		}

  		public void SetSecond(String value)
  		{
  		    this.second = value;
  		}

  		public void SetThird(String value)
  		{
  		    third = value;
  		}

  		/// <summary>
  		/// The shallow copy shares the string references, but because strings are immutable, a
  		/// later setter call on either object leaves the other unchanged.
  		/// </summary>
  		public override Object Clone() { return MemberwiseClone(); }
	}
}
