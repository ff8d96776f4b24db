/*
 * Lists the product modules that NPS v2 can name, each with an explicit integer value and a
 * Portuguese display text in a Description attribute. The enum is nested inside a class, so
 * callers write NPSModuleEnum.ProductModule. The member names drop the accents and spaces, so
 * readable text comes from the System.ComponentModel Description attribute and not from the
 * identifier.
 */
using System.ComponentModel;

namespace GARMEREL.Lib.Nps.v2
{
    public class NPSModuleEnum
    {
        /// <summary>
        /// Every value is set explicitly, so reordering the members leaves their numbers unchanged.
        /// A new member given a number already in use would make two names share one value.
        /// </summary>
        public enum ProductModule
        {
            /// <summary>
            /// Reading this attribute on VALRELINGestaoDeCustos yields the accented, spaced text,
            /// while ToString on the value yields the bare identifier.
            /// </summary>
            [Description("VALRELIN Gestão de Custos")]
            VALRELINGestaoDeCustos = 0,
            [Description("VALRELIN Automação de Ponto")]
            VALRELINAutomacaoDePonto = 1,
            [Description("VALRELIN Avaliação e Pesquisa")]
            VALRELINAvaliacaoEPesquisa = 2,
            [Description("VALRELIN Gestão Contábil")]
            VALRELINGestaoContabil = 3,
            [Description("VALRELIN Gestão Fiscal")]
            VALRELINGestaoFiscal = 4,
            /// <summary>
            /// Not every description carries the VALRELIN prefix. Ensino Básico at 5 and Ensino
            /// Superior at 19 are examples.
            /// </summary>
            [Description("Ensino Básico")]
            EnsinoBasico = 5,
            [Description("VALRELIN Gestão Financeira")]
            VALRELINGestaoFinanceira = 6,
            [Description("VALRELIN Inteligência de Negócios")]
            VALRELINInteligenciaDeNegocios = 7,
            [Description("VALRELIN Aprovações e Atendimento")]
            VALRELINAprovacoesEAtendimento = 8,
            [Description("VALRELIN Gestão Patrimonial")]
            VALRELINGestaoPatrimonial = 9,
            [Description("VALRELIN Planejamento e Controle da Produção")]
            VALRELINPlanejamentoEControleDaProducao = 10,
            [Description("VALRELIN Gestão Bibliotecária")]
            VALRELINGestaoBibliotecaria = 11,
            [Description("VALRELIN Construção e Projetos")]
            VALRELINConstrucaoEProjetos = 12,
            [Description("VALRELIN Manutenção")]
            VALRELINManutencao = 13,
            [Description("VALRELIN Saúde Hospitais e Clínicas")]
            VALRELINSaudeHospitaisEClinicas = 14,
            [Description("VALRELIN Folha de Pagamento")]
            VALRELINFolhaDePagamento = 15,
            [Description("VALRELIN Segurança e Saúde Ocupacional")]
            VALRELINSegurancaESaudeOcupacional = 16,
            [Description("VALRELIN Educacional")]
            VALRELINEducacional = 17,
            [Description("VALRELIN Gestão de Estoque, Compras e Faturamento")]
            VALRELINGestaoDeEstoqueComprasEFaturamento = 18,
            [Description("Ensino Superior")]
            EnsinoSuperior = 19,
            [Description("VALRELIN Gestão de Pessoas")]
            VALRELINGestaoDePessoas = 20,
            [Description("VALRELIN Gestão de Conteúdos")]
            VALRELINGestaoDeConteudos = 21,
            [Description("VALRELIN Incorporação")]
            VALRELINIncorporacao = 22,
            [Description("VALRELIN Controle de Acesso")]
            VALRELINControleDeAcesso = 23,
            /// <summary>
            /// From 24 up to 31, every description lacks the VALRELIN prefix.
            /// </summary>
            [Description("Análise de Viabilidade")]
            AnaliseDeViabilidade = 24,
            [Description("Integração")]
            Integracao = 25,
            [Description("Processo Seletivo")]
            ProcessoSeletivo = 26,
            [Description("Serviços Globais")]
            ServicosGlobais = 27,
            [Description("Gestão de Imóveis")]
            GestaoDeImoveis = 28,
            /// <summary>
            /// This description contains an en dash, not a hyphen, so any code that compares
            /// against the text must use the same character.
            /// </summary>
            [Description("ETO – Engenharia sob encomenda")]
            ETOEngenhariaSobEncomenda = 29,
            [Description("Obras e Projetos")]
            ObrasEProjetos = 30,
            /// <summary>
            /// 31 is the highest value. With 32 members numbered 0 to 31, the range has no gaps.
            /// </summary>
            [Description("Controle de IRAS")]
            ControleDeIRAS = 31,
        }
    }
}
