/*
 * Reads the parameters of a named SQL Server stored procedure from the catalog views and turns
 * each one into a ParameterItem with a CLR type and a readable type description.
 * GetParametersFromProcedure runs one query through the supplied IDbServices, walks the rows in
 * declaration order and passes each row's type id to FillType, which sets Type and DescriptionType
 * from a fixed table. No state is kept between calls, and each call builds and returns a new
 * collection.
 */
using System.Collections.ObjectModel;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.SqlProceduresTreatment
{
	/// <summary>
	/// SQL Server implementation of IStoredProcedureParametersDriver; it holds no fields, so a
	/// single instance can serve repeated calls.
	/// </summary>
	internal class StoredProcedureParametersDriverSqlServer : IStoredProcedureParametersDriver
	{
		/// <summary>
		/// Returns one ParameterItem per parameter of storedProcedure, in declaration order; a
		/// procedure with no parameters, or a name that matches no procedure, yields an empty
		/// collection rather than null.
		/// </summary>
		public Collection<ParameterItem> GetParametersFromProcedure(IDbServices dbs, string storedProcedure)
		{
			var parameters = new Collection<ParameterItem>();
			// The join on object_id ties each parameter to its procedure, the procedure name is
			// passed as the value for :name, and ORDER BY parameter_id keeps the list in
			// declaration order. NOLOCK reads the catalog without taking shared locks. The using
			// block disposes the result table once all rows are read.
			using (var dtV = dbs.QuerySelect("procedures", @"SELECT
            spa.name as NOME, 
            spa.default_value as VALOR, 
            spa.system_type_id as TypeId 
          FROM 
            sys.procedures sp (NOLOCK), sys.parameters spa (NOLOCK)
          WHERE
            sp.object_id = spa.object_id
            and sp.name = :name
          ORDER BY
            parameter_id", storedProcedure))
			{
				foreach (System.Data.DataRow row in dtV.Rows)
				{
					// Substring(1) drops the leading character of the catalog name, so a parameter
					// stored as "@id" comes out as "id". The catalog's default_value is copied as
					// the item's Value.
					var parameterItem = new ParameterItem()
					{
						Name = GetValue<string>(row, "NOME").Substring(1),
						Value = GetValue<object>(row, "VALOR")
					};

					// The type is filled only after the item exists, because FillType writes into
					// the item it is given rather than returning a value.
					FillType(parameterItem, GetValue<int>(row, "TypeId"));

					parameters.Add(parameterItem);
				}
			}

			return parameters;
		}

		/// <summary>
		/// Maps a catalog system_type_id to a CLR type and a resource string describing the SQL
		/// type. Several ids share one CLR type, so DescriptionType is the only field that tells
		/// them apart.
		/// </summary>
		private static void FillType(ParameterItem parameterItem, int typeId)
		{
			switch (typeId)
			{
				case 127:
					//bigint   
					parameterItem.Type = typeof(System.Int64);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeBigInt;
					break;
				// numeric, smallmoney, money and float all map to Double, so they differ only in
				// their descriptions.
				case 108:
					//numeric
					parameterItem.Type = typeof(System.Double);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeNumeric;
					break;
				case 104:
					//bit
					parameterItem.Type = typeof(System.Boolean);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeBit;
					break;
				case 52:
					//smallint
					parameterItem.Type = typeof(System.Int16);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeSmallInt;
					break;
				case 106:
					//decimal
					parameterItem.Type = typeof(System.Decimal);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeDecimal;
					break;
				case 122:
					//smallmoney 
					parameterItem.Type = typeof(System.Double);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeSmallMoney;
					break;
				case 56:
					//int
					parameterItem.Type = typeof(System.Int32);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeInt;
					break;
				case 48:
					//tinyint
					parameterItem.Type = typeof(System.Byte);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeTinyInt;
					break;
				case 60:
					//money
					parameterItem.Type = typeof(System.Double);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeMoney;
					break;
				case 62:
					//float
					parameterItem.Type = typeof(System.Double);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeFloat;
					break;
				case 59:
					//real
					parameterItem.Type = typeof(System.Single);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeReal;
					break;
				case 40:
					//date
					parameterItem.Type = typeof(System.DateTime);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeDate;
					break;
				case 43:
					//datetimeOffset
					parameterItem.Type = typeof(System.DateTimeOffset);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeDateTimeOffset;
					break;
				case 42:
					//datetime2	      
					parameterItem.Type = typeof(System.DateTime);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeDateTime2;
					break;
				case 58:
					//smalldatetime
					parameterItem.Type = typeof(System.DateTime);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeSmallDateTime;
					break;
				case 61:
					//datetime
					parameterItem.Type = typeof(System.DateTime);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeDateTime;
					break;
				// time is carried as a DateTime, like the date and datetime variants above it.
				case 41:
					//time		
					parameterItem.Type = typeof(System.DateTime);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeTime;
					break;
				// char maps to a single Char, while nchar further down maps to String.
				case 175:
					//char 
					parameterItem.Type = typeof(System.Char);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeChar;
					break;
				case 167:
					//varchar
					parameterItem.Type = typeof(System.String);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeVarchar;
					break;
				case 35:
					//text
					parameterItem.Type = typeof(System.String);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeText;
					break;
				case 239:
					//nchar 
					parameterItem.Type = typeof(System.String);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeNChar;
					break;
				case 99:
					//ntext
					parameterItem.Type = typeof(System.String);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeNText;
					break;
				case 173:
					//binary
					parameterItem.Type = typeof(System.Byte[]);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeBinary;
					break;
				case 165:
					//varbinary 
					parameterItem.Type = typeof(System.Byte[]);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeVarBinary;
					break;
				case 34:
					//image  
					parameterItem.Type = typeof(System.Byte[]);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeImage;
					break;
				// binary, varbinary, image and timestamp all map to a byte array.
				case 189:
					//timestamp
					parameterItem.Type = typeof(System.Byte[]);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeTimestamp;
					break;
				case 36:
					//uniqueidentifier
					parameterItem.Type = typeof(System.Guid);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeUniqueIdentifier;
					break;
				case 98:
					//sql_variant
					parameterItem.Type = typeof(System.Object);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeSqlVariant;
					break;
				case 241:
					// Tipo xml
					parameterItem.Type = typeof(string);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeXml;
					break;
				// Any id not listed above, for example 0, falls back to String with the default
				// description, so every item always ends up with both Type and DescriptionType
				// set.
				default:
					//Desconhecido, mas provavelmente string
					parameterItem.Type = typeof(string);
					parameterItem.DescriptionType = Resources.SLibSQLServerDescriptionTypeDefault;
					break;

			}
		}
	}

}
