/*
 * Wraps .NET regular expressions behind integer option flags: the constructor turns the flags into
 * RegexOptions once, and IsMatch and Matches pass the stored pattern and options to the static
 * Regex methods on each call. Replace builds an instance with no flags and hands its match result
 * to RegexMatchResult.
 */
using Archive.Coders;

namespace Archive.Coders { internal class RegexWrapper {
public const int None=0;
public const int SingleLine=1;
public const int MultiLine=2;
public const int IgnoreCase=4;
System.Text.RegularExpressions.RegexOptions options;
public RegexWrapper(string pattern):this(pattern,0){}
string pattern="";
public RegexWrapper(string pattern,int flags){
options=System.Text.RegularExpressions.RegexOptions.None;
// Singleline and Multiline exclude each other here, so flags 3 sets only Singleline.
if((flags&1)==1){
options|=System.Text.RegularExpressions.RegexOptions.Singleline;
}else if((flags&2)==2){
options|=System.Text.RegularExpressions.RegexOptions.Multiline;
}
if((flags&4)==4){
options|=System.Text.RegularExpressions.RegexOptions.IgnoreCase;
}
// Always added, so case folding under IgnoreCase does not follow the current culture.
options|=System.Text.RegularExpressions.RegexOptions.CultureInvariant;
this.pattern=pattern;
}
public string GetPattern(){
return pattern;
}
public bool IsMatch(string input){
return System.Text.RegularExpressions.Regex.IsMatch(input,pattern,options);
}
public RegexMatchResult Matches(string input){
return new RegexMatchResult(input,System.Text.RegularExpressions.Regex.Matches(input,pattern,options));
}
public static string Replace(string input,string pattern,string replacement){
RegexWrapper regex=new RegexWrapper(pattern, 0);
RegexMatchResult result=regex.Matches(input);
// When _8F returns false, the input string is returned unchanged.
if(!result._8F()){
return input;
}
return result._Nw(replacement);
}
}}
