/*
 * Evaluates one operator node of a parsed expression tree, and provides a public evaluator that
 * answers variable lookups and function calls through events. GetValue computes the left child's
 * value first. It also computes the right child's value, except for And/Or, and stores both in an
 * EvalState. It then dispatches on the operation to static helpers for comparison, arithmetic,
 * concatenation or boolean logic. Those helpers often call the children's GetValue again to coerce
 * them, so a child can be evaluated more than once per call. Null operands mostly yield a null
 * result, and other exceptions are rewrapped as EElExprCalcError carrying the expression text.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
namespace SBExprEval
{
	/// <summary>
	/// Tree node holding one operator and up to two child operands; Not and Neg read only the left
	/// child.
	/// </summary>
	internal class TElOperationExpNode : TElCustomExpNode
	{
		private TElExprOperation FOperation;
		
		/// <summary>
		/// Children are owned by this node: Destroy frees both, so a child must not be shared with
		/// another node.
		/// </summary>
		private TElCustomExpNode FLeft;
		
		private TElCustomExpNode FRight;
		
		public TElOperationExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, 
			TElExprOperation aOperation, TElCustomExpNode aLeft, TElCustomExpNode aRight) : 
			base(aEvaluator, BegPos, EndPos)
		{
			FOperation = aOperation;
			FLeft = aLeft;
			FRight = aRight;
		}
		
		/// <summary>
		/// Frees both children before the base teardown. The Left and Right setters replace a child
		/// without freeing the old one, so whoever swaps a child owns the discarded node.
		/// </summary>
		public override void Destroy()
		{
			{
				object __temp = FLeft;
				SBUtils.__Global.FreeAndNil(ref __temp);
				FLeft = (TElCustomExpNode)__temp;
			}
			{
				object __temp = FRight;
				SBUtils.__Global.FreeAndNil(ref __temp);
				FRight = (TElCustomExpNode)__temp;
			}
			base.Destroy();
		}
		
		public override object GetValue()
		{
			{
				EvalState state = new EvalState();
				state.Owner = this;
				state.Left = FLeft.GetValue();
				// And/Or leave the right operand unevaluated here so their branches below can skip
				// it entirely; a missing right child also leaves Right null.
				if ((FRight != null) && !((FOperation == TElExprOperation.opAnd) || (FOperation == TElExprOperation.opOr)))
				{
					state.Right = FRight.GetValue();
				}
				else
				{
					state.Right = null;
				}
				object Result = null;
				try
				{
					switch (FOperation)
					{
						case TElExprOperation.opEq:
						case TElExprOperation.opNeq:
						case TElExprOperation.opGe:
						case TElExprOperation.opLe:
						case TElExprOperation.opGt:
						case TElExprOperation.opLt:
							;
							Result = TElOperationExpNode.EvaluateComparison(ref state);
							break;
						case TElExprOperation.opNot:
							;
							// Not of a null operand gives true, because EvaluateAsBoolean keeps
							// null and Convert.ToBoolean(null) returns false.
							Result = TElOperationExpNode.BoxBoolean(ref state,  !(TElOperationExpNode.ConvertToBoolean(ref state, TElOperationExpNode.EvaluateAsBoolean(ref state, FLeft))));
							break;
						case TElExprOperation.opAnd:
							;
							// A false or null left gives false without touching the right child.
							// Otherwise the result is the right child's boolean form, which can
							// itself be null; with no right child the result stays null.
							if (!TElOperationExpNode.ConvertToBoolean(ref state, TElOperationExpNode.EvaluateAsBoolean(ref state, FLeft)))
							{
								Result = TElOperationExpNode.BoxBoolean(ref state, false);
							}
							else if (FRight != null)
							{
								Result = TElOperationExpNode.EvaluateAsBoolean(ref state, FRight);
							}
							break;
						case TElExprOperation.opOr:
							;
							// Mirror of And: a true left yields true at once, otherwise the right
							// child's boolean form decides.
							if (TElOperationExpNode.ConvertToBoolean(ref state, TElOperationExpNode.EvaluateAsBoolean(ref state, FLeft)))
							{
								Result = TElOperationExpNode.BoxBoolean(ref state, true);
							}
							else if (FRight != null)
							{
								Result = TElOperationExpNode.EvaluateAsBoolean(ref state, FRight);
							}
							break;
						case TElExprOperation.opNeg:
							;
							// The left child is evaluated again as a number, so a boolean true
							// becomes -1.0.
							if (TElOperationExpNode.IsNull(ref state, state.Left))
							{
								Result = null;
							}
							else
							{
								Result = TElOperationExpNode.BoxNumber(ref state, -(TElOperationExpNode.EvaluateAsNumber(ref state, FLeft)));
							}
							break;
						case TElExprOperation.opSub:
						case TElExprOperation.opMul:
						case TElExprOperation.opDiv:
						case TElExprOperation.opMod:
							;
							Result = TElOperationExpNode.EvaluateArithmetic(ref state);
							break;
						case TElExprOperation.opAdd:
							;
							// A null on either side yields null rather than 0. Only two strings
							// concatenate: "a" + "b" gives "ab", while "1" + 2 goes numeric and
							// gives 3.0.
							if (TElOperationExpNode.IsNull(ref state, state.Left) || TElOperationExpNode.IsNull(ref state, state.Right))
							{
								Result = null;
							}
							else if (TElOperationExpNode.IsString(ref state, state.Left) && TElOperationExpNode.IsString(ref state, state.Right))
							{
								Result = TElOperationExpNode.BoxString(ref state, TElOperationExpNode.ConvertToString(ref state, state.Left) + TElOperationExpNode.ConvertToString(ref state, state.Right));
							}
							else
							{
								Result = TElOperationExpNode.BoxNumber(ref state, TElOperationExpNode.EvaluateAsNumber(ref state, FLeft) + TElOperationExpNode.EvaluateAsNumber(ref state, FRight));
							}
							break;
						case TElExprOperation.opStrConcat:
							;
							// Unlike opAdd, any two non-null operands are joined as text, so the
							// number 1 and "x" give "1x".
							if (TElOperationExpNode.IsNull(ref state, state.Left) || TElOperationExpNode.IsNull(ref state, state.Right))
							{
								Result = null;
							}
							else
							{
								Result = TElOperationExpNode.BoxString(ref state, TElOperationExpNode.ConvertToString(ref state, state.Left) + TElOperationExpNode.ConvertToString(ref state, state.Right));
							}
							break;
					}
				}
				catch (System.Exception E)
				{
					// Errors that are already EElExprCalcError pass through unchanged. Anything
					// else, such as a zero divisor in opMod, is rewrapped with this node's
					// expression text and the original message.
					if (E is EElExprCalcError)
						throw;
					else
						throw new EElExprCalcError((TElExprEvalObject)null, "Errror during evaluation of \"%s\" expression: %s", Expression, E.Message);
				}
				return Result;
			}
		}
		
		public TElExprOperation Operation
		{
			get { return FOperation; }
			set { FOperation = value; }
		}
		
		public TElCustomExpNode Left
		{
			get { return FLeft; }
			set { FLeft = value; }
		}
		
		public TElCustomExpNode Right
		{
			get { return FRight; }
			set { FRight = value; }
		}
		
		/// <summary>
		/// Per-call scratch passed by ref to the static helpers. Owner reaches the operation, the
		/// children and the evaluator settings. Left and Right hold each child's first evaluation,
		/// and EvaluateComparison may overwrite them with boolean forms.
		/// </summary>
		internal struct EvalState
		{
			public TElOperationExpNode Owner;
			
			public object Left;
			
			public object Right;
		}
		
		internal static bool IsNull(ref EvalState State, object Value)
		{
			bool Result;
			Result = Value == null;
			return Result;
		}
		
		/// <summary>
		/// True for null or an empty string; any other value, including the number zero, gives
		/// false.
		/// </summary>
		internal static bool IsNullOrEmptyString(ref EvalState State, object Value)
		{
			bool Result;
			Result = (Value != null) ? (Value.GetType() == typeof(string) && SBStrUtils.__Global.StringIsEmpty (System.Convert.ToString(Value))) : true;
			return Result;
		}
		
		internal static bool IsBoolean(ref EvalState State, object Value)
		{
			bool Result;
			Result = (Value != null) && Value.GetType() == typeof(bool);
			return Result;
		}
		
		/// <summary>
		/// Null gives false and numbers are true when non-zero; a string must read "True" or
		/// "False", otherwise this throws.
		/// </summary>
		internal static bool ConvertToBoolean(ref EvalState State, object Value)
		{
			bool Result;
			Result = System.Convert.ToBoolean(Value);
			return Result;
		}
		
		internal static object BoxBoolean(ref EvalState State, bool Value)
		{
			object Result;
			Result = Value;
			return Result;
		}
		
		internal static object EvaluateAsBoolean(ref EvalState State, TElCustomExpNode Node)
		{
			object Result;
			try {
				Result = Node.GetValue();
				// With the evaluator's empty-as-false option, null and empty strings become false.
				// Without it, null is returned as null. Any other value goes through
				// Convert.ToBoolean, so a string such as "yes" throws and is rewrapped below.
				if (State.Owner.FEvaluator.FTreatEmptyAsFalse && TElOperationExpNode.IsNullOrEmptyString(ref State, Result)) {
					Result = false;
				}
				if (!TElOperationExpNode.IsNull(ref State, Result)) {
					Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.ConvertToBoolean(ref State, Result));
				}
			} catch (System.Exception E) {
				throw new EElExprCalcError((TElExprEvalObject)null, "Error during convertion of the result of evaluating the \"%s\" expression to boolean: %s", Node.Expression, E.Message);
			}
			return Result;
		}
		
		internal static bool IsString(ref EvalState State, object Value)
		{
			bool Result;
			Result = (Value != null) && Value.GetType() == typeof(string);
			return Result;
		}
		
		internal static string ConvertToString(ref EvalState State, object Value)
		{
			string Result;
			if (TElOperationExpNode.IsNull(ref State, Value)) {
				Result = "";
			} else {
				Result = System.Convert.ToString(Value);
			}
			return Result;
		}
		
		internal static object BoxString(ref EvalState State, string Value)
		{
			object Result;
			Result = Value;
			return Result;
		}
		
		internal static double EvaluateAsNumber(ref EvalState State, TElCustomExpNode Node)
		{
			try {
				object TmpValue = Node.GetValue();
				if (!TElOperationExpNode.IsNull(ref State, TmpValue)) {
					if (TElOperationExpNode.IsBoolean(ref State, TmpValue)) {
						if (TElOperationExpNode.ConvertToBoolean(ref State, TmpValue)) {
							return 1;
						} else {
							return 0;
						}
					} else {
						return System.Convert.ToDouble(TmpValue);
					}
				} else {
					return 0;
				}
			} catch (System.Exception E) {
				throw new EElExprCalcError((TElExprEvalObject)null, "During conversion result of expression \"%s\" to numberic value occurred an error: %s", Node.Expression, E.Message);
			}
		}
		
		internal static object BoxNumber(ref EvalState State, double Value)
		{
			object Result;
			Result = Value;
			return Result;
		}
		
		internal static object EvaluateComparison(ref EvalState State)
		{
			object Result = null;
			bool ResultAssigned = false;
			try {
				// If either side is boolean, both children are re-read as booleans and the null
				// check is skipped, so true == null compares "True" with "" or "False" and gives
				// false. Otherwise a null on either side makes the whole comparison null.
				if (TElOperationExpNode.IsBoolean(ref State, State.Left) || TElOperationExpNode.IsBoolean(ref State, State.Right)) {
					State.Left = TElOperationExpNode.EvaluateAsBoolean(ref State, State.Owner.FLeft);
					State.Right = TElOperationExpNode.EvaluateAsBoolean(ref State, State.Owner.FRight);
				} else if (TElOperationExpNode.IsNull(ref State, State.Left) || TElOperationExpNode.IsNull(ref State, State.Right)) {
					Result = null;
					return Result;
				}
				switch (State.Owner.FOperation) {
					case TElExprOperation.opEq:
						;
						// Equality compares string forms, so the number 1 equals the string "1",
						// and true equals the string "True".
						Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.ConvertToString(ref State, State.Left) == TElOperationExpNode.ConvertToString(ref State, State.Right));
						break;
					case TElExprOperation.opNeq:
						;
						// ResultAssigned is set only here. If the catch below swallows an
						// exception, Neq therefore reports true and every other comparison reports
						// false.
						ResultAssigned = true;
						Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.ConvertToString(ref State, State.Left) != TElOperationExpNode.ConvertToString(ref State, State.Right));
						break;
					case TElExprOperation.opGt:
						;
						// Two strings compare ordinally, so "10" > "9" is false. An empty string
						// on either side gives false. Otherwise both children are read as numbers,
						// so "10" > 9 is true.
						if (TElOperationExpNode.IsString(ref State, State.Left) && TElOperationExpNode.IsString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, string.CompareOrdinal(TElOperationExpNode.ConvertToString(ref State, State.Left), TElOperationExpNode.ConvertToString(ref State, State.Right)) > 0);
						} else if (TElOperationExpNode.IsNullOrEmptyString(ref State, State.Left) || TElOperationExpNode.IsNullOrEmptyString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, false);
						} else {
							Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) > TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						}
						break;
					case TElExprOperation.opLt:
						;
						// Same three-step scheme as Gt, with the ordinal or numeric test reversed.
						if (TElOperationExpNode.IsString(ref State, State.Left) && TElOperationExpNode.IsString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, string.CompareOrdinal(TElOperationExpNode.ConvertToString(ref State, State.Left), TElOperationExpNode.ConvertToString(ref State, State.Right)) < 0);
						} else if (TElOperationExpNode.IsNullOrEmptyString(ref State, State.Left) || TElOperationExpNode.IsNullOrEmptyString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, false);
						} else {
							Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) < TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						}
						break;
					case TElExprOperation.opGe:
						;
						if (TElOperationExpNode.IsString(ref State, State.Left) && TElOperationExpNode.IsString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, string.CompareOrdinal(TElOperationExpNode.ConvertToString(ref State, State.Left), TElOperationExpNode.ConvertToString(ref State, State.Right)) >= 0);
						} else if (TElOperationExpNode.IsNullOrEmptyString(ref State, State.Left) || TElOperationExpNode.IsNullOrEmptyString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, false);
						} else {
							Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) >= TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						}
						break;
					case TElExprOperation.opLe:
						;
						if (TElOperationExpNode.IsString(ref State, State.Left) && TElOperationExpNode.IsString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, string.CompareOrdinal(TElOperationExpNode.ConvertToString(ref State, State.Left), TElOperationExpNode.ConvertToString(ref State, State.Right)) <= 0);
						} else if (TElOperationExpNode.IsNullOrEmptyString(ref State, State.Left) || TElOperationExpNode.IsNullOrEmptyString(ref State, State.Right)) {
							Result = TElOperationExpNode.BoxBoolean(ref State, false);
						} else {
							Result = TElOperationExpNode.BoxBoolean(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) <= TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						}
						break;
				}
			} catch (System.Exception E) {
				// The default handler decides whether the error propagates. When it returns false,
				// the error is swallowed and the boxed ResultAssigned flag becomes the result.
				if (SBBaseClasses.__Global.DefaultExceptionHandler (E, State.Owner.InternalObjectID)) {
					throw;
				}
				Result = TElOperationExpNode.BoxBoolean(ref State, ResultAssigned);
			}
			return Result;
		}
		
		internal static long ConvertToInt64(ref EvalState State, double Value)
		{
			long Result;
			// Convert.ToInt64 rounds to nearest with ties to even, so 7.6 becomes 8 and 2.5
			// becomes 2; values outside the long range throw OverflowException.
			Result = (long)System.Convert.ToInt64(Value);
			return Result;
		}
		
		internal static object EvaluateArithmetic(ref EvalState State)
		{
			object Result = null;
			// Nulls are checked on the first evaluation. Both children are then evaluated again as
			// numbers, so booleans count as 1 and 0, and true * 3 gives 3.0.
			if ((State.Left == null) || (State.Right == null)) {
				Result = null;
			}
			else
			{
				switch (State.Owner.FOperation)
				{
					case TElExprOperation.opSub:
						Result = TElOperationExpNode.BoxNumber(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) - TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						break;
					case TElExprOperation.opMul:
						Result = TElOperationExpNode.BoxNumber(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) * TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						break;
					case TElExprOperation.opDiv:
						// Double division does not throw on a zero divisor; 1 / 0 gives infinity
						// and 0 / 0 gives NaN.
						Result = TElOperationExpNode.BoxNumber(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft) / TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight));
						break;
					case TElExprOperation.opMod:
						// Both operands are rounded to long first, so 7.6 mod 3 becomes 8 % 3 =
						// 2.0. A divisor that rounds to zero, such as 0.4, throws
						// DivideByZeroException, which GetValue rewraps.
						Result = TElOperationExpNode.BoxNumber(ref State, TElOperationExpNode.ConvertToInt64(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FLeft)) % TElOperationExpNode.ConvertToInt64(ref State, TElOperationExpNode.EvaluateAsNumber(ref State, State.Owner.FRight)));
						break;
				}
			}
			return Result;
		}
	}
	
	/// <summary>
	/// Concrete evaluator that resolves variables and function calls by invoking its events; with
	/// no subscriber, both yield null.
	/// </summary>
	public class TElExpressionEvaluator : TElCustomExpressionEvaluator
	{
		protected internal TElExprGetVariableEvent FOnGetVariable;
		
		protected internal TElExprFunctionCallEvent FOnFunctionCall;
		
		protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments
			)
		{
			object Result = null;
			// With several subscribers every handler runs, and the combined delegate returns the
			// last handler's result.
			if (FOnFunctionCall != null) {
				Result = FOnFunctionCall(this, ObjectName, Name, Arguments);
			} else {
				Result = null;
			}
			return Result;
		}
		
		protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index
			)
		{
			object Result;
			// Index carries any subscript arguments given with the variable, passed to the handler
			// as is.
			if (FOnGetVariable != null) {
				Result = FOnGetVariable(this, ObjectName, Name, Index);
			} else {
				Result = null;
			}
			return Result;
		}
		
		public TElExpressionEvaluator(SBBaseClasses.TSBComponentBase AOwner)
			: base(AOwner)
		{
		}
		
		public TElExpressionEvaluator()
		{
		}
		
		public event TElExprGetVariableEvent OnGetVariable
		{
			// Subscribers are combined into the backing field that GetVariableValue invokes.
			add { FOnGetVariable = System.Delegate.Combine(FOnGetVariable, value) as TElExprGetVariableEvent; }
			remove { FOnGetVariable = System.Delegate.Remove(FOnGetVariable, value) as TElExprGetVariableEvent; }
		}
		
		public event TElExprFunctionCallEvent OnFunctionCall
		{
			add { FOnFunctionCall = System.Delegate.Combine(FOnFunctionCall, value) as TElExprFunctionCallEvent; }
			remove { FOnFunctionCall = System.Delegate.Remove(FOnFunctionCall, value) as TElExprFunctionCallEvent; }
		}
	}
}
