// Stand-in de VALRELIN.Licence.LSCloud.WorkstationInfo (cliente do License Server do fabricante, que nenhum registro serve):
// dados da estação enviados no LS003.
namespace VALRELIN.Licence.LSCloud
{
    public class WorkstationInfo
    {
        public string browse { get; set; }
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
