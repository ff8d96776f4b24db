// Stand-in de VALRELIN.Licence.LSCloud.LSError (cliente do License Server do fabricante, que nenhum registro serve):
// erro devolvido pelo License Server.
namespace VALRELIN.Licence.LSCloud
{
    public class LSError
    {
        public int errorCode { get; set; }
        public LSMessage description { get; set; }
    }
}
