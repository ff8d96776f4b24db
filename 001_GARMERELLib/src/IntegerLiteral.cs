/*
 * Constant expression node holding a fixed int, typed Integer and returned by ToInteger;
 * EnumLiteral builds on it.
 */
namespace GARMEREL.Lib
{
	class IntegerLiteral : SOLRITRABaseExpression
	{
		int intValue = 0;

		public IntegerLiteral(int value)
		{
			intValue = value;
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.Integer;
			}
		}

		#endregion

		#region Methods

		public override int? ToInteger()
		{
			return intValue;
		}

		#endregion
	}
}
