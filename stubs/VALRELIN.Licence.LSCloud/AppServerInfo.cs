// Stand-in de VALRELIN.Licence.LSCloud.AppServerInfo (cliente do License Server do fabricante, que nenhum registro serve):
// dados do servidor de aplicação enviados no LS003.
namespace VALRELIN.Licence.LSCloud
{
    public class AppServerInfo
    {
        public int clock { get; set; }
        public int core { get; set; }
        public string idioma { get; set; }
        public string ipaddress { get; set; }
        public int memory { get; set; }
        public string operationSystem { get; set; }
        public int processor { get; set; }
        public string processorModel { get; set; }
    }
}
