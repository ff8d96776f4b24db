// Stand-in de VALRELIN.Licence.LSCloud.LSOnDemandRequest (cliente do License Server do fabricante, que nenhum registro serve):
// pedido de saldo on demand.
namespace VALRELIN.Licence.LSCloud
{
    public class LSOnDemandRequest
    {
        public string moduleId { get; set; }
        public string instanceId { get; set; }
        public int required { get; set; }
    }
}
