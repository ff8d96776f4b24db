/*
 * Constant expression node wrapping a fixed DateTime, typed DateTime and returned unchanged by
 * ToDateTime; other conversions fall to the base class.
 */
using System;

namespace GARMEREL.Lib
{
	class DateTimeLiteral : SOLRITRABaseExpression
	{
		DateTime dateTimeValue;

		public DateTimeLiteral(DateTime value)
		{
			dateTimeValue = value;
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.DateTime;
			}
		}

		#endregion

		#region Methods

		public override DateTime? ToDateTime()
		{
			return dateTimeValue;
		}

		#endregion
	}
}
