/*
 * Runs the expression through Up.H then Up.p and returns null when __Global.l gives zero;
 * otherwise a leading '/' sends it to Ub.o, anything else to UL.S.
 */
namespace sbx220w
{
internal sealed class PathExpressionParser : Up {
public static Up  Parse(string expression, SBXMLPath.TElXPath xpath) 
{
expression = Up.p(Up.H(expression));
Up result = null;
if (SBXMLPath.__Global.l(expression) == 0)
{
return result;
}
if( expression[0] == '/') {
result = Ub.o(expression,xpath);
}  else {
result = UL.S(expression,xpath);
}
return result;
}
}
} // sbx220w
