// Stand-in de VALRELIN.Licence.LSCloud.LSSetInfoLS002Request (cliente do License Server do fabricante, que nenhum registro serve):
// LS002: empresa.
namespace VALRELIN.Licence.LSCloud
{
    public class LSSetInfoLS002Request
    {
        public Company Company { get; set; }
    }
}
