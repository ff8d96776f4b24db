using System.ComponentModel;

namespace GARMEREL.Lib;

/// <summary>
/// Projeto para constantes de Nomes e códigos de módulos do Brilemex.
/// </summary>
public static class BrilemexModule
{
    /// <summary>
    /// Nome Usado para Módulo inexistente
    /// </summary>
    [Localizable(false)]
    const string INEXISTENTE = "";
    /// <summary>
    /// Nome usado para o Módulo Educacional
    /// </summary>
    [Localizable(false)]
    const string EDUCACIONAL = "Educacional";
    /// <summary>
    /// Nome usado para o Módulo Processo Seletivo (Educacional)
    /// </summary>
    [Localizable(false)]
    const string PROCESSO_SELETIVO = "Processo Seletivo";
    /// <summary>
    /// Nome usado para o Módulo Globais (Framework)
    /// </summary>
    [Localizable(false)]
    const string GLOBAIS = "Globais";
    /// <summary>
    /// Nome usado para o Módulo RM Integração
    /// </summary>
    [Localizable(false)]
    const string RM_INTEGRACAO = "RM Integração";
    /// <summary>
    /// Nome usado para o Módulo RM BI (Framework)
    /// </summary>
    [Localizable(false)]
    const string RM_BI = "RM BI";

    //Backoffice
    /// <summary>
    /// Nome Usado para o Módulo Valrelin Gestão Contábil
    /// </summary>
    [Localizable(false)]
    const string VALRELIN_GESTAO_CONTABIL = "VALRELIN Gestão Contábil";

    /// <summary>
    /// Nome Usado para o Módulo Valrelin Gestão de Estoque, Compras e Faturamento (NUCLEUS)
    /// </summary>
    [Localizable(false)]
    const string VALRELIN_GESTAO_DE_ESTOQUE_COMPRAS_E_FATURAMENTO = "VALRELIN Gestão de Estoque, Compras e Faturamento (NUCLEUS)";
    /// <summary>
    /// Nome Usado para o Módulo Gestão Financeira
    /// </summary>
    [Localizable(false)]
    const string VALRELIN_GESTAO_FINANCEIRA = "VALRELIN Gestão Financeira";
    /// <summary>
    /// Nome Usado para o Módulo Gestão Fiscal
    /// </summary>
    [Localizable(false)]
    const string VALRELIN_GESTAO_FISCAL = "VALRELIN Gestão Fiscal";
    /// <summary>
    /// Nome Usado para o Módulo Gestão Patrimonial;
    /// </summary>
    [Localizable(false)]
    const string VALRELIN_GESTAO_PATRIMONIAL = "VALRELIN Gestão Patrimonial";

    //RH
    /// <summary>
    /// Nome Usado para o Módulo SSO - Segurança e Saúde Ocupacional 
    /// </summary>
    [Localizable(false)]
    const string SEGURANÇA_E_SAUDE_OCUPACIONAL = "Segurança e Saúde Ocupacional (SSO)";

    /// <summary>
    /// Nome Usado para o Módulo Automação de Ponto 
    /// </summary>
    [Localizable(false)]
    const string AUTOMACAO_DE_PONTO = "Automação de Ponto (CHRONUS)";

    /// <summary>
    /// Nome Usado para o Módulo Gestão de Pessoas
    /// </summary>
    [Localizable(false)]
    const string GESTAO_DE_PESSOAS = "Gestão de Pessoas (VITAE)";

    /// <summary>
    /// Nome Usado para o Módulo Folha de Pagamento
    /// </summary>
    [Localizable(false)]
    const string FOLHA_DE_PAGAMENTO = "Folha de Pagamento (LABORE)";
    /// <summary>
    /// Nome Usado para o Módulo de Framework
    /// </summary>
    [Localizable(false)]
    const string FRAMEWORK = "Framework";

    #region Methods
    /// <summary>
    /// Obtém o nome do módulo do Brilemex a partir dos codigos.
    /// </summary>
    /// <param name="codsistema">Código do módulo.</param>
    /// <returns>O nome do módulo corresponde ao código.</returns>
    public static string GetModuleName(string codsistema)
    {
        var retorno = "";
        switch (codsistema)
        {
            case "A": retorno = AUTOMACAO_DE_PONTO; break;
            case "C": retorno = VALRELIN_GESTAO_CONTABIL; break;
            case "D": retorno = VALRELIN_GESTAO_FISCAL; break;
            case "F": retorno = VALRELIN_GESTAO_FINANCEIRA; break;
            case "I": retorno = VALRELIN_GESTAO_PATRIMONIAL; break;
            case "P": retorno = FOLHA_DE_PAGAMENTO; break;
            case "S": retorno = EDUCACIONAL; break;
            case "T": retorno = VALRELIN_GESTAO_DE_ESTOQUE_COMPRAS_E_FATURAMENTO; break;
            case "V": retorno = GESTAO_DE_PESSOAS; break;
            case "G": retorno = FRAMEWORK; break;
            default: retorno = ""; break;
        }
        return retorno;
    }
    #endregion;
}
