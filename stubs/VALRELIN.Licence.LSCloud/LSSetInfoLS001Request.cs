// Stand-in de VALRELIN.Licence.LSCloud.LSSetInfoLS001Request (cliente do License Server do fabricante, que nenhum registro serve):
// LS001: usuário.
namespace VALRELIN.Licence.LSCloud
{
    public class LSSetInfoLS001Request
    {
        public User User { get; set; }
    }
}
