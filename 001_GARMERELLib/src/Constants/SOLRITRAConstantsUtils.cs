namespace GARMEREL.Lib.Constants
{
    /// <summary>
    /// Classe utilitária para armazenar constantes de utilização geral no RM.
    /// 
    /// NÃO inserir constantes de uso específico de algum assunto, pois a classe crescerá infinitamente.
    /// Neste caso, crie uma classe especifica para o assunto.
    /// 
    /// EX: constantes relacionadas a configuração dos módulos, seja de leitura ou gravação, crie ou utilize a classe RM.Lib.ConfigOptions.ConfigOptionsUtils.
    /// </summary>
    public static class SOLRITRAConstantsUtils
    {
        public const int GPARAMS_MODULE_CACHE_TIME = 10; // EM MINUTOS
        public const int GSYSTEMPARAMETERS_SERVER_CACHE_TIME = 10; // EM MINUTOS
        public const int GSYSTEMPARAMETERS_CLIENT_CACHE_TIME = 30; // EM MINUTOS
    }
}
