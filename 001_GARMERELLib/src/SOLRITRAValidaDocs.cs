using System.Text.RegularExpressions;

namespace GARMEREL.Lib
{
    public class SOLRITRAValidaDocs
    {
        private const string CNPJ_REGEX_PATTERN = @"^[A-Z0-9]{2}[\.][A-Z0-9]{3}[\.][A-Z0-9]{3}[\/][A-Z0-9]{4}[\-]\d{2}$|^[A-Z0-9]{14}$";
        private const string CPF_REGEX_PATTERN = @"^\d{3}[\.]\d{3}[\.]\d{3}[-]\d{2}$|^\d{11}$";

        private static string SomenteNumeros(string texto)
        {
            string resultado = "";
            for (int i = 0; i < texto.Length; i++)
                if (texto[i] >= '0' && texto[i] <= '9')
                    resultado = resultado + texto[i];
            return resultado;
        }

        /// <summary>
        /// Converte cada caractere alfanumérico em uma representação numérica consistente com ANSI/ISO 8859-1
        /// </summary>
        /// <param name="valor">Valor contendo caracteres alfanuméricos</param>
        /// <returns></returns>
        private static int[] ObterRepresentacaoNumerica(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return new int[0];

            valor = Regex.Replace(valor, @"[^A-Z0-9]", string.Empty);
            var valorNumerico = new int[valor.Length];

            for (int i = 0; i < valor.Length; i++)
                valorNumerico[i] = valor[i] - '0';

            return valorNumerico;
        }

        /// <summary>
        /// Verifica se um valor numérico, em formato de string, é um CNPJ válido
        /// </summary>
        /// <param name="cnpj">String que contém apenas valores numéricos a serem testados como CNPJ</param>
        public static bool ValidaCNPJ(string cnpj)
        {
            if (string.IsNullOrWhiteSpace(cnpj) || !Regex.IsMatch(cnpj, CNPJ_REGEX_PATTERN))
                return false;

            var numeros = ObterRepresentacaoNumerica(cnpj);
            int soma = 0;
            int peso = 5;
            int digitoVerificador;
            int resto;

            for (int i = 0; i < 12; i++)
            {
                soma += (numeros[i] * peso);
                peso--;
                if (peso == 1) peso = 9;
            }

            resto = soma % 11;
            if (resto == 0 || resto == 1)
                digitoVerificador = 0;
            else
                digitoVerificador = 11 - resto;

            if (digitoVerificador != numeros[12] || soma == 0)
                return false;

            soma = 0;
            peso = 6;
            for (int i = 0; i < 13; i++)
            {
                soma += (numeros[i] * peso);
                peso--;
                if (peso == 1) peso = 9;
            }

            resto = soma % 11;
            if (resto == 0 || resto == 1)
                digitoVerificador = 0;
            else
                digitoVerificador = 11 - resto;

            return digitoVerificador == numeros[13] && soma != 0;
        }

        /// <summary>
        /// Verifica se um valor numérico, em formato de string, é um CPF válido
        /// </summary>
        /// <param name="cpf">String que contém apenas valores numéricos a serem testados como CPF</param>
        public static bool ValidaCPF(string cpf)
        {
            //varifica se a string está em um dos dois padrões aceitos
            if (string.IsNullOrWhiteSpace(cpf) || !Regex.IsMatch(cpf, CPF_REGEX_PATTERN))
                return false;

            cpf = SomenteNumeros(cpf);
            int soma = 0;
            int peso = 10;
            int digitoVerificador;
            int resto;

            for (int i = 0; i < 9; i++)
            {
                soma += int.Parse(cpf[i].ToString()) * peso;
                peso--;
            }

            resto = soma % 11;
            if (resto == 0 || resto == 1)
                digitoVerificador = 0;
            else
                digitoVerificador = 11 - resto;

            if (digitoVerificador != int.Parse(cpf[9].ToString()) || soma == 0)
                return false;

            soma = 0;
            peso = 11;

            for (int i = 0; i < 10; i++)
            {
                soma += int.Parse(cpf[i].ToString()) * peso;
                peso--;
            }

            resto = soma % 11;
            if (resto == 0 || resto == 1)
                digitoVerificador = 0;
            else
                digitoVerificador = 11 - resto;

            return digitoVerificador == int.Parse(cpf[10].ToString()) && soma != 0;
        }
    }
}
