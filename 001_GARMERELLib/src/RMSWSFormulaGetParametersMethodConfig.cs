/*
 * Serializable settings object holding the two boolean flags IncludeSchemaOnGetParameters and
 * IncludeNewRegisterOnParameterTables, both false until set.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[Serializable]
	public class RMSWSFormulaGetParametersMethodConfig
	{
		[DataMember()]
		public bool IncludeSchemaOnGetParameters {get; set;}
		
		[DataMember()]
		public bool IncludeNewRegisterOnParameterTables { get; set; }
	}
}
