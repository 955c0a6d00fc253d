/*
 * Expands a start:end code range into every code between them, stepping each position within its
 * class of uppercase letter, lowercase letter or digit. c and k give a class's top and bottom, and
 * T steps one position toward a limit. k(string, fO) drives the walk from the last position
 * backwards.
 */
namespace calvoTro {
	using System;
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;

internal sealed class Xau : fC {
  public Xau () : base() {}

  /// <summary>
  /// True only when a colon appears past index 0.
  /// </summary>
  public static bool x(string value) {
    return value.IndexOf(':') > 0;
  }

  /// <summary>
  /// Raises the character by one unless it already equals or exceeds the limit. The false result
  /// ends the caller's while loops.
  /// </summary>
  public static bool T(char[] chars, int index, char limit) {
    if(chars[index] >= limit)	return false;
    chars[index] ++;
    return true;
  }

  public static char c(char ch) {
    int code = ch;
    if(code >= 65 && code <= 90)	return 'Z';
    if(code >= 97 && code <= 122)	return 'z';
    if(code >= 48 && code <= 57)	return '9';
    return ch;
  }

  public static char k(char ch) {
    int code = ch;
    if(code >= 65 && code <= 90)	return 'A';
    if(code >= 97 && code <= 122)	return 'a';
    if(code >= 48 && code <= 57)	return '0';
    return ch;
  }

  private static bool MatchesLimitPrefix(char[] current, char[] limitChars, int count) {
    for(int i = 0; i < count; i++)	if(current[i] != limitChars[i])	return false;
    return true;
  }

  //constraint
  public static void k(string value, fO codes) {
    fg range = new fg();
    range.N(value);
    int colon = range.V(':');
    fg start = new fg();
    fg limit = new fg();
    
    start.R(range.e(), colon);
    limit.N(range.bR(colon+1));	//constraint
    
    // Ranges whose two ends differ in length produce no codes.
    if(start.a() != limit.a())	return;

    char[] startChars = start.e().ToCharArray();
    char[] limitChars = limit.e().ToCharArray();
    char[] current = new char[startChars.Length];
    for(int idx = 0; idx < current.Length; idx++)	current[idx] = startChars[idx];
    int length = current.Length;

    codes.b(start.e());
    // Example: "A8:B1" first adds A8, then A9 at position 1. At position 0, A steps to B and
    // position 1 resets to 0, giving B0. The inner loop, capped at the end's 1, then adds B1.
    for(int pos = length-1; pos >= 0; pos--){	// iterate through string backwards

      char top = c(current[pos]);
      // A position runs to the end's character only when every position before it already equals the
      // end's, or at the first position; otherwise it runs to the top of its class.
      if(MatchesLimitPrefix(current, limitChars, pos))	top = limitChars[pos];	// preselect it

      while(T(current, pos, top)){
	for(int n = pos+1; n < length; n++)	current[n] = k(current[n]);

	codes.b(new string(current));

	for(int inner = length-1; inner > pos; inner--){
	  char innerTop = c(current[inner]);
	  if(MatchesLimitPrefix(current, limitChars, inner))	innerTop = limitChars[inner];	// preselect it
	  while(T(current, inner, innerTop))	codes.b(new string(current));
	  for(int n = inner; n < length; n++)	current[n] = k(current[n]);
	}
      }
    }
  }
}
}
