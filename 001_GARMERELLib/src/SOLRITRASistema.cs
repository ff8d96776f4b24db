/*
 * Maps module codes to display names; unknown or null codes get a fixed fallback text.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GARMEREL.Lib;

/// <summary>
/// Projeto para constantes de Nomes e códigos de módulos do Brilemex.
/// </summary>
public static class SOLRITRASistema
{
    #region CONSTANTES
    /// <summary>
    /// Localizable(false) marks the text as not meant for translation by localization tools.
    /// </summary>
    [Localizable(false)]
    const string MODULO_DESCONHECIDO = "Módulo desconhecido";
    #endregion

    #region CAMPOS PRIVADOS ESTÁTICOS
    /// <summary>
    /// Keys are mostly single letters, plus longer codes for apps and portals; the default comparer
    /// makes lookups ordinal and case-sensitive.
    /// </summary>
    [Localizable(false)]
    private static readonly IDictionary<string, string> MODULOS = new Dictionary<string, string>
    {
        { "0", "VALRELIN Gestão de Custos" },
        { "A", "VALRELIN Automação de Ponto" },
        { "B", "VALRELIN Avaliação e Pesquisa" },
        { "C", "VALRELIN Gestão Contábil" },
        { "D", "VALRELIN Gestão Fiscal" },
        { "E", "Ensino Básico" },
        { "F", "VALRELIN Gestão Financeira" },
        { "G", "VALRELIN Inteligência de Negócios" },
        { "H", "VALRELIN Aprovações e Atendimento" },
        { "I", "VALRELIN Gestão Patrimonial" },
        { "J", "Convênios" },
        { "K", "VALRELIN Planejamento e Controle da Produção" },
        { "L", "VALRELIN Gestão Bibliotecária" },
        { "M", "VALRELIN Construção e Projetos" },
        { "N", "VALRELIN Manutenção" },
        { "O", "VALRELIN Saúde Hospitais e Clínicas" },
        { "P", "VALRELIN Folha de Pagamento" },
        { "R", "VALRELIN Segurança e Saúde Ocupacional" },
        { "S", "VALRELIN Educacional" },
        { "T", "VALRELIN Gestão de Estoque, Compras e Faturamento" },
        { "U", "Ensino Superior" },
        { "V", "VALRELIN Gestão de Pessoas" },
        { "W", "VALRELIN Gestão de Conteúdos" },
        { "X", "VALRELIN Incorporação" },
        { "Y", "VALRELIN Controle de Acesso" },
        { "Z", "Customização" },
        { "MEURH", "App MeuRH" },
        { "EDUC", "App EduConnect" },
        { "EDUP", "Portal Educacional" },
        { "EDUPC", "Portal do Candidato" },
        { "TOPM", "App TOPMobile" },
        { "IMBPDC", "Portal do Cliente" },
        { "IMBPVI", "Portal do Vendedor" },
        { "EDUPARCEIROS", "Parceiros Educacional" }
    };
    #endregion

    #region MÉTODOS PÚBLICOS ESTÁTICOS
    public static string GetProductDescription(string codSistema)
    {
        string desc;

        // Null is checked first because TryGetValue throws ArgumentNullException on a null key; a
        // code absent from the table, such as 'Q' or lowercase 'a', gets the fallback.
        if (codSistema != null && MODULOS.TryGetValue(codSistema, out desc))
            return desc;

        return MODULO_DESCONHECIDO;
    }
    #endregion
}
