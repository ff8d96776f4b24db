// Stand-in de VALRELIN.Licence.LSCloud.ProductLineInfo (cliente do License Server do fabricante, que nenhum registro serve):
// versões da linha de produto enviadas no LS003.
namespace VALRELIN.Licence.LSCloud
{
    public class ProductLineInfo
    {
        public string appSrvVersion { get; set; }
        public string boVersion { get; set; }
        public string dbScriptVersion { get; set; }
        public string fwVersion { get; set; }
        public string boCommit { get; set; }
    }
}
