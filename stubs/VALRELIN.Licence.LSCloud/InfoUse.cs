// Stand-in de VALRELIN.Licence.LSCloud.InfoUse (cliente do License Server do fabricante, que nenhum registro serve):
// registro de uso de uma rotina (LS006).
using System.Collections.Generic;

namespace VALRELIN.Licence.LSCloud
{
    public class InfoUse
    {
        public string FederalId { get; set; }
        public string ModuleId { get; set; }
        public string UserId { get; set; }
        public string Routine { get; set; }
        public string ERPVersion { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public IEnumerable<object> Metrics { get; set; }
    }
}
