// Stand-in de VALRELIN.Licence.LSCloud.LSGetInfoRequest (cliente do License Server do fabricante, que nenhum registro serve):
// pedido de informação (getInfo).
namespace VALRELIN.Licence.LSCloud
{
    public class LSGetInfoRequest
    {
        public string method { get; set; }
        public string information { get; set; }
    }
}
