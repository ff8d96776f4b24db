/*
 * Exposes one named property of an object as a typed expression node. The constructor evaluates
 * the source expression once, keeps the resulting object, and finds the property by reflection. It
 * then maps the property's .NET type to an expression type, or throws if the type is not
 * supported. Each To conversion reads the property's current value at the time it is called and
 * converts it only when the conversion matches the mapped type. Any other conversion is passed to
 * the base class.
 */
using System;
using System.Reflection;

namespace GARMEREL.Lib
{
	class ObjectProperty : SOLRITRABaseExpression
	{
		SOLRITRAExprType propType;

		object propObject = null;
		PropertyInfo propPropInfo = null;

		public ObjectProperty(SOLRITRABaseExpression obj, string propName)
		{
			propObject = obj.ToObject();
			// GetProperty looks up a public property by exact name. If no property has that name
			// it returns null, which leads to the parser exception below.
			propPropInfo = propObject.GetType().GetProperty(propName);

			if (propPropInfo == null)
			{
				throw new SOLRITRAExprParserException(Properties.Resources.SLibNaoEUmaPropriedadeValidaDoObjeto1, propName, obj.GetType().Name);	
			}
			// The checks run in order and compare exact types. Types not listed and not classes,
			// such as long or nullable value types, reach the final throw.
			if (propPropInfo.PropertyType == typeof(bool))
			{
				propType = SOLRITRAExprType.Boolean;
			}
			else if (propPropInfo.PropertyType.IsEnum)
			{
				propType = SOLRITRAExprType.Enum;
			}                
			else if (propPropInfo.PropertyType == typeof(int) ||
				propPropInfo.PropertyType==typeof(char))
			{
				// A char maps to its character code when read through Convert.ToInt32, so 'A'
				// becomes 65.
				propType = SOLRITRAExprType.Integer;
			}
			else if ((propPropInfo.PropertyType == typeof(Double)) ||
					 (propPropInfo.PropertyType == typeof(Single)) ||
					 (propPropInfo.PropertyType == typeof(decimal)))
			{
				propType = SOLRITRAExprType.Decimal;
			}
			else if (propPropInfo.PropertyType == typeof(DateTime))
			{
				propType = SOLRITRAExprType.DateTime;
			}
			else if (propPropInfo.PropertyType == typeof(string))
			{
				propType = SOLRITRAExprType.String;
			}
			else if (propPropInfo.PropertyType.IsClass)
			{
				propType = SOLRITRAExprType.Object;
			}
			else
			{
				throw new SOLRITRAExprParserException(Properties.Resources.SLibAPropriedade0NaoESuportada, propName);
			}
		}

		#region Properties

		public override SOLRITRAExprType ExprType
		{
			get
			{
				return propType;
			}
		}

		public override Type NativeType
		{
			get
			{
				return propPropInfo.PropertyType;
			}
		}

		#endregion

		#region Methods

		public override object ToObject()
		{
			switch (propType)
			{
				case SOLRITRAExprType.Object:
					// Only Object-typed properties hand back their raw value. For any other type,
					// the base class decides what ToObject returns.
					return propPropInfo.GetValue(propObject, null);
				default:
					return base.ToObject();
			}
		}

		public override string ToString()
		{
			switch (propType)
			{
				case SOLRITRAExprType.String:
					return Convert.ToString(propPropInfo.GetValue(propObject, null));
				case SOLRITRAExprType.Enum:
					// The enum value is read as an int and turned back into its member name. If
					// the value has no matching member, Enum.GetName returns null.
					return Enum.GetName(propPropInfo.PropertyType, this.ToInteger());
			}
			return base.ToString();
		}

		public override DateTime? ToDateTime()
		{
			switch (propType)
			{
				case SOLRITRAExprType.DateTime:
					return Convert.ToDateTime(propPropInfo.GetValue(propObject, null));
			}
			return base.ToDateTime();
		}

		public override decimal? ToDecimal()
		{
			switch (propType)
			{
				case SOLRITRAExprType.Decimal:
					return Convert.ToDecimal(propPropInfo.GetValue(propObject, null));
			}
			return base.ToDecimal();
		}

		public override int? ToInteger()
		{
			switch (propType)
			{
				case SOLRITRAExprType.Enum:
				case SOLRITRAExprType.Integer:
					return Convert.ToInt32(propPropInfo.GetValue(propObject, null));
			}
			return base.ToInteger();
		}

		public override bool? ToBool()
		{
			switch (propType)
			{
				case SOLRITRAExprType.Boolean:
					return Convert.ToBoolean(propPropInfo.GetValue(propObject, null));
			}
			return base.ToBool();
		}
		#endregion
	}
}
