/*
 * Constant expression node holding a fixed decimal, typed Decimal and returned by ToDecimal; the
 * constructor value replaces the field initializer.
 */
using System;

namespace GARMEREL.Lib
{
	class DecimalLiteral : SOLRITRABaseExpression
	{
		decimal decimalValue = new decimal();

		public DecimalLiteral(decimal value)
		{
			decimalValue = value;
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.Decimal;
			}
		}

		#endregion

		#region Methods

		public override decimal? ToDecimal()
		{
			return decimalValue;
		}

		#endregion
	}
}
