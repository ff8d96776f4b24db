// Stand-in de VALRELIN.Licence.LSCloud.LSResponse (cliente do License Server do fabricante, que nenhum registro serve):
// resposta do pedido de licença.
using System.Collections.Generic;

namespace VALRELIN.Licence.LSCloud
{
    public class LSResponse
    {
        public bool sucessful { get; set; }
        public string uniqueId { get; set; }
        public LSError error { get; set; }
        public List<Pendent> pendent { get; set; }
    }
}
