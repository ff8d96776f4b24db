// Stand-in de VALRELIN.Licence.LSCloud.Company (cliente do License Server do fabricante, que nenhum registro serve):
// empresa enviada no LS002.
namespace VALRELIN.Licence.LSCloud
{
    public class Company
    {
        public string id { get; set; }
        public string federalid { get; set; }
        public string name { get; set; }
        public string alias { get; set; }
        public string cnae { get; set; }
        public string paisloc { get; set; }
    }
}
