/*
 * Conditional expression: Params[0] is a Boolean condition, and Params[1] or Params[2] is the
 * value used when it is true or false. The result type is fixed in the constructor from whichever
 * branch the condition chose at that moment. Each To* call, by contrast, evaluates the condition
 * again through GetResult and forwards to the chosen branch.
 */
using System;

namespace GARMEREL.Lib
{
	[FunctionOperator(typeof(LogicOperator))]
	class LogicExpression : SOLRITRAFunctionExpression
	{
		SOLRITRAExprType commonType;

		public LogicExpression(SOLRITRAExprParameters exprParams, LogicOperator op)
			: base(exprParams)
		{
			if (Params[0].ToBool().Value)
			{
				if (Params[1] != null)
				{
					commonType = Params[1].ExprType;
				}
				else
				{
					// A null branch makes the type Object, and the To* methods then return null.
					commonType = SOLRITRAExprType.Object;
				}
			}
			else
			{
				if (Params[2] != null)
				{
					commonType = Params[2].ExprType;
				}
				else
				{
					commonType = SOLRITRAExprType.Object;
				}
			}
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return commonType;
			}
		}
		
		#endregion

		protected override SOLRITRAExprType[][] GetParameterTypes()
		{
			// Both branches must share one type; the seven signatures pair a Boolean condition
			// with each supported type.
			return new SOLRITRAExprType[][] { 
				new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.Boolean, SOLRITRAExprType.Boolean } ,
			    new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.DateTime, SOLRITRAExprType.DateTime } ,
				new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal } ,
				new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.Enum, SOLRITRAExprType.Enum },
				new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.Integer, SOLRITRAExprType.Integer } ,
				new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.Object, SOLRITRAExprType.Object } ,
				new SOLRITRAExprType[] { SOLRITRAExprType.Boolean, SOLRITRAExprType.String, SOLRITRAExprType.String } } ;
		}
		private SOLRITRABaseExpression GetResult()
		{
			// Evaluates the condition on every call; the wrappers below call it twice, once for
			// the null test and once for the value.
			return (Params[0].ToBool().Value) ? Params[1] : Params[2];
		}

		#region Methods
		public override string ToString()
		{
			if (GetResult() != null)
			{
				return GetResult().ToString();
			}
			else
			{
				return null;
			}
		}

		public override decimal? ToDecimal()
		{
			if (GetResult() != null)
			{
				return GetResult().ToDecimal();
			}
			else
			{
				return null;
			}
		}

		public override int? ToInteger()
		{
			if (GetResult() != null)
			{
				return GetResult().ToInteger();
			}
			else
			{
				return null;
			}
		}

		public override bool? ToBool()
		{
			if (GetResult() != null)
			{
				return GetResult().ToBool();
			}
			else
			{
				return null;
			}
		}
		
		#endregion
	}
}
