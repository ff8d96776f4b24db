/*
 * Evaluates math functions over decimal arguments. The operator fixes the result type, with Trunc,
 * Round and Random giving integers and the rest giving decimals, and ToDecimal or ToInteger
 * computes the value. Transcendental functions go through double and are cast back to decimal.
 * Random draws from a Random seeded by a cryptographic generator, and TestParameters checks its
 * optional bound.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace GARMEREL.Lib
{
	[FunctionOperator(typeof(MathOperator))]
	class MathExpression : SOLRITRAFunctionExpression
	{
		private MathOperator mathOperator;

		public MathExpression(SOLRITRAExprParameters expParams, MathOperator op)
			: base(expParams)
		{
			mathOperator = op;
		}

		public override SOLRITRAExprType ExprType
		{
			get
			{
				switch (mathOperator)
				{
					case MathOperator.Trunc:
					case MathOperator.Round:
					case MathOperator.Random:
						return SOLRITRAExprType.Integer;
					default:
						return SOLRITRAExprType.Decimal;
				}
			}
		}

		protected override SOLRITRAExprType[][] GetParameterTypes()
		{
			switch (mathOperator)
			{
				case MathOperator.Trunc:
				case MathOperator.Round:
				case MathOperator.Abs:
				case MathOperator.ArcTan:
				case MathOperator.Cos:
				case MathOperator.Exp:
				case MathOperator.Frac:
				case MathOperator.Int:
				case MathOperator.Log:
				case MathOperator.Sin:
				case MathOperator.Sqr:
				case MathOperator.Sqrt:
					// Pi and Random are not listed, so their signatures come from the base class.
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Decimal } };
				case MathOperator.Power:
					return new SOLRITRAExprType[][] { new SOLRITRAExprType[] { SOLRITRAExprType.Decimal, 
						SOLRITRAExprType.Decimal } };
				default:
					return base.GetParameterTypes();
			}
		}

		public override decimal? ToDecimal()
		{
			switch(this.mathOperator)
			{
				case MathOperator.Abs:
					return Math.Abs((decimal) Params[0].ToDecimal());
				case MathOperator.ArcTan:
					return (decimal) Math.Atan((double)Params[0].ToDecimal().Value);
				case MathOperator.Cos:
					return (decimal) Math.Cos((double)Params[0].ToDecimal().Value);
				case MathOperator.Exp:
					return (decimal) Math.Exp((double)Params[0].ToDecimal().Value);
				case MathOperator.Frac:
					// Keeps the sign of the input, so -2.75 gives -0.75.
					return Params[0].ToDecimal().Value
						- (int)Params[0].ToDecimal().Value;
				case MathOperator.Int:
					// Truncates toward zero, so -2.7 gives -2.
					return (int) Params[0].ToDecimal().Value;
				case MathOperator.Log:
					// A double result of infinity or NaN, such as Log of 0 or Sqrt of -1, makes
					// the cast to decimal throw OverflowException.
					return (decimal) Math.Log((double)Params[0].ToDecimal().Value);
				case MathOperator.Pi:
					return new decimal(3.1415926535897932384626433832795);
				case MathOperator.Sin:
					return (decimal) Math.Sin((double)Params[0].ToDecimal().Value);
				case MathOperator.Sqr:
					return (decimal) Math.Pow((double)Params[0].ToDecimal().Value, (double)2);
				case MathOperator.Sqrt:
					return (decimal) Math.Sqrt((double)Params[0].ToDecimal().Value);
				case MathOperator.Power:
					return (decimal)Math.Pow((double)Params[0].ToDecimal().Value,
						 (double)Params[1].ToDecimal().Value);
			}
			return base.ToDecimal();
		}

		private int GetRandomNumber()
		{
			Random random = GetRandomInstance();

			if(Params.Count > 0)
			{
				int temp;

				// The bound is taken from the argument's text; Next(temp) returns a value from 0
				// up to temp - 1, and text that is not an int gives 0.
				if (Int32.TryParse(Params[0].ToString(), out temp))
				{
					return random.Next(temp);
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return random.Next();
			}
		}

        private Random GetRandomInstance()
        {
            // Each call builds a new Random, using four bytes from the cryptographic generator
            // only as its seed.
            using (RandomNumberGenerator cryptRandomGenerator = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                cryptRandomGenerator.GetBytes(bytes);
                int seed = BitConverter.ToInt32(bytes, 0);
                return new Random(seed);
            }
        }

		public override bool TestParameters()
		{
			switch (this.mathOperator)
			{
				case MathOperator.Random:
					int temp;
					// Random with an argument whose text is not an int fails here, before the base
					// checks run.
					if (Params.Count > 0 && !Int32.TryParse(Params[0].ToString(), out temp))
					{
						return false;
					}
					break;
			}
			return base.TestParameters();
		}

		public override int? ToInteger()
		{
			switch (this.mathOperator)
			{
				case MathOperator.Trunc:
					return (int)Math.Truncate(Params[0].ToDecimal().Value);
				case MathOperator.Round:
					// Math.Round on a decimal rounds halves to even, so 2.5 gives 2 and 3.5 gives
					// 4.
					return (int)Math.Round(Params[0].ToDecimal().Value);
				case MathOperator.Abs:
					return Math.Abs((int)Params[0].ToInteger());
				case MathOperator.Random:
					return GetRandomNumber();
			}

			return base.ToInteger();
		}
	}
}
