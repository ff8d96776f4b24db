using System.ComponentModel;

namespace GARMEREL.Lib.DataProtection
{
    /// <summary>
    /// This enum represents the base legal for treatment, according to the law LGPD. 
    /// It's important to notice that this is based on the article 7, you can find more information about the base legal for treatment on this section of the law in http://www.planalto.gov.br/ccivil_03/_ato2015-2018/2018/lei/L13709.htm
    /// </summary>
    public enum BaseLegalTratamento
    {
        ObrigacaoContratual = 1,
        ObrigacaoLegal = 2,
        Consentimento = 3,
        ExecucaoDePoliticasPublicas = 4,
        EstudoPorOrgaoDePesquisa = 5,
        ExercicioRegularDeDireito = 6,
        ParaProtecaoDaVida = 7,
        ParaTutelaDeSaude = 8,
        InteresseLegitimo = 9,
        ProtecaoDeCredito = 10,
        ProtecaoDeFraude = 11,
        AssistenciaACriancaPerdida = 12
    }

    /// <summary>
    /// This enum represents the sensibility of the data being treated or anonymized, according to the law LGPD.
    /// It's important to notice that this is based on the article 5, you can find more information about the sensibility of the personal data on this section of the law in http://www.planalto.gov.br/ccivil_03/_ato2015-2018/2018/lei/L13709.htm
    /// </summary>
    public enum ClassificacaoDetalhada
    {
        SemProtecao,
        Nome,
        NumeroDeIdentificacao,
        Endereco,
        DadosDeLocalizacao,
        IdentificadorViaEletronica,
        Cookies,
        Telefone,
        RacaOuEtnia,
        ConviccoesReligiosas,
        ConviccoesFilosoficas,
        ConviccoesPoliticas,
        FiliacaoSindical,
        DadosDeSaude,
        VidaSexual,
        DadoGenetico,
        DadoBiometrico,
        OrientacaoSexual,
        DescricaoLivre,
        Imagem,
        // campo marcado temporariamente como personal identificable em casos que detecta o risco mas que não é possivel confirmar qual é o dado.
        PessoalIdentificavel,
        ChaveInternaSistema
    }

    /// <summary>
    /// This enum represents the type of personal data being treated or anonymized by the technique.
    /// </summary>
    public enum ClassificacaoTipoDados
    {
        [Description("Sem Proteção")]
        SemProtecao,

        [Description("CPF")]
        CPF,

        [Description("RG")]
        RG,

        [Description("E-MAIL")]
        Email,

        [Description("CNH")]
        CNH,

        [Description("TITULOELEITORAL")]
        TITULOELEITORAL,

        [Description("PASSAPORTE")]
        PASSAPORTE,

        [Description("PIS")]
        PIS
    }
}
