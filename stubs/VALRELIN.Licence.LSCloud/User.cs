// Stand-in de VALRELIN.Licence.LSCloud.User (cliente do License Server do fabricante, que nenhum registro serve):
// usuário enviado no LS001.
namespace VALRELIN.Licence.LSCloud
{
    public class User
    {
        public string id { get; set; }
        public string name { get; set; }
        public string mail { get; set; }
        public string idIdentity { get; set; }
    }
}
