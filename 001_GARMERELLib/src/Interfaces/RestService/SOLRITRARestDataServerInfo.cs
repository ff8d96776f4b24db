using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.RestService
{
    /// <summary>
    /// Informações de um data server publicado no serviço REST: nome, classe, assembly e o DataSet (schema) do servidor.
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRARestDataServerInfo : IDisposable
    {
        #region Construtor

        public SOLRITRARestDataServerInfo(string name, string className, string assembly, DataSet dataSet)
        {
            Name = name;
            ClassName = className;
            Assembly = assembly;
            DataSet = dataSet;
        }

        #endregion

        #region Propriedades

        /// <summary>Nome (id no broker) do data server.</summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>Nome completo da classe do data server.</summary>
        [DataMember]
        public string ClassName { get; private set; }

        /// <summary>Caminho do assembly do data server.</summary>
        [DataMember]
        public string Assembly { get; private set; }

        /// <summary>DataSet vazio (schema) do data server.</summary>
        [DataMember]
        public DataSet DataSet { get; private set; }

        #endregion

        #region IDisposable

        /// <summary>
        /// Libera o DataSet do schema.
        /// </summary>
        public void Dispose()
        {
            if (DataSet != null)
            {
                DataSet.Dispose();
                DataSet = null;
            }
        }

        #endregion
    }
}
