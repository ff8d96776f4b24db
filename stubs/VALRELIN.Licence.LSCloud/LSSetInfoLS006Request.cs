// Stand-in de VALRELIN.Licence.LSCloud.LSSetInfoLS006Request (cliente do License Server do fabricante, que nenhum registro serve):
// LS006: registros de uso.
using System.Collections.Generic;

namespace VALRELIN.Licence.LSCloud
{
    public class LSSetInfoLS006Request
    {
        public List<InfoUse> InfoUse { get; set; }
    }
}
