// Stand-in de VALRELIN.Licence.LSCloud.LSgetCSRTResponse (cliente do License Server do fabricante, que nenhum registro serve):
// resposta do pedido de CSRT.
namespace VALRELIN.Licence.LSCloud
{
    public class LSgetCSRTResponse
    {
        public LSError error { get; set; }
        public string cnpj { get; set; }
        public string contact { get; set; }
        public string mail { get; set; }
        public string phone { get; set; }
        public string csrt { get; set; }
        public string idcsrt { get; set; }
    }
}
