using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// DataSet das definições de campos complementares. A tabela GDEFCOMPL não é criada aqui: a leitura
    /// (IDbServices.QueryFill) a cria a partir do comando, com os metadados de origem usados na gravação.
    /// </summary>
    [Serializable]
    public class SOLRITRAUserFieldsDataSet : DataSet
    {
        public SOLRITRAUserFieldsDataSet() : base("SOLRITRAUserFieldsDataSet")
        {
        }

        protected SOLRITRAUserFieldsDataSet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
