/*
 * Enum constant stored as its int value through IntegerLiteral, typed Enum and reporting the enum
 * type as NativeType.
 */
using System;

namespace GARMEREL.Lib
{
	class EnumLiteral : IntegerLiteral
	{
		Type enumType = null;

		public EnumLiteral(Type enumType, object value)
			: base((int)value)
		{
			this.enumType = enumType;
		}

		/// <summary>
		/// Parses the text with Enum.Parse and stores the resulting member's int value; text that
		/// does not parse throws.
		/// </summary>
		public EnumLiteral(Type enumType, string value)
			: base((int)Enum.Parse(enumType, value))
		{
			this.enumType = enumType;
		}

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.Enum;
			}
		}

		public override Type NativeType
		{
			get
			{
				return enumType;
			}
		}
	}
}
