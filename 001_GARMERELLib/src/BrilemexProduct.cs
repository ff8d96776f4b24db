using System;
using System.ComponentModel;

namespace GARMEREL.Lib;

/// <summary>
/// Projeto para constantes de Nomes e códigos de módulos do Brilemex.
/// </summary>
public static class BrilemexProduct
{
    /// <summary>
    /// Nome Usado para Módulo Inexistente
    /// </summary>
    [Localizable(false)]
    const string INEXISTENTE = "";

    /// <summary>
    /// Nome usado para o Produto BackOffice.
    /// </summary>
    [Localizable(false)]
    const string BACKOFFICE = "VALRELIN Backoffice (Linha RM)";

    /// <summary>
    /// Nome usado para o Produto Crm.
    /// </summary>
    [Localizable(false)]
    const string CRM = "VALRELIN Aprovações e Atendimento";

    /// <summary>
    /// Nome usado para o Produto Educacional.
    /// </summary>
    [Localizable(false)]
    const string EDUCACIONAL = "Educacional";

    /// <summary>
    /// Nome usado para o Produto FRAMEWORK.
    /// </summary>
    [Localizable(false)]
    const string FRAMEWORK = "Framework (Linha RM)";

    /// <summary>
    /// Nome usado para o Produto Projetos.
    /// </summary>
    [Localizable(false)]
    const string PROJETOS = "Obras e Projetos";

    /// <summary>
    /// Nome usado para o Produto RH.
    /// </summary>
    [Localizable(false)]
    const string RH = "VALRELIN RH (Linha RM)";

    /// <summary>
    /// Nome usado para o Produto Saude.
    /// </summary>
    [Localizable(false)]
    const string SAUDE = "VALRELIN Saúde";

    /// <summary>
    /// Obtém descrição do produto com base no código.
    /// </summary>
    /// <remarks>Essa função não dá manutenção nos produtos novos</remarks>
    /// <param name="codsistema">Código do sistema.</param>
    /// <returns>Retorna a descrição do produto completa: Ex. Valrelin Backoffice (Linha RM)</returns>
    public static string GetProductName(string codsistema)
    {        
        if (IsBackOffice(codsistema)) return BACKOFFICE;
        else if (IsEducacional(codsistema)) return EDUCACIONAL;                        
        else if (IsProjetos(codsistema)) return PROJETOS;                      
        else if (IsRH(codsistema)) return RH;              
        else if (IsSaude(codsistema)) return SAUDE;                  
        else if (IsCRM(codsistema)) return CRM;            
        else if (IsFRAMEWORK(codsistema)) return FRAMEWORK;
        else return "";
    }
    /// <summary>
    /// verifica se é BACKOFFICE
    /// </summary>
    /// <param name="codsistema">codigo do sistema</param>
    /// <returns>Booleano da verificação</returns>
    public static bool IsBackOffice(string codsistema)
    {
        return 
            string.Equals(codsistema, "I", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "C", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "T", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "T", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "T", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "F", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "D", StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// verifica se é EDUCACIONAL
    /// </summary>
    /// <param name="codsistema">codigo do sistema</param>
    /// <returns>Booleano da verificação</returns>
    public static bool IsEducacional(string codsistema)
    {
        return
            string.Equals(codsistema, "S", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "L", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "B", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "E", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "U", StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// verifica se é PROJETOS
    /// </summary>
    /// <param name="codsistema">codigo do sistema</param>
    /// <returns>Booleano da verificação</returns>
    public static bool IsProjetos(string codsistema)
    {
        return
            string.Equals(codsistema, "M", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "X", StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// verifica se é RH
    /// </summary>
    /// <param name="codsistema">codigo do sistema</param>
    /// <returns>Booleano da verificação</returns>
    public static bool IsRH(string codsistema)
    {
        return
            string.Equals(codsistema, "P", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "V", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "A", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "V", StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// verifica se é SAUDE
    /// </summary>
    /// <param name="codsistema">codigo do sistema</param>
    /// <returns>Booleano da verificação</returns>
    public static bool IsSaude(string codsistema)
    {
        return
            string.Equals(codsistema, "0", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "O", StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// verifica se é CRM
    /// </summary>
    /// <param name="codsistema">codigo do sistema</param>
    /// <returns>Booleano da verificação</returns>
    public static bool IsCRM(string codsistema)
    {
        return string.Equals(codsistema, "H", StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// Verificação para FrameWork
    /// </summary>
    /// <param name="codsistema">Codigo do Sistema</param>
    /// <returns>Está dentro</returns>
    private static bool IsFRAMEWORK(string codsistema)
    {
        return string.Equals(codsistema, "G", StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(codsistema, "G", StringComparison.CurrentCultureIgnoreCase);
    }
}
