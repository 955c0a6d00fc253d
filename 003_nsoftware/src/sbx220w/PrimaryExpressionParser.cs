/*
 * Tries parsers in order and stops at the first non-null result: Kf.y, then UD.l for text wrapped
 * in parentheses, otherwise KU.y, KK.S and Kc.u.
 */
namespace sbx220w
{
internal sealed class PrimaryExpressionParser : Up {
public static Up  Parse(string expression, SBXMLPath.TElXPath xpath) 
{
Up result = null;
if (SBXMLPath.__Global.l(expression)==0) {
return result;
}
expression = Up.H(Up.p(expression));
result = Kf.y(expression,xpath);
if (result == null && SBXMLPath.__Global.l(expression) > 0) {
// Both the first and last characters must be parentheses; the inner text is run through Up.p then
// Up.H before UD.l gets it.
if (expression[0]== '('
    && expression[SBXMLPath.__Global.l(expression)-1] == ')') {
result = UD.l(Up.H(Up.p(SBXMLPath.__Global.R(expression,1,SBXMLPath.__Global.l(expression)-2))),xpath);
if (result==null) {
return result;
}
} else {
result = KU.y(expression,xpath);
if (result == null) {
result = KK.S(expression,xpath);
if (result == null ) {
result = Kc.u(expression,xpath);
}
}
}
}
return result;
}
}
} // sbx220w
