using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.SOLRITRAParts
{
	/// <summary>
	/// DataSet dos cenários (painéis) do usuário: GPARTSUSR, com os painéis GPARTSUSRPART e os seus parâmetros
	/// GPARTSUSRPARTPARAM. A tabela mestre (GPARTSUSR) é tipada, como no DataSet do produto: a API REST do FrameHTML cria
	/// um DataSet deste tipo para ler o JSON recebido; as tabelas de detalhe a leitura (IDbServices.QueryFill) cria.
	/// </summary>
	[Serializable]
	public class SOLRITRAPartsDetail : DataSet
	{
		public SOLRITRAPartsDetail() : base("SOLRITRAPartsDetail")
		{
			DataTable table = Tables.Add("GPARTSUSR");
			table.Columns.Add("CODCOLIGADA", typeof(short));
			table.Columns.Add("CODUSUARIO", typeof(string));
			table.Columns.Add("CODGUIA", typeof(int));
			table.Columns.Add("NOME", typeof(string));
			table.Columns.Add("PINDEX", typeof(int));
			table.Columns.Add("CODSISTEMA", typeof(string));
			table.Columns.Add("GUID", typeof(Guid));
			table.Columns.Add("VERSAO", typeof(string));
			table.Columns.Add("CONTROLE", typeof(short));
			table.Columns.Add("RECCREATEDBY", typeof(string));
			table.Columns.Add("RECCREATEDON", typeof(DateTime));
			table.Columns.Add("RECMODIFIEDBY", typeof(string));
			table.Columns.Add("RECMODIFIEDON", typeof(DateTime));
			table.PrimaryKey = new[] { table.Columns["CODCOLIGADA"], table.Columns["CODUSUARIO"], table.Columns["CODGUIA"] };
		}

		protected SOLRITRAPartsDetail(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
