// Stand-in de VALRELIN.Licence.LSCloud.LSSetInfoLS007Request (cliente do License Server do fabricante, que nenhum registro serve):
// LS007: dados da base.
using System.Collections.Generic;

namespace VALRELIN.Licence.LSCloud
{
    public class LSSetInfoLS007Request
    {
        public List<DatabaseInfo> databaseInfo { get; set; }
    }
}
