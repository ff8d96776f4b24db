/*
 * Constant expression node holding a fixed string, typed String and returned by the ToString
 * override; other conversions fall to the base class.
 */
using System;

namespace GARMEREL.Lib
{
	class StringLiteral : SOLRITRABaseExpression
	{
		string stringValue = "";

		public StringLiteral(string value)
		{
			stringValue = value;
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.String;
			}
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return stringValue;
		}

		#endregion
	}
}
