// Stand-in de VALRELIN.Licence.LSCloud.LSSetInfoLS006Request_V2 (cliente do License Server do fabricante, que nenhum registro serve):
// LS006 (versão 2): registros de uso de serviços.
using System.Collections.Generic;

namespace VALRELIN.Licence.LSCloud
{
    public class LSSetInfoLS006Request_V2
    {
        public List<InfoUse_V2> InfoUse { get; set; }
    }
}
