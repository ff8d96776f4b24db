// Stand-in de VALRELIN.Licence.LSCloud.ColigadaInfo (cliente do License Server do fabricante, que nenhum registro serve):
// dados da coligada usados nas requisições (estrutura: o cache a devolve sem nulo).
namespace VALRELIN.Licence.LSCloud
{
    public struct ColigadaInfo
    {
        public int CodColigada { get; set; }
        public string FederalId { get; set; }
        public string Nome { get; set; }
        public string NomeFantasia { get; set; }
        public string Pais { get; set; }
    }
}
