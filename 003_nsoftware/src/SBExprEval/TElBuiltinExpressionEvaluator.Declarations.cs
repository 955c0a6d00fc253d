// Minimal declaration: the expression evaluator the FTPS client's "expr:" listing masks create. The class is
// in no file of the repo (SBExprEval holds only its base's other variants): the variables are held, evaluating raises
// "unsupported".
namespace SBExprEval
{
	public class TElBuiltinExpressionEvaluator : SBBaseClasses.TSBDisposableBase
	{
		public string Expression = "";
		public readonly System.Collections.Generic.Dictionary<string, object> Variables = new System.Collections.Generic.Dictionary<string, object>();

		public object ResultValue
		{
			get { throw new System.NotSupportedException("Expression masks are not supported"); }
		}
	}
}
