using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Appointments
{
    /// <summary>
    /// Dados de um compromisso incluído pelo servidor de compromissos.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public class SOLRITRAAppointmentDetails
    {
        #region Propriedades
        /// <summary>Descrição do compromisso.</summary>
        [DataMember]
        public string Descricao { get; set; }

        /// <summary>Detalhe do compromisso.</summary>
        [DataMember]
        public string Detalhe { get; set; }

        /// <summary>Data/hora inicial.</summary>
        [DataMember]
        public DateTime DataInicial { get; set; }

        /// <summary>Data/hora final.</summary>
        [DataMember]
        public DateTime? DataFinal { get; set; }
        #endregion
    }
}
