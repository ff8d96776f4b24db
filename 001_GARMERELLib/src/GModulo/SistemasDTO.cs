using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.GModulo
{
    /// <summary>
    /// Sistema (módulo da tabela GMODULO) que o usuário pode acessar numa coligada.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SistemasDTO
    {
        /// <summary>
        /// Código do sistema (GMODULO.CODSISTEMA).
        /// </summary>
        [DataMember]
        public string Codsistema { get; set; }

        /// <summary>
        /// Título do módulo (GMODULO.MODULECAPTION).
        /// </summary>
        [DataMember]
        public string Modulecaption { get; set; }

        /// <summary>
        /// Classe do módulo (GMODULO.CLASSNAME).
        /// </summary>
        [DataMember]
        public string Classname { get; set; }
    }
}
