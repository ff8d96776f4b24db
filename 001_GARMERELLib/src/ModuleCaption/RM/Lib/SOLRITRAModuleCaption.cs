/*
 * Maps each product module to a numeric code and a localized caption. Each member carries a
 * SOLRITRAEnumItem attribute whose first argument is the member's numeric value written as a
 * string. The attribute also takes the Resources type and the name of a resource property. Because
 * the name comes from nameof, renaming or deleting that resource property is a compile error
 * rather than a broken lookup at run time.
 */
using System;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib.ModuleCaption.RM.Lib
{
    #region Enumeradores

    /// <summary>
    /// Serializable lets the enum travel in binary-serialized object graphs, which store the
    /// underlying integer, so renumbering a member changes what earlier stored data decodes to.
    /// </summary>
    [Serializable]
    public enum SOLRITRAModuleCaption
    {
        /// <summary>
        /// The string code and the assigned integer are kept in step by hand: EnsinoBasico pairs
        /// "1" with 1, and nothing in the language checks that they agree.
        /// </summary>
        [SOLRITRAEnumItem("1",       typeof(Resources),      nameof(Resources.SLibModuleBasico))]                       EnsinoBasico                  = 1,
        [SOLRITRAEnumItem("2",       typeof(Resources),      nameof(Resources.SLibModuleSuperior))]                     EnsinoSuperior                = 2,
        [SOLRITRAEnumItem("3",       typeof(Resources),      nameof(Resources.SLibModuleGestaoHospitaisCCD))]           GestaoHospitaisCCD            = 3,
        [SOLRITRAEnumItem("4",       typeof(Resources),      nameof(Resources.SLibModuleAprovacoesAtendimento))]        AprovacoesAtendimento         = 4,
        [SOLRITRAEnumItem("5",       typeof(Resources),      nameof(Resources.SLibModuleAutomacaoPonto))]               AutomacaoPonto                = 5,
        [SOLRITRAEnumItem("6",       typeof(Resources),      nameof(Resources.SLibModuleAP))]                           AvaliacaoPesquisa             = 6,
        [SOLRITRAEnumItem("7",       typeof(Resources),      nameof(Resources.SLibModuleConstrucaoProjetos))]           ContrucaoProjetos             = 7,
        [SOLRITRAEnumItem("8",       typeof(Resources),      nameof(Resources.SLibModuleControleAcesso))]               ControleAcesso                = 8,
        [SOLRITRAEnumItem("9",       typeof(Resources),      nameof(Resources.SLibModuleEducacional))]                  Educacional                   = 9,
        [SOLRITRAEnumItem("10",      typeof(Resources),      nameof(Resources.SLibModuleFolhaPagamento))]               FolhaPagamento                = 10,
        [SOLRITRAEnumItem("11",      typeof(Resources),      nameof(Resources.SLibModuleGestaoBibliotecaria))]          GestaoBibliotecaria           = 11,
        [SOLRITRAEnumItem("12",      typeof(Resources),      nameof(Resources.SLibModuleGestaoContabil))]               GestaoContabil                = 12,
        /// <summary>
        /// No member has value 13, so the codes jump from 12 to 14; casting 13 to this enum gives
        /// an unnamed value for which Enum.IsDefined returns false.
        /// </summary>
        [SOLRITRAEnumItem("14",      typeof(Resources),      nameof(Resources.SLibModuleGestaoCusto))]                  GestaoCustos                  = 14,
        /// <summary>
        /// Resource names do not always spell out the member name: this member uses SLibModuleGECF,
        /// so find a caption through the attribute rather than by building a resource name from the
        /// member name.
        /// </summary>
        [SOLRITRAEnumItem("15",      typeof(Resources),      nameof(Resources.SLibModuleGECF))]                         GestaodeEstoqueComprasFaturamento = 15,
        [SOLRITRAEnumItem("16",      typeof(Resources),      nameof(Resources.SLibModuleGestaoPessoas))]                GestaodePessoas               = 16,
        [SOLRITRAEnumItem("17",      typeof(Resources),      nameof(Resources.SLibModuleGestaoRC))]                     GestaoRelacionamentoCliente   = 17,
        [SOLRITRAEnumItem("18",      typeof(Resources),      nameof(Resources.SLibModuleGestaoFinanceira))]             GestaoFinanceira              = 18,
        [SOLRITRAEnumItem("19",      typeof(Resources),      nameof(Resources.SLibModuleGestaoFiscal))]                 GestaoFiscal                  = 19,
        [SOLRITRAEnumItem("20",      typeof(Resources),      nameof(Resources.SLibModuleGestaoPatrimonial))]            GestaoPatrimonial            = 20,
        [SOLRITRAEnumItem("21",      typeof(Resources),      nameof(Resources.SLibModuleIncorporacao))]                 Incorporacao                  = 21,
        [SOLRITRAEnumItem("22",      typeof(Resources),      nameof(Resources.SLibModuleInteligenciaNegocios))]         InteligenciaNegocios          = 22,
        [SOLRITRAEnumItem("23",      typeof(Resources),      nameof(Resources.SLibModuleManutencao))]                   Manutencao                    = 23,
        [SOLRITRAEnumItem("24",      typeof(Resources),      nameof(Resources.SLibModulePCP))]                          PCP                           = 24,
        [SOLRITRAEnumItem("25",      typeof(Resources),      nameof(Resources.SLibModuleProcessoSeletivo))]             ProcessoSeletivo              = 25,
        [SOLRITRAEnumItem("26",      typeof(Resources),      nameof(Resources.SLibModulePEP))]                          ProntuarioEletronicoPaciente  = 26,
        /// <summary>
        /// The highest value is 27, and with 13 skipped the enum has 26 named members.
        /// </summary>
        [SOLRITRAEnumItem("27",      typeof(Resources),      nameof(Resources.SLibModuleSegurancaSaudeOcupacional))]    SegurancaSaudeOcupacional     = 27
    }

    #endregion
}
