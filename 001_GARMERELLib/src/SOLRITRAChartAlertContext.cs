using System;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe para guardar informações para o evento de alerta do grafico
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    [Serializable]
    public class SOLRITRAChartAlertContext
    {
        /// <summary>
        /// Usuario associado ao alerta
        /// </summary>
        [DataMember]
        public string CodUsuario { get; set; }

        /// <summary>
        /// Codigo da coligada do grafico associado ao alerta
        /// </summary>
        [DataMember]
        public int CodColigada { get; set; }

        /// <summary>
        /// Codigo do grafico associado ao alerta
        /// </summary>
        [DataMember]
        public int CodGrafico { get; set; }

        /// <summary>
        /// BodyMessage do alerta
        /// </summary>
        [DataMember]
        public string Desc { get; set; }

        /// <summary>
        /// Subject BodyMessage
        /// </summary>
        [DataMember]
        public string Titulo { get; set; }

        /// <summary>
        /// Nomes dos usuarios que serao notificados deste alerta
        /// </summary>
        [DataMember]
        public DataTable Users { get; set; }

        /// <summary>
        /// Parametros que serao passados para a query responsavel por resgatar os x valores dos anos
        /// </summary>
        [DataMember]
        public string Params { get; set; }  

        /// <summary>
        /// Valor resgatado pelo baseQuery do template, que sera usado na comparacao com limValue templates 
        /// </summary>
        [DataMember]
        public double Valor { get; set; }

        /// <summary>
        /// Usuario do grafico associado ao trigger do alerta
        /// </summary>
        [DataMember]
        public string CodUsuarioCriador { get; set; }

        /// <summary>
        /// Titulo do gráfico associado ao trigger do alerta
        /// </summary>
        [DataMember]
        public string ChartTitle { get; set; }

        /// <summary>
        /// Valor no qual se inicia a regra do alerta
        /// </summary>
        [DataMember]
        public double Start { get; set; }

        /// <summary>
        /// Valor no qual se encerra a regra do alerta
        /// </summary>
        [DataMember]
        public double End { get; set; }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="codGrafico">Codigo do grafico associado ao alerta</param>
        /// <param name="codColigada">Codigo da coligada do grafico associado ao alerta</param>
        /// <param name="codUsuario">Usuario associado ao alerta</param>
        /// <param name="titulo">Titulo do alerta</param>
        /// <param name="desc">Descricao do alerta</param>
        /// <param name="users">Nomes dos usuarios que serao notificados deste alerta</param>
        public SOLRITRAChartAlertContext(int codGrafico, int codColigada, string codUsuario, string titulo, string desc, DataTable users)
        {
            CodUsuario = codUsuario;
            CodColigada = codColigada;
            CodGrafico = codGrafico;
            Titulo = titulo;
            Desc = desc;
            Users = users;
            Params = null;
        }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="codUsuario">Usuario associado ao alerta</param>
        /// <param name="codColigada">Codigo da coligada do grafico associado ao alerta</param>
        /// <param name="codGrafico">Codigo do grafico associado ao alerta</param>
        public SOLRITRAChartAlertContext(string codUsuario, int codColigada, int codGrafico)
        {
            CodUsuario = codUsuario;
            CodColigada = codColigada;
            CodGrafico = codGrafico;
            Titulo = null;
            Desc = null;
            Users = null;
            Params = null;
        }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="codGrafico">Codigo do grafico associado ao alerta</param>
        /// <param name="codColigada">Codigo da coligada do grafico associado ao alerta</param>
        /// <param name="codUsuario">Usuario associado ao alerta</param>
        /// <param name="titulo">Titulo do alerta</param>
        /// <param name="desc">Descricao do alerta</param>
        /// <param name="users">Nomes dos usuarios que serao notificados deste alerta</param>
        /// <param name="param">Parametros que serao passados para a query responsavel por resgatar os x valores dos anos</param>
        public SOLRITRAChartAlertContext(int codGrafico, int codColigada, string codUsuario, string titulo, string desc, DataTable users, string param)
        {
            CodUsuario = codUsuario;
            CodColigada = codColigada;
            CodGrafico = codGrafico;
            Titulo = titulo;
            Desc = desc;
            Users = users;
            Params = param;
        }
    }
}
