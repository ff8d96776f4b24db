// Stand-in de VALRELIN.Licence.LSCloud.LSMessage (cliente do License Server do fabricante, que nenhum registro serve):
// texto de uma mensagem do License Server por idioma.
namespace VALRELIN.Licence.LSCloud
{
    public class LSMessage
    {
        public string pt { get; set; }
        public string en { get; set; }
        public string es { get; set; }
    }
}
