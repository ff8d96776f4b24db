// Stand-in de VALRELIN.Licence.LSCloud.Pendent (cliente do License Server do fabricante, que nenhum registro serve):
// pendência devolvida com a licença (LS000…LS007).
namespace VALRELIN.Licence.LSCloud
{
    public class Pendent
    {
        public string code { get; set; }
        public string info { get; set; }
        public LSMessage message { get; set; }
    }
}
