using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Resources;
using System.Reflection;

using GARMEREL.Lib.Client;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Classe responsável por obter os valores das variáveis de expressão.
	/// É utilizada, por exemplo, na camada de Filter.
	/// </summary>
	public static class SOLRITRAContextVarResolver
	{
        #region Constants
        // Expressões relacionadas a datas
        /// <summary>
        /// Expressão da data de hoje.
        /// </summary>
        private const string sVarDataHoje = "$HOJE";

        /// <summary>
        /// Expressão da data desta semana.
        /// </summary>
        private const string sVarDataNaSemana = "$NASEMANA";

        /// <summary>
        /// Expressão da data deste mês.
        /// </summary>
        private const string sVarDataNoMes = "$NOMES";

        /// <summary>
        /// Expressão da data deste ano.
        /// </summary>
        private const string sVarDataNoAno = "$NOANO";

        // Expressões relacionadas a informações do context
        /// <summary>
        /// Expressão de chapa do funcionário.
        /// </summary>
        private const string sVarContextoChapaFuncionario = "$CHAPAFUNCIONARIO";
        /// <summary>
        /// Coligada do usuário.
        /// </summary>
        private const string sVarContextoCodColigada = "$CODCOLIGADA";
        /// <summary>
        /// Filial do usuário.
        /// </summary>
        private const string sVarContextoCodFilial = "$CODFILIAL";
        /// <summary>
        /// Código externo do usuário.
        /// </summary>
        private const string sVarContextoCodigoExterno = "$CODIGOEXTERNO";
        /// <summary>
        /// Local de protocolo do usuário.
        /// </summary>
        private const string sVarContextoCodLocPrt = "$CODLOCPRT";
        /// <summary>
        /// Sistema do usuário.
        /// </summary>
        private const string sVarContextoCodSistema = "$CODSISTEMA";
        /// <summary>
        /// Expressão CODTIPOCURSO.
        /// </summary>
        private const string sVarContextoCodTipoCurso = "$CODTIPOCURSO";
        /// <summary>
        /// Código do usuário.
        /// </summary>
        private const string sVarContextoCodUsuario = "$CODUSUARIO";
        /// <summary>
        /// Código da unidade bibliotecária
        /// </summary>
        private const string sVarContextoCodUnidadeBib = "$CODUNIDADEBIB";
        /// <summary>
        /// CodUsuarioServico.
        /// </summary>
        private const string sVarContextoCodUsuarioServico = "CODUSUARIOSERVICO";
        /// <summary>
        /// Expressão do EduTipoUsr
        /// </summary>
        private const string sVarContextoEduTipoUsr = "$EDUTIPOUSR";
        /// <summary>
        /// Expressão de exercício.
        /// </summary>
        private const string sVarContextoExercicioFiscal = "$EXERCICIOFISCAL";
        /// <summary>
        /// Chave de projeto.
        /// </summary>
        private const string sVarContextoIdPrj = "$IDPRJ";
        /// <summary>
        /// Expressão do RhTipoUsr
        /// </summary>
        private const string sVarContextoRHTipoUsr = "$RHTIPOUSR";

        #endregion Constants

        /// <summary>
        /// Expressão para busca de datas.
        /// </summary>
        public static readonly string[] DateExpressions = {sVarDataHoje,
                                              sVarDataNaSemana,
                                              sVarDataNoMes,
                                              sVarDataNoAno};

        /// <summary>
        /// Expressões de contextos aceitas pela classe.
        /// </summary>
        public static readonly string[] ContextExpressions = {sVarContextoChapaFuncionario,
                                                 sVarContextoCodColigada,
                                                 sVarContextoCodFilial,
                                                 sVarContextoCodigoExterno,
                                                 sVarContextoCodLocPrt,
                                                 sVarContextoCodSistema,
                                                 sVarContextoCodTipoCurso,
                                                 sVarContextoCodUnidadeBib,
                                                 sVarContextoCodUsuario,
                                                 sVarContextoCodUsuarioServico,
                                                 sVarContextoEduTipoUsr,
                                                 sVarContextoExercicioFiscal,
                                                 sVarContextoIdPrj,
                                                 sVarContextoRHTipoUsr};


		/// <summary>
		/// Obtém a lista das variáveis de contexto.
		/// </summary>
		/// <returns>Lista das variáveis.</returns>
        public static List<string> GetVarList()
		{
            List<string> context = new List<string>();
            context.AddRange(DateExpressions);
            context.AddRange(ContextExpressions);
            return context;
		}

		/// <summary>
		/// Obtém o valor da variável a partir de contexto logado.
		/// </summary>
		/// <param name="var">Nome da variável.</param>
		/// <returns>Valor obtido.</returns>
		public static object ResolveVar(string var)
		{
			return ResolveVar(var, null);
		}

		/// <summary>
		/// Obtém o valor da variável a partir do contexto passado.
		/// </summary>
		/// <param name="var">Nome da variável.</param>
		/// <param name="context">Contexto.</param>
		/// <returns>Valor obtido.</returns>
		public static object ResolveVar(string var, SOLRITRAContext context)
		{
            if (context == null) context = SOLRITRASession.Context;

            if (context == null) return null;
			String varName = var.ToUpperInvariant();

			// Datas tem uma forma de resolução particular
            List<string> DateExpressionsLocal = new List<string>();
            DateExpressionsLocal.AddRange(DateExpressions);
            if (DateExpressionsLocal.Contains(varName))
				return ResolveDateVar(varName, context);
			
			// Os nomes das variáveis são compatíveis com
			// os dos atributos do contexto, se eliminarmos
			// o "$" do início do nome.
			varName = varName.Remove(0, 1);

			// Obtém os atributos do contexto, tomando os
			// cuidados para obtermos os atributos específicos de cada
			// classe derivada de SOLRITRAContext.
			PropertyInfo[] contextProperties = context.GetType().GetProperties();
			
			foreach(PropertyInfo pi in contextProperties)
			{
				if (pi.Name.Equals(varName, StringComparison.InvariantCultureIgnoreCase))
					return pi.GetValue(context, null);
			}

			return null;
		}

		/// <summary>
		/// Obtém o valor da variável de data a partir das informações do contexto.
		/// </summary>
		/// <param name="var">Nome da variável de data.</param>
		/// <param name="context">Contexto.</param>
		/// <returns>Valor obtido.</returns>
		public static object ResolveDateVar(string var, SOLRITRAContext context)
		{
			DateTime today = context.DataSistema;

			switch (var)
			{
				case sVarDataHoje:
					return today;
				case sVarDataNoAno:
					return today.Year;
				default:
					SOLRITRAException.Throw(String.Format(Properties.Resources.SLibMsgErrorResolveVariable, var));
					return null;
			}
		}
		
		/// <summary>
		/// Método que identifica se uma informação de data é 
		/// referente a informação de filtro no formato 
		/// dentro de cochetes '[Qualquer Coisa]'.
		/// Caso seja, no .NET existe um componente que 
		/// gerencia esse tipo de informação
		/// porém visando manter a compatibilidade com DELPHI    
		/// que não trata esse tipo de informação,
		/// a classe do .NET deve ignorar o cálculo e 
		/// retornar uma variável de controle sem valor.
		/// Segue um exemplo de comentário da classe DateTimePicker
		/// "If the Today option is selected, the current date appended with alternate text enclosed 
		///	in brackets will be set. Otherwise if the Today option is not selected, the current date 
		///	followed by None is set."
		/// </summary>
		/// <param name="value">value do tipo de string a ser analizada</param>
		/// <returns>True caso seja, False caso seja outro tipo de informação.</returns>
		private static bool IsFilterClientDateTimeWithoutValue(string value)
		{
			bool retorno = false;

			//Regex para identificar qualquer texto dentro dos cochetes.
			Regex theRegexObj = new Regex(@"(^\[.*?\]$)");
			if (theRegexObj.IsMatch(value))
				return true;

			return retorno;
		}

		/// <summary>
		/// Obtém uma data final (no mínimo três) a partir de uma expressão única (nova lógica do filter).
		/// Expressões compostas por variáveis do filtro e do menu. Com o seguinte formato: <br/><br/>
		/// 
		/// 1) Apenas uma expressão - $HOJE<br/>
		/// 2) Uma expressão com acréscimo ou decréscimo de intervalo de dias - $HOJE+26<br/>
		/// 3) Uma expressão com um sinal &lt; ou &gt; que indica intervalo de data abrangendo a expressão - $HOJE&lt;<br/>
		/// 
		/// Obs: para controle dos dois campos de data, mínimo e máximo, 
		/// apenas um <c>out</c> pôde ser feito para a data inicial, pois para
		/// a data final utilizado o retorno do tipo booleano para fazer 
		/// o controle de existência do máximo, ou seja, se a data for nula o retorno
		/// será FALSE, caso retorne uma data, o retorno deve ser TRUE.<br/>
		/// As mesmas regras de tipos de variáveis serão suportadas aqui.
		/// </summary>
		/// <param name="value">Expressão do filtro.</param>
		/// <param name="dtIni">Data inicial que deve ser alterada.</param>
        /// <param name="dtFin">Data final que deve ser alterada.</param>
        /// <remarks>
        /// Esse desenvolvimento foi criado para suportar no Filter os campos
        /// de Data que possuem condições de pesquisa "Igual", "Contem" e "Iniciado Por".
        /// Que possuem apenas UM campo de data.
        /// </remarks>
		/// <returns>Retorna TRUE caso possua data máxima, FALSE caso não possua.</returns>
		public static bool GetDateFromExpression( string value, 
												  out DateTime dtIni, 
												  out DateTime dtFin )
		{
			bool retorno = true; // Ao entrar no método essa variável deve ser TRUE.

			dtIni = DateTime.Today.Date;
			dtFin = DateTime.Today.Date;		

			//Caso esteja vazio
			if (String.IsNullOrEmpty(value))
				return retorno;				

			string expressao = "";
			int semanaOuDia = 0;

			// Busca os dias em caso de situação do tipo:
			// $NASEMANA+23
			// $NOMES-23
			// Tipos com "+" e "-"
			if (value.Contains("+") || value.Contains("-"))
			{
				int i = (value.IndexOf("+") > 0) ? value.IndexOf("+") : value.IndexOf("-");

				expressao = value.Substring(0, i).Trim();
				value = value.Remove(0, i).Trim();
				semanaOuDia = 0;

				if (!String.IsNullOrEmpty(value))
				{
					try
					{
						if (value.Substring(0, 1) == "+") // Soma 
							semanaOuDia = Convert.ToInt32(value.Substring(1, value.Length - 1).Trim());
						else // Subtração 
							semanaOuDia = Convert.ToInt32(value.Substring(1, value.Length - 1).Trim()) * -1;
					}
					catch
					{
			            #region Validação para filtros com componentes do .NET, caso seja identificado um tipo diferente de específico, deve-se substituir o valor pelo valor do controlador.

			            if (IsFilterClientDateTimeWithoutValue(value))
			                retorno = false;
			            else
			                SOLRITRAException.Throw(Properties.Resources.SLibValidParametroDataIncorreto);

			            #endregion
                    }
				}
			}
			else // Nenhum "+" ou "-"
				expressao = value.Trim();

			if (String.Compare(expressao, sVarDataHoje, true) == 0)
			{
				dtIni = dtIni.AddDays(semanaOuDia * 1);
				dtFin = dtIni;
			}
			else if (String.Compare(expressao, sVarDataNaSemana, true) == 0)
			{
				dtIni = dtIni
					.AddDays((int)dtIni.DayOfWeek * -1) 
					.AddDays(semanaOuDia * 7);
				
				dtFin = dtIni
					.AddDays(6 - (int)dtIni.DayOfWeek);
			}
			else if (String.Compare(expressao, sVarDataNoMes, true) == 0)
			{
				dtIni = dtIni.AddMonths(semanaOuDia);
				dtIni = new DateTime(dtIni.Year, dtIni.Month, 1);
				dtFin = new DateTime(dtIni.Year, dtIni.Month, 
								DateTime.DaysInMonth(dtIni.Year, dtIni.Month));
			}
			else if (String.Compare(expressao, sVarDataNoAno, true) == 0)
			{
				dtIni = new DateTime(dtIni.Year + semanaOuDia, 1, 1);
				dtFin = new DateTime(dtFin.Year + semanaOuDia, 12, 31);
			}
			else
			{
				#region Validação para filtros com componentes do .NET, caso seja identificado um tipo diferente de específico, deve-se substituir o valor pelo valor do controlador.

				if (IsFilterClientDateTimeWithoutValue(value))
				    retorno = false;
				else
				    SOLRITRAException.Throw(Properties.Resources.SLibValidParametroDataIncorreto);

				#endregion
			}

			return retorno;
		}
	}
}
