// Stand-in de VALRELIN.Licence.LSCloud.DBMSInfo (cliente do License Server do fabricante, que nenhum registro serve):
// dados do SGBD enviados no LS003.
namespace VALRELIN.Licence.LSCloud
{
    public class DBMSInfo
    {
        public string database { get; set; }
        public string version { get; set; }
        public int environment { get; set; }
    }
}
