/*
 * Defines the error types and expression-tree nodes of an expression evaluator. Parsing errors
 * carry error code 135169 plus a position and calculation errors carry code 135170, both with
 * supplementary code 0. Each node keeps its evaluator and the span of the evaluator's FExpression
 * text it was built from; GetValue evaluates it, returning a stored constant or asking the
 * evaluator for a function result or a variable value by object name, name and the parameters from
 * TElParametrizedExpNode.
 */
using SBUtils;
using SBBaseClasses;
namespace SBExprEval
{
	public class TElExprEvalObject
	{
		public TElExprEvalObject()
		{
		}
	}
	
	public class EElExprEvalError : ESecureBlackboxError
	{
		public EElExprEvalError(TElExprEvalObject Dummy, int AErrorCode, string Msg, string Args) : base(AErrorCode, 0, Msg, Args)
		{
		}

		public EElExprEvalError(TElExprEvalObject Dummy, int AErrorCode, string Msg, string Arg1, string Arg2) : base(AErrorCode, 0, Msg, Arg1, Arg2)
		{
		}
	}

	public class EElExprParsingError : EElExprEvalError
	{
		protected internal uint FPosition;
		public EElExprParsingError(TElExprEvalObject Dummy, string Msg, string Args, int aPosition) : base(Dummy, 135169, Msg, Args)
		{
			// The int position is cast to uint, so in the default unchecked context a negative
			// value such as -1 is stored as 4294967295.
			FPosition = (uint)aPosition;
		}

		public EElExprParsingError(TElExprEvalObject Dummy, string Msg, string Arg1, string Arg2, int aPosition) : base(Dummy, 135169, Msg, Arg1, Arg2)
		{
			FPosition = (uint)aPosition;
		}

		public uint Position
		{
			get
			{
				return FPosition;
			}
			set
			{
				FPosition = value;
			}
		}
	}

	public class EElExprCalcError : EElExprEvalError
	{
		public EElExprCalcError(TElExprEvalObject Dummy, string Msg, string Args) : base(Dummy, 135170, Msg, Args)
		{
		}

		public EElExprCalcError(TElExprEvalObject Dummy, string Msg, string Arg1, string Arg2) : base(Dummy, 135170, Msg, Arg1, Arg2)
		{
		}
	}

	public class TElCustomExpNode : TSBDisposableBase
	{
		protected internal int FBegPos, FEndPos;
		protected internal TElCustomExpressionEvaluator FEvaluator;
		protected internal string GetExpression()
		{
			// Takes the evaluator's current text from FBegPos with a count of FEndPos - FBegPos,
			// so BegPos 4 and EndPos 9 give a count of 5 and EndPos acts as exclusive.
			string Result = SBStrUtils.__Global.StringSubstring(FEvaluator.FExpression, FBegPos, FEndPos - FBegPos);
			return Result;
		}

		public TElCustomExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos)
		{
			FEvaluator = aEvaluator;
			FBegPos = BegPos;
			FEndPos = EndPos;
		}

		/// <summary>
		/// A base node evaluates to null; subclasses override this to supply their value.
		/// </summary>
		public virtual object GetValue()
		{
			object Result = null;
			return Result;
		}

		public int BegPos
		{
			get
			{
				return FBegPos;
			}
			set
			{
				FBegPos = value;
			}
		}

		public int EndPos
		{
			get
			{
				return FEndPos;
			}
			set
			{
				FEndPos = value;
			}
		}

		/// <summary>
		/// Computed on every read from the evaluator's text, so changing BegPos or EndPos through
		/// their setters changes what this returns.
		/// </summary>
		public string Expression
		{
			get
			{
				TElCustomExpNode __self = this;
				string __result = __self.GetExpression();
				return __result;
			}
		}
	}

	class TElConstantExpNode : TElCustomExpNode
	{
		private object FValue;
		public TElConstantExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, object aValue) : base(aEvaluator, BegPos, EndPos)
		{
			FValue = aValue;
		}

		public override object GetValue()
		{
			object Result = FValue;
			return Result;
		}
	}

	class TElFunctionExpNode : TElParametrizedExpNode
	{
		public override object GetValue()
		{
			TElFunctionExpNode __self = this;
			// Evaluation is handed to the evaluator on each call, with GetParameters called every
			// time; the node keeps no result.
			object Result = FEvaluator.GetFunctionResult(__self.ObjectName, __self.Name, __self.GetParameters());
			return Result;
		}

		public TElFunctionExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos, FullName)
		{
		}
	}

	public class TElVariableExpNode : TElParametrizedExpNode
	{
		public override object GetValue()
		{
			TElVariableExpNode __self = this;
			object Result = FEvaluator.GetVariableValue(__self.ObjectName, __self.Name, __self.GetParameters());
			return Result;
		}

		/// <summary>
		/// Assignment goes through the evaluator with the same object name, name and parameters
		/// that GetValue uses, so reads and writes address the same variable.
		/// </summary>
		public virtual void SetValue(object Value)
		{
			TElVariableExpNode __self = this;
			FEvaluator.SetVariableValue(__self.ObjectName, __self.Name, __self.GetParameters(), Value);
		}

		public TElVariableExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos, FullName)
		{
		}
	}
}
