/*
 * Constant expression node wrapping any object, typed Object and returned as is by ToObject.
 */
using System;

namespace GARMEREL.Lib
{
	class ObjectLiteral : SOLRITRABaseExpression
	{
		object objectValue = null;
		public ObjectLiteral(object value)
		{
			objectValue = value;
		}

		#region Properties
		
		public override SOLRITRAExprType ExprType
		{
			get
			{
				return SOLRITRAExprType.Object;
			}
		}
		
		#endregion

		#region Methods

		public override object ToObject()
		{
			return objectValue;
		}

		public override Type NativeType
		{
			get 
			{
				// A null value has no runtime type, so object is reported instead.
				if (objectValue != null)
				{
					return objectValue.GetType();
				}
				return typeof(object);
			}
		}
		#endregion
	}
}
