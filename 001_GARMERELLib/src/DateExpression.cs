/*
 * Implements the date functions of the expression language as one class that a DateOperator value
 * configures. The operator is fixed at construction and picks the result type, the argument types
 * that GetParameterTypes reports, and which conversion does the work. ToInteger handles the
 * operators that yield numbers and ToDateTime handles those that yield dates. Each argument is
 * read through Params at the moment of evaluation. Any operator a method does not handle falls
 * through to the base class.
 */
using System;

namespace GARMEREL.Lib
{
	[FunctionOperator(typeof(DateOperator))]
	class DateExpression : SOLRITRAFunctionExpression
	{
		private DateOperator dateOperator;

		public DateExpression(SOLRITRAExprParameters expParams, DateOperator op)
			: base(expParams)
		{
			dateOperator = op;
		}

		public override SOLRITRAExprType ExprType
		{
			get 
			{
				// The operators that extract a date part and the two "Between" operators give
				// whole numbers. Every other operator (Today, Now and the Add operators) gives a
				// date.
				switch (dateOperator)
				{
					case DateOperator.Day:
					case DateOperator.Month:
					case DateOperator.Year:
					case DateOperator.Hour:
					case DateOperator.Minute:
					case DateOperator.Second:
					case DateOperator.Millisecond:
					case DateOperator.DayOfWeek:
					case DateOperator.DayOfYear:
					case DateOperator.DaysBetween:
					case DateOperator.MonthsBetween:
						return SOLRITRAExprType.Integer;
				}
				return SOLRITRAExprType.DateTime;
			}
		}

		protected override SOLRITRAExprType[][] GetParameterTypes()
		{
			// Today and Now take no arguments, so null is returned for them. Every operator not
			// named here, such as Day or DayOfWeek, takes one DateTime.
			switch (dateOperator)
			{
				case DateOperator.Today:
				case DateOperator.Now:
					return null;
				case DateOperator.AddMonths:
				case DateOperator.AddYears:
					// The count for AddMonths and AddYears is declared as Integer. ToDateTime
					// reads it with ToDecimal and casts it to int, so any fraction is cut toward
					// zero.
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.DateTime, SOLRITRAExprType.Integer } };
				case DateOperator.AddDays:
				case DateOperator.AddHours:
				case DateOperator.AddMinutes:
				case DateOperator.AddSeconds:
				case DateOperator.AddMilliseconds:
					// These counts are Decimal because DateTime.AddDays and the related methods
					// take a double, so 1.5 days adds 36 hours.
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.DateTime, SOLRITRAExprType.Decimal } };
				case DateOperator.DaysBetween:
				case DateOperator.MonthsBetween:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.DateTime, SOLRITRAExprType.DateTime } };
				default:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.DateTime } };
			}
		}
		
		public override int? ToInteger()
		{
			switch (dateOperator)
			{
				case DateOperator.Day:
					// Value throws InvalidOperationException if the argument evaluates to null,
					// and this holds for every case below.
					return Params[0].ToDateTime().Value.Day;
				case DateOperator.Month:
					return Params[0].ToDateTime().Value.Month;
				case DateOperator.Year:
					return Params[0].ToDateTime().Value.Year;
				case DateOperator.Hour:
					return Params[0].ToDateTime().Value.Hour;
				case DateOperator.Minute:
					return Params[0].ToDateTime().Value.Minute;
				case DateOperator.Second:
					return Params[0].ToDateTime().Value.Second;
				case DateOperator.Millisecond:
					return Params[0].ToDateTime().Value.Millisecond;
				case DateOperator.DayOfWeek:
					// In .NET, Sunday is 0, so adding 1 numbers the days from 1 for Sunday to 7
					// for Saturday.
					return (int)Params[0].ToDateTime().Value.DayOfWeek + 1;
				case DateOperator.DayOfYear:
					return Params[0].ToDateTime().Value.DayOfYear;
				case DateOperator.DaysBetween:
					// The second argument minus the first, so the result is negative when the
					// second date is earlier. TimeSpan.Days drops the part of a day left over, so
					// 36 hours gives 1.
					TimeSpan? t = Params[1].ToDateTime() - Params[0].ToDateTime();
					return t.Value.Days;
				case DateOperator.MonthsBetween:
					// Only the year and month are compared, and the day of the month is ignored.
					// For example, from November of one year to February of the next gives 12*1 +
					// 2 - 11 = 3.
					int years = 12 * (Params[1].ToDateTime().Value.Year - Params[0].ToDateTime().Value.Year);
					return (years+Params[1].ToDateTime().Value.Month) - Params[0].ToDateTime().Value.Month;
				default:
					return base.ToInteger();
			}
		}

		public override DateTime? ToDateTime()
		{
			switch (dateOperator)
			{
				case DateOperator.Today:
					// DateTime.Today is local midnight already, so Date leaves it unchanged. Now
					// keeps the local time of day.
					return DateTime.Today.Date;
				case DateOperator.Now:
					return DateTime.Now;
				case DateOperator.AddMonths:
					return Params[0].ToDateTime().Value.AddMonths((int)Params[1].ToDecimal().Value);
				case DateOperator.AddYears:
					return Params[0].ToDateTime().Value.AddYears((int)Params[1].ToDecimal().Value);
				case DateOperator.AddDays:
					return Params[0].ToDateTime().Value.AddDays((double)Params[1].ToDecimal().Value);
				case DateOperator.AddHours:
					return Params[0].ToDateTime().Value.AddHours((double)Params[1].ToDecimal().Value);
				case DateOperator.AddMinutes:
					return Params[0].ToDateTime().Value.AddMinutes((double)Params[1].ToDecimal().Value);
				case DateOperator.AddSeconds:
					return Params[0].ToDateTime().Value.AddSeconds((double)Params[1].ToDecimal().Value);
				case DateOperator.AddMilliseconds:
					return Params[0].ToDateTime().Value.AddMilliseconds((double)Params[1].ToDecimal().Value);
				default:
					return base.ToDateTime();
			}
		}
	}
}
