/*
 * Constant expression node for a fixed true or false value, typed Boolean and read back through
 * ToBool.
 */
using System;

namespace GARMEREL.Lib
{
	class BooleanLiteral : SOLRITRABaseExpression
	{
		bool boolValue;

		public BooleanLiteral(bool value)
		{
			boolValue = value;
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.Boolean;
			}
		}

		#endregion

		#region Methods

		public override bool? ToBool()
		{
			return boolValue;
		}

		#endregion
	}
}
