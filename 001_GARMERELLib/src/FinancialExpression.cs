/*
 * Evaluates financial functions for the expression language, using the Microsoft.VisualBasic
 * Financial class and a FinancialOperator value fixed at construction. The functions with a fixed
 * number of arguments read Params positionally and pass them straight through. The cash-flow
 * functions (IRR, MIRR, NPV and Payback) instead take a table, a period column, a value column and
 * a rate. GetValueArray turns that table into one value per period, and IRR, MIRR, NPV and Payback
 * then work on that array. Each of these four returns zero when the table has no rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Collections;

namespace GARMEREL.Lib
{
	[FunctionOperator(typeof(FinancialOperator))]
	class FinancialExpression : SOLRITRAFunctionExpression
	{
		private FinancialOperator financialOperator;

		public FinancialExpression(SOLRITRAExprParameters expParams, FinancialOperator op) : 
			base(expParams)
		{
			financialOperator = op;
		}

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.Decimal;
			}
		}

		protected override SOLRITRAExprType[][] GetParameterTypes()
		{
			switch (financialOperator)
			{
				case FinancialOperator.FV:
				case FinancialOperator.NPer:
				case FinancialOperator.Pmt:
				case FinancialOperator.PV:
				case FinancialOperator.Rate:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Integer } };
				case FinancialOperator.IPmt:
				case FinancialOperator.PPmt:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal, SOLRITRAExprType.Integer } };
				case FinancialOperator.ConvertRate:
					// ConvertRate has two argument lists: rate, target periods and source periods,
					// or the rate alone. ToDecimal tells them apart by Params.Count.
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Decimal, SOLRITRAExprType.Integer, SOLRITRAExprType.Integer }, new SOLRITRAExprType[] { SOLRITRAExprType.Decimal} };
				case FinancialOperator.IRR:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Decimal } };
				case FinancialOperator.MIRR:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Decimal, SOLRITRAExprType.Decimal } };
				case FinancialOperator.NPV:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Decimal } };
				case FinancialOperator.Payback:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Object, SOLRITRAExprType.String, SOLRITRAExprType.String, SOLRITRAExprType.Decimal } };
			}
 			return base.GetParameterTypes();
		}

		public override decimal? ToDecimal()
		{
			decimal rate;
			int nPer, nTipoPer;
			int? enumDueDate;

			switch(this.financialOperator)
			{
				case FinancialOperator.FV:
					double futureValueRatePerPeriod = (double)Params[0].ToDecimal().Value;
					double futureValueNumberOfPeriods = (double)Params[1].ToDecimal().Value;
					double futureValuePayment = (double)Params[2].ToDecimal().Value;
					double futureValuePresentValue = (double)Params[3].ToDecimal().Value;
					enumDueDate = Params[4].ToInteger();
                    // Only an integer equal to DueDate.BegOfPeriod selects payment at the start of
                    // the period. Null and any other value fall back to EndOfPeriod, and every
                    // case below uses the same test.
                    return (decimal)Financial.FV(futureValueRatePerPeriod,
						futureValueNumberOfPeriods,
						futureValuePayment,
						futureValuePresentValue,
						(enumDueDate==(int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod);
				case FinancialOperator.IPmt:
					double ipmtPeriod = (double)Params[0].ToDecimal().Value;
					double ipmtRatePerPeriod = (double)Params[1].ToDecimal().Value;
					double ipmtNumberOfPeriods = (double)Params[2].ToDecimal().Value;
					double ipmtPresentValue = (double)Params[3].ToDecimal().Value;
					double ipmtFutureValue = (double)Params[4].ToDecimal().Value;
					enumDueDate = Params[5].ToInteger();
                    return (decimal)Financial.IPmt(ipmtPeriod, 
						ipmtRatePerPeriod,
						ipmtNumberOfPeriods,
						ipmtPresentValue,
						ipmtFutureValue,
						(enumDueDate == (int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod);
				case FinancialOperator.NPer:
					double nperRatePerPeriod = (double)Params[0].ToDecimal().Value;
					double nperPayment = (double)Params[1].ToDecimal().Value;
					double nperPresentValue = (double)Params[2].ToDecimal().Value;
					double nperFutureValue = (double)Params[3].ToDecimal().Value;
					enumDueDate = Params[4].ToInteger();
                    return (decimal)Financial.NPer(nperRatePerPeriod,
						nperPayment,
						nperPresentValue,
						nperFutureValue,
						(enumDueDate == (int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod);
				case FinancialOperator.Pmt:
					double pmtRatePerPeriod = (double)Params[0].ToDecimal().Value;
					double pmtNumberOfPeriods = (double)Params[1].ToDecimal().Value;
					double pmtPresentValue = (double)Params[2].ToDecimal().Value;
					double pmtFutureValue = (double)Params[3].ToDecimal().Value;
					enumDueDate = Params[4].ToInteger();
                    return (decimal)Financial.Pmt(pmtRatePerPeriod,
						pmtNumberOfPeriods,
						pmtPresentValue,
						pmtFutureValue,
						(enumDueDate == (int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod);
				case FinancialOperator.PPmt:
					double ppmtPeriod = (double)Params[0].ToDecimal().Value;
					double ppmtRatePerPeriod = (double)Params[1].ToDecimal().Value;
					double ppmtNumberOfPeriods = (double)Params[2].ToDecimal().Value;
					double ppmtPresentValue = (double)Params[3].ToDecimal().Value;
					double ppmtFutureValue = (double)Params[4].ToDecimal().Value;
					enumDueDate = Params[5].ToInteger();
                	return (decimal)Financial.PPmt(ppmtPeriod,
						ppmtRatePerPeriod,
						ppmtNumberOfPeriods,
						ppmtPresentValue,
						ppmtFutureValue,
						(enumDueDate == (int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod);
				case FinancialOperator.PV:
					double pvRatePerPeriod = (double)Params[0].ToDecimal().Value;
					double pvNumberOfPeriods = (double)Params[1].ToDecimal().Value;
					double pvPayment = (double)Params[2].ToDecimal().Value;
					double pvFutureValue = (double)Params[3].ToDecimal().Value;
					enumDueDate = Params[4].ToInteger();
                	return (decimal)Financial.PV(pvRatePerPeriod,						pvNumberOfPeriods,
						pvPayment,
						pvFutureValue,
						(enumDueDate == (int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod);			
				case FinancialOperator.Rate:
					double rateNumberOfPeriods = (double)Params[0].ToDecimal().Value;
					double ratePayment = (double)Params[1].ToDecimal().Value;
					double ratePresentValue = (double)Params[2].ToDecimal().Value;
					double rateFutureValue = (double)Params[3].ToDecimal().Value;
					enumDueDate = Params[4].ToInteger();
                	// The final 0.1 is the starting guess that Financial.Rate iterates from.
                	return (decimal)Financial.Rate(rateNumberOfPeriods,
						ratePayment,
						ratePresentValue,
						rateFutureValue,
						(enumDueDate == (int)DueDate.BegOfPeriod) ? DueDate.BegOfPeriod : DueDate.EndOfPeriod,
						0.1);
				case FinancialOperator.ConvertRate:
					rate = Params[0].ToDecimal().Value;
					// With a single argument, the defaults are 12 and 1. This turns a rate per 12
					// periods into a rate per period. For example, 0.12 gives (1.12)^(1/12) - 1,
					// which is about 0.009489.
					int p1 = (Params.Count <= 1) ? 12 : Params[1].ToInteger().Value;
					nPer = p1;
					int p2 = (Params.Count <= 1) ? 1 : Params[2].ToInteger().Value;
					nTipoPer = p2;
                	return (decimal)Math.Pow((double)(decimal.One + rate), (double)nTipoPer / (double)nPer) - decimal.One;
				case FinancialOperator.IRR:
					return IRR(Params[0].ToObject(), //Table
						Params[1].ToString(), //ColumnPeriod
						Params[2].ToString(), //ColumnValue
						Params[3].ToDecimal().Value); //PV Rate
				case FinancialOperator.MIRR:
					return MIRR(Params[0].ToObject(), //Table
						Params[1].ToString(), //ColumnPeriod
						Params[2].ToString(), //ColumnValue
						Params[3].ToDecimal().Value, //Desc Rate
						Params[4].ToDecimal().Value); //Investment Rate
				case FinancialOperator.NPV:
					return NPV(Params[0].ToObject(), //Table
						Params[1].ToString(), //ColumnPeriod
						Params[2].ToString(), //ColumnValue
						Params[3].ToDecimal().Value); //Desc Rate
				case FinancialOperator.Payback:
					return Payback(Params[0].ToObject(), //Table
						Params[1].ToString(), //ColumnPeriod
						Params[2].ToString(), //ColumnValue
						Params[3].ToDecimal().Value); //Desc Rate
			}
			return base.ToDecimal();
		}

		/// <summary>
		/// Builds an array of cash flows in which the index is the period number, so element i is
		/// the total for period i. Rows with the same period are summed. Rows with a negative
		/// period are compounded forward at the given rate and folded into period 0. Periods
		/// between 0 and the highest period that have no rows are filled with 0. SortedDictionary
		/// keeps the keys in ascending order, so copying its Values out gives the periods in order.
		/// For example, rows at periods 0 and 2 give [v0, 0, v2].
		/// </summary>
		private double[] GetValueArray(object table, string columnPeriod, string columnValue, decimal rate)
		{
			StatisticProvider provider = StatisticProvider.GetProvider(table);

			SortedDictionary<int, double> itemArray = new SortedDictionary<int, double>();
			int? maxPeriod = null;

			IEnumerable itemEnumerable = provider.GetItems(table);

			foreach (object item in itemEnumerable)
			{
				int itemPeriod = Convert.ToInt32(provider.GetValue(table, item, columnPeriod).Value);
				double itemValue = Convert.ToDouble(provider.GetValue(table, item, columnValue).Value);
				// maxPeriod is tracked before negative periods are remapped. If every period is
				// negative, it stays negative and the filling loop adds nothing, leaving only key
				// 0.
				if (!maxPeriod.HasValue || maxPeriod.Value < itemPeriod)
				{
					maxPeriod = itemPeriod;
				}

				if (itemPeriod < 0)
				{
					// Financial.FV with no payment returns the negative of pv*(1+rate)^n, so
					// multiplying by -1 restores the original sign. For example, -100 at period -2
					// with a rate of 0.1 becomes -121 at period 0.
					itemValue = Financial.FV((double)rate, ((int)(itemPeriod * -1)), 0, itemValue, DueDate.EndOfPeriod) * -1;
					itemPeriod = 0;
				}

				if (!itemArray.ContainsKey(itemPeriod))
				{
					itemArray.Add(itemPeriod, itemValue);
				}
				else
				{
					itemArray[itemPeriod] += itemValue;
				}				
			}

            if (!maxPeriod.HasValue)
            {
                return new double[] { };
            }
            else
            {
                for (int i = 0; i < maxPeriod.Value; i++)
                {
                    if (!itemArray.ContainsKey(i))
                    {
                        itemArray.Add(i, 0);
                    }
                }
                
                double[] returnArray = new double[itemArray.Count];
                itemArray.Values.CopyTo(returnArray, 0);

                return returnArray;
            }
		}

		private decimal IRR(object table, string columnPeriod, string columnValue, decimal txPV)
		{
			double[] valueArray = GetValueArray(table, columnPeriod, columnValue, txPV);
			if (valueArray.Length > 0)
			{
                // The rate passed in is used only to fold negative periods into period 0. IRR
                // itself starts from a guess of 0.0.
                return (decimal)Financial.IRR(ref valueArray, 0.0);
			}
			return decimal.Zero;
		}

		private decimal MIRR(object table, string columnPeriod, string columnValue, decimal txDesc, decimal txInvest)
		{
			double[] valueArray = GetValueArray(table, columnPeriod, columnValue, txDesc);
			if (valueArray.Length > 0)
			{
                // The same rate is used to fold negative periods into period 0 and as the finance
                // rate. txInvest is the reinvestment rate.
                return (decimal)Financial.MIRR(ref valueArray, (double)txDesc, (double)txInvest);
			}
			return decimal.Zero;
		}

		private decimal NPV(object table, string columnPeriod, string columnValue, decimal txDesc)
		{
			double[] valueArray = GetValueArray(table, columnPeriod, columnValue, txDesc);

			if (valueArray.Length > 0)
			{

				// Financial.NPV discounts its first value by one period, so period 0 is split off
				// and added undiscounted. For example, [-100, 60, 60] at a rate of 0.1 gives -100
				// + 54.545 + 49.587, which is about 4.13.
				double[] npvArray = new double[valueArray.Length-1];
				Array.Copy(valueArray, 1, npvArray, 0, npvArray.Length);

				double npv = Financial.NPV((double)txDesc, ref npvArray);

				return (decimal)( valueArray[0] + npv);
			}
			return decimal.Zero;
		}

		private decimal Payback(object table, string columnPeriod, string columnValue, decimal txDesc)
		{
			double[] valueArray = GetValueArray(table, columnPeriod, columnValue, txDesc);
			if (valueArray.Length>0)
			{
				double[] pvArray = new double[valueArray.Length];
				double[] summarizePVArray = new double[valueArray.Length];
				pvArray[0] = valueArray[0];
				summarizePVArray[0] = valueArray[0];
				for (int i = 1; i < valueArray.Length; i++)
				{
                    // PV with no payment returns the negative of value/(1+rate)^i, so multiplying
                    // by -1 gives the discounted value of period i with its sign kept. The
                    // summarize array holds the running total of these values.
                    pvArray[i] = Financial.PV((double)txDesc, (double)i, 0, valueArray[i], DueDate.EndOfPeriod) * -1.0;
					summarizePVArray[i] = summarizePVArray[i - 1] + pvArray[i];
				}

				// A result is given only when the running total ends positive. The loop walks back
				// to the last period whose total is still negative, then adds the fraction of the
				// next period's discounted value needed to reach zero. For example, totals [-100,
				// -45.455, 4.132] with next value 49.587 give 1 + 45.455/49.587, which is about
				// 1.917.
				if (summarizePVArray[summarizePVArray.Length - 1] > 0)
				{
					for (int i = summarizePVArray.Length - 1; i >= 0; i--)
					{
						if (summarizePVArray[i] < 0.0)
						{
							return (decimal)((-1.0 * summarizePVArray[i]) / pvArray[i + 1]) + i;
						}
					}
				}
			}

			return decimal.Zero;
		}
	}
}
