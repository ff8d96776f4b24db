// Stand-in de VALRELIN.Licence.LSCloud.LSSetInfoLS003Request (cliente do License Server do fabricante, que nenhum registro serve):
// LS003: servidor, SGBD, estação e linha de produto.
namespace VALRELIN.Licence.LSCloud
{
    public class LSSetInfoLS003Request
    {
        public AppServerInfo applicationServer { get; set; }
        public DBMSInfo dbms { get; set; }
        public WorkstationInfo workstation { get; set; }
        public ProductLineInfo productLineInfo { get; set; }
        public string ExtraContent { get; set; }
    }
}
