using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.SOLRITRAParts
{
	/// <summary>
	/// DataSet dos cenários (painéis) do usuário: GPARTSUSR, com os painéis GPARTSUSRPART e os seus parâmetros
	/// GPARTSUSRPARTPARAM. As tabelas não são criadas aqui: a leitura (IDbServices.QueryFill) as cria a partir dos comandos.
	/// </summary>
	[Serializable]
	public class SOLRITRAPartsDetail : DataSet
	{
		public SOLRITRAPartsDetail() : base("SOLRITRAPartsDetail")
		{
		}

		protected SOLRITRAPartsDetail(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
