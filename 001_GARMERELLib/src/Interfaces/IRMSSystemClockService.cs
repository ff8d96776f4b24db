namespace GARMEREL.Lib.Interfaces
{
    public interface IRMSSystemClockService
    {
        /// <summary>
        /// Retorna um Unix Time em segundos (10 dígitos)
        /// sequencial e único. Não retorna valores repetidos mesmo
        /// que em uma mesma segundo.
        /// 
        /// CUIDADO: Por usar ExpireIn o contador reseta com o tempo portanto em intervalos 
        /// grandes pode ocorrer repetições. Porém como normalmente usamos uma chave
        /// elaborada em conjunto com este valor a chance de repetição se reduz ainda mais.
        /// </summary>
        long GetUniqueUnixTimeSeconds();
    }
}
