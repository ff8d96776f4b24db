// Stand-in de VALRELIN.Licence.LSCloud.InfoUse_V2 (cliente do License Server do fabricante, que nenhum registro serve):
// registro de uso de uma rotina de serviço (LS006, versão 2).
namespace VALRELIN.Licence.LSCloud
{
    public class InfoUse_V2
    {
        public string FederalId { get; set; }
        public string ModuleId { get; set; }
        public string UserId { get; set; }
        public string Routine { get; set; }
        public string ERPVersion { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string ClientIP { get; set; }
        public char? ConnectionType { get; set; }
        public int SlotId { get; set; }
        public int MainThreadId { get; set; }
        public int ThreadId { get; set; }
        public int LapTime { get; set; }
    }
}
