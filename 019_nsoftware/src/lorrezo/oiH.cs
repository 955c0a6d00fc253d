using System;

using System.Text.RegularExpressions;

namespace lorrezo {
/// <summary>
/// This class is used to encapsulate the C# regex class operating on multi-line strings and must replicate
/// the behavior of java's regex class
/// </summary>
/// <code>
///  string p = "[zb](a+)";
///  string s = "abaaaba";
///  
///  //define a regular expression
///  Regex r = new Regex(p);
/// 
///  //get the matches
///  MatchCollection ms =  r.Matches( s );
///  
///  //pass the MatchCollection in
///  oiH m = new oiH(s, ms);
///  
///  Console.WriteLine(m.X("$1zzz$1"));
/// </code>
sealed class oiH
  {
  //// Public Methods ////

  // The constructor requires the text input and the pattern matches found in it
 /// <param name="s">the input that was matched against</param>
 /// <param name="ms">the matches found in the s parameter</param>
  public oiH(string s, MatchCollection ms) 
    {
    this.input = s;
    this.matches = ms;
    r();
    }
  
  ///<summary>Returns true if another match is found.</summary>
  public bool V()
    {
      return this.hasMatch;
    }

  ///<summary>Advances the matcher to the next match.</summary>
  public bool W() 
    {
    bool retVal = false;
    if(null != this.matches)
      {
      retVal = (MCount < matches.Count);

      if (retVal) 
	{
	// The previous End must be saved into prevEnd before Begin and End are overwritten, or the
	// text between matches would be lost.
	this.currentMatch = matches[MCount++];
	// remember where the previous match ended
	this.prevEnd = this.End;

	// For a match at Index 1 with Length 4, Begin is 1 and End is 5.
	this.Begin = currentMatch.Index; // adjust Begin index
	this.End = this.Begin + currentMatch.Length; // adjust End index
      }
      else 
	currentMatch = null; 	// If no more matches remove reference to current match
      }
    // When matches run out, Begin and End keep the last match's values, so m() returns the text
    // after the final match.
    return retVal;
    }
  
  ///<summary>Retrieve contents of a (matching) capturing group.  Capturing group numbers begin at 1.</summary>
  public string r(int group) 
    {
    // Only valid after W() returned true, since currentMatch is null once matches are exhausted.
    return this.currentMatch.Groups[group].Value;
    } 

  ///<summary>Initializes object to begin a new match attempt.</summary>
  public void r()
    {  
    this.MCount = 0;
    currentMatch = null;
    Begin = End = prevEnd = 0;	
    // hasMatch is set only here, so it reflects the first match and not later calls to W().
    hasMatch = W(); // get first match
    }

  ///<summary>Returns characters since previous match up to the current match, or if no previous match, 
  ///         since start of input.</summary> 
  public string c()
    {
    return oim.F(input,prevEnd,Begin);
    }

  ///<summary>Appends the replacement for the current match.
  ///</summary>
  /// <param name="SB">The buffer to receive the replacement</param>
  /// <param name="s">The replacement string</param>
  public void V(oap SB, string s) 
    {
    // Result expands group references, so "$1zzz$1" with group 1 "aaa" appends "aaazzzaaa".
    SB.Hw(currentMatch.Result(s));
    }
  
  ///<summary>Returns characters from the end of the current match (or the start of the input if no match has been
  ///         found) to the end of the input.</summary> 
  public string m()
    { return oim.vv(this.input,End); }

  ///<summary>Appends the input with every match replaced.
  ///</summary>
  /// <param name="SB">The buffer to receive the result</param>
  /// <param name="s">The replacement string</param>
  public void W(oap SB, string s) 
    {
    // reset matcher
    r();
    // A do-while runs once even without matches, so c() and m() still copy the whole input.
    do {           
      SB.Append(c());
      if (currentMatch != null)
        V(SB, s);
      } while (W());
    SB.Hw(m());
    // Resetting afterwards leaves the matcher positioned on the first match again.
    r();
    }
  
  //Replaces every substring of input sequence that matches the pattern with the given replacement.
  /// <param name="s">replace pattern possibly containing backreferences</param>
  public string X(string s)
    {
    oap SB = new oap();
    W(SB, s);
    return SB.r();
    }

  //// Private Fields ////
  ///<summary>Match collection created at initialization</summary>
  MatchCollection matches = null; 
  ///<summary>Matches located</summary>
  int MCount = 0;
  ///<summary>Current match.</summary>
  Match currentMatch = null; 
  ///<summary>Start of the current match</summary>
  int Begin=0; 
  ///<summary>End of the current match</summary>
  int End=0; 
  ///<summary>End of the previous match</summary>
  int prevEnd=0; 
  ///<summary>Indicates if another match is found.</summary>
  bool hasMatch = false;
  ///<summary>Search string</summary>
  string input = ""; 
  }
  }
