// Stand-in de VALRELIN.Licence.LSCloud.DatabaseInfo (cliente do License Server do fabricante, que nenhum registro serve):
// dados da base enviados no LS007.
namespace VALRELIN.Licence.LSCloud
{
    public class DatabaseInfo
    {
        public string database { get; set; }
        public double size { get; set; }
    }
}
