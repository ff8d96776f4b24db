using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// DataSet de um filtro (tabelas GFILTROS e GCONDICAO). As tabelas não são criadas aqui: a leitura
    /// (IDbServices.QueryFill) as cria a partir do comando, com os metadados de origem usados na gravação.
    /// </summary>
    [Serializable]
    public class SOLRITRAFilterData : DataSet
    {
        public SOLRITRAFilterData() : base("SOLRITRAFilterData")
        {
        }

        protected SOLRITRAFilterData(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
