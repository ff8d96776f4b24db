// Stand-in de VALRELIN.Licence.LSCloud.LSSendMetricsSyncRequest (cliente do License Server do fabricante, que nenhum registro serve):
// envio de métricas.
using System.Collections.Generic;

namespace VALRELIN.Licence.LSCloud
{
    public class LSSendMetricsSyncRequest
    {
        public IEnumerable<object> metrics { get; set; }
    }
}
