using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Define os campos comuns utilizados no Frame/HTML5.
	/// RM Web Services convertem automaticamente para SOLRITRAContext antes de chamar o servidor RM.
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAFrameHtmlContext : IExtension<OperationContext>
	{
		/// <summary>
		/// Código do Sistema (pode ser null caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codSistema")]
		[DataMember(Order = 1, Name = "codSistema")]
		public SOLRITRAFrameHtmlContextItem CodSistema { get; private set; }

		/// <summary>
		/// Ambiente de Execução (pode ser null caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("environment")]
		[DataMember(Order = 2, Name = "environment")]
		public SOLRITRAFrameHtmlContextItem Environment { get; private set; }

		/// <summary>
		/// Login do Usuário (pode ser null caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codUsuario")]
		[DataMember(Order = 3, Name = "codUsuario")]
		public SOLRITRAFrameHtmlContextItem CodUsuario { get; private set; }

		/// <summary>
		/// Login do Usuário de Webservice (pode ser null caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codUsuarioServico")]
		[DataMember(Order = 4, Name = "codUsuarioServico")]
		public SOLRITRAFrameHtmlContextItem CodUsuarioServico { get; private set; }

		/// <summary>
		/// Coligada (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codColigada")]
		[DataMember(Order = 5, Name = "codColigada")]
		public SOLRITRAFrameHtmlContextItem CodColigada { get; private set; }

		/// <summary>
		/// Filial (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codFilial")]
		[DataMember(Order = 6, Name = "codFilial")]
		public SOLRITRAFrameHtmlContextItem CodFilial { get; private set; }

		/// <summary>
		/// Data de Operação (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("dataSistema")]
		[DataMember(Order = 7, Name = "dataSistema")]
		public SOLRITRAFrameHtmlContextItem DataSistema { get; private set; }

		/// <summary>
		/// Id do Projeto (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("idPrj")]
		[DataMember(Order = 8, Name = "idPrj")]
		public SOLRITRAFrameHtmlContextItem IdPrj { get; private set; }

		/// <summary>
		/// Código do Tipo de Curso (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codTipoCurso")]
		[DataMember(Order = 9, Name = "codTipoCurso")]
		public SOLRITRAFrameHtmlContextItem CodTipoCurso { get; private set; }

		/// <summary>
		/// Código da Unidade Bibliotecária (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codUnidadeBib")]
		[DataMember(Order = 10, Name = "codUnidadeBib")]
		public SOLRITRAFrameHtmlContextItem CodUnidadeBib { get; private set; }

		/// <summary>
		/// Código do Local de Impressão (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codLocPrt")]
		[DataMember(Order = 11, Name = "codLocPrt")]
		public SOLRITRAFrameHtmlContextItem CodLocPrt { get; private set; }

		/// <summary>
		/// Educacional Tipo de Usuário (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("eduTipoUsr")]
		[DataMember(Order = 12, Name = "eduTipoUsr")]
		public SOLRITRAFrameHtmlContextItem EduTipoUsr { get; private set; }

		/// <summary>
		/// RH Tipo de Usuário (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("rhTipoUsr")]
		[DataMember(Order = 13, Name = "rhTipoUsr")]
		public SOLRITRAFrameHtmlContextItem RhTipoUsr { get; private set; }

		/// <summary>
		/// Chapa do Funcionário a qual o usuario está relacionado (pode ser -1 caso não esteja definido o campo no XML de entrada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("chapaFuncionario")]
		[DataMember(Order = 14, Name = "chapaFuncionario")]
		public SOLRITRAFrameHtmlContextItem ChapaFuncionario { get; private set; }

		/// <summary>
		/// Código Externo utilizado para o usuário atual.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("codigoExterno")]
		[DataMember(Order = 15, Name = "codigoExterno")]
		public SOLRITRAFrameHtmlContextItem CodigoExterno { get; private set; }

		/// <summary>
		/// O Exercício Fiscal é utilizado nas movimentações que dependem de um valor para guia de recolhimento.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("exercicioFiscal")]
		[DataMember(Order = 16, Name = "exercicioFiscal")]
		public SOLRITRAFrameHtmlContextItem ExercicioFiscal { get; private set; }

		/// <summary>
		/// Construtor Padrão.
		/// </summary>
		public SOLRITRAFrameHtmlContext()
		{
			// add SOLRITRAFrameHtmlContextItem in alphabetical order, this ratifies the result of the 'GetContextItemOptions'
			ChapaFuncionario = new SOLRITRAFrameHtmlContextItem("chapaFuncionario");
			CodColigada = new SOLRITRAFrameHtmlContextItem("codColigada");
			CodFilial = new SOLRITRAFrameHtmlContextItem("codFilial");
			CodigoExterno = new SOLRITRAFrameHtmlContextItem("codigoExterno");
			CodLocPrt = new SOLRITRAFrameHtmlContextItem("codLocPrt");
			CodSistema = new SOLRITRAFrameHtmlContextItem("codSistema");
			CodTipoCurso = new SOLRITRAFrameHtmlContextItem("codTipoCurso");
			CodUnidadeBib = new SOLRITRAFrameHtmlContextItem("codUnidadeBib");
			CodUsuario = new SOLRITRAFrameHtmlContextItem("codUsuario");
			CodUsuarioServico = new SOLRITRAFrameHtmlContextItem("codUsuarioServico");
			DataSistema = new SOLRITRAFrameHtmlContextItem("dataSistema");
			EduTipoUsr = new SOLRITRAFrameHtmlContextItem("eduTipoUsr");
			Environment = new SOLRITRAFrameHtmlContextItem("environment");
			ExercicioFiscal = new SOLRITRAFrameHtmlContextItem("exercicioFiscal");
			IdPrj = new SOLRITRAFrameHtmlContextItem("idPrj");
			RhTipoUsr = new SOLRITRAFrameHtmlContextItem("rhTipoUsr");
		}

		/// <summary>
		/// Construtor inicializando com os valores do contexto
		/// </summary>
		/// <param name="cxt">SOLRITRAContext</param>
		public SOLRITRAFrameHtmlContext(SOLRITRAContext cxt)
			: this()
		{
			Load(cxt);
		}

		/// <summary>
		/// Converte SOLRITRAFrameHtmlContext para SOLRITRAContext
		/// </summary>
		public SOLRITRAContext ToSOLRITRAContext()
		{
			return new SOLRITRAContext()
			{
				ChapaFuncionario = ChapaFuncionario.Value != null ? Convert.ToString(ChapaFuncionario.Value) : "-1",
				CodColigada = CodColigada.Value != null ? Convert.ToInt32(CodColigada.Value) : -1,
				CodFilial = CodFilial.Value != null ? Convert.ToInt32(CodFilial.Value) : -1,
				CodigoExterno = CodigoExterno.Value != null ? Convert.ToString(CodigoExterno.Value) : "-1",
				CodLocPrt = CodLocPrt.Value != null ? Convert.ToInt32(CodLocPrt.Value) : -1,
				CodSistema = CodSistema.Value != null ? Convert.ToString(CodSistema.Value) : "G",
				CodTipoCurso = CodTipoCurso.Value != null ? Convert.ToInt32(CodTipoCurso.Value) : -1,
				CodUnidadeBib = CodUnidadeBib.Value != null ? Convert.ToInt32(CodUnidadeBib.Value) : -1,
				CodUsuario = CodUsuario.Value != null ? Convert.ToString(CodUsuario.Value) : "-1",
				CodUsuarioServico = CodUsuarioServico.Value != null ? Convert.ToString(CodUsuarioServico.Value) : "-1",
				DataSistema = DataSistema.Value != null ? Convert.ToDateTime(DataSistema.Value) : DateTime.Now,
				EduTipoUsr = EduTipoUsr.Value != null ? Convert.ToString(EduTipoUsr.Value) : "-1",
				Environment = Environment.Value != null ? (SOLRITRAEnvironment)Convert.ToInt32(Environment.Value) : SOLRITRAEnvironment.Undefined,
				ExercicioFiscal = ExercicioFiscal.Value != null ? Convert.ToInt32(ExercicioFiscal.Value) : -1,
				IdPrj = IdPrj.Value != null ? Convert.ToInt32(IdPrj.Value) : -1,
				RhTipoUsr = RhTipoUsr.Value != null ? Convert.ToString(RhTipoUsr.Value) : "-1"
			};
		}

		/// <summary>
		/// Obtém a configuração do campo (Caption, Description, NoOptionsMessage) para o campo informado
		/// </summary>
		/// <param name="propName">Nome da propriedade do SOLRITRAContext</param>
		/// <returns>ContextPropertyInfo ou NULL</returns>
		public static ContextPropertyInfo GetContextPropertyInfo(string propName, SOLRITRAContext cxt)
		{
			string result = cxt.GetPropertyInfo(propName);
			if (String.IsNullOrEmpty(result))
				return null;

			// Caption;Description;NoOptionsMessage
			string[] items = result.Split(';');

			return new ContextPropertyInfo(propName, "")
			{
				Caption = items[0],
				Description = items[1],
				NoOptionsMessage = items[2]
			};
		}

		/// <summary>
		/// Carrega os dados do SOLRITRAContext no FrameHtmlContext
		/// </summary>
		void Load(SOLRITRAContext cxt)
		{
			ChapaFuncionario.Value = cxt.ChapaFuncionario;
			SetPropertyInfo(ChapaFuncionario, GetContextPropertyInfo("ChapaFuncionario", cxt));

			CodColigada.Value = cxt.CodColigada;
			SetPropertyInfo(CodColigada, GetContextPropertyInfo("CodColigada", cxt));
			
			CodFilial.Value = cxt.CodFilial;
			SetPropertyInfo(CodFilial, GetContextPropertyInfo("CodFilial", cxt));
			
			CodigoExterno.Value = cxt.CodigoExterno;
			SetPropertyInfo(CodigoExterno, GetContextPropertyInfo("CodigoExterno", cxt));
			
			CodLocPrt.Value = cxt.CodLocPrt;
			SetPropertyInfo(CodLocPrt, GetContextPropertyInfo("CodLocPrt", cxt));
			
			CodSistema.Value = cxt.CodSistema;
			SetPropertyInfo(CodSistema, GetContextPropertyInfo("CodSistema", cxt));
			
			CodTipoCurso.Value = cxt.CodTipoCurso;
			SetPropertyInfo(CodTipoCurso, GetContextPropertyInfo("CodTipoCurso", cxt));
			
			CodUnidadeBib.Value = cxt.CodUnidadeBib;
			SetPropertyInfo(CodUnidadeBib, GetContextPropertyInfo("CodUnidadeBib", cxt));

			CodUsuario.Value = cxt.CodUsuario;
			SetPropertyInfo(CodUsuario, GetContextPropertyInfo("CodUsuario", cxt));
			
			CodUsuarioServico.Value = cxt.CodUsuarioServico;
			SetPropertyInfo(CodUsuarioServico, GetContextPropertyInfo("CodUsuarioServico", cxt));
			
			DataSistema.Value = cxt.DataSistema;
			SetPropertyInfo(DataSistema, GetContextPropertyInfo("DataSistema", cxt));

			EduTipoUsr.Value = cxt.EduTipoUsr;
			SetPropertyInfo(EduTipoUsr, GetContextPropertyInfo("EduTipoUsr", cxt));

			Environment.Value = cxt.Environment;
			SetPropertyInfo(Environment, GetContextPropertyInfo("Environment", cxt));

			ExercicioFiscal.Value = cxt.ExercicioFiscal;
			SetPropertyInfo(ExercicioFiscal, GetContextPropertyInfo("ExercicioFiscal", cxt));

			IdPrj.Value = cxt.IdPrj;
			SetPropertyInfo(IdPrj, GetContextPropertyInfo("IdPrj", cxt));

			RhTipoUsr.Value = cxt.RhTipoUsr;
			SetPropertyInfo(RhTipoUsr, GetContextPropertyInfo("RhTipoUsr", cxt));
		}

		private static void SetPropertyInfo(SOLRITRAFrameHtmlContextItem item, ContextPropertyInfo info)
		{
			if (info == null)
				return;

			item.Caption = info.Caption;
		}

		#region IExtension
		public void Attach(OperationContext owner) { }
		public void Detach(OperationContext owner) { }
		#endregion
	}
}
