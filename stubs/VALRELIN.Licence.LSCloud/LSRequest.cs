// Stand-in de VALRELIN.Licence.LSCloud.LSRequest (cliente do License Server do fabricante, que nenhum registro serve):
// pedido de licença (LS000).
namespace VALRELIN.Licence.LSCloud
{
    public class LSRequest
    {
        public string federalId { get; set; }
        public string moduleId { get; set; }
        public string ownerClientIP { get; set; }
        public int ownerClientPort { get; set; }
        public string ownerServerIP { get; set; }
        public int ownerThread { get; set; }
        public string routine { get; set; }
        public string userId { get; set; }
        public bool fullDeterminado { get; set; }
        public string ERPVersion { get; set; }
        public string database { get; set; }
    }
}
