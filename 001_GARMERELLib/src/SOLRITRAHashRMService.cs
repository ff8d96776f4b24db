/*
 * Builds and checks eight-letter password codes: four letters encoding a time-of-day key, then
 * four letters derived from the password and that key. Numbers are written as four base-52 letters
 * (A-Z for 0-25, a-z for 26-51); checking decodes the stored prefix back into the key and repeats
 * the encryption to compare. The constructor keeps nothing from its parameters.
 */
using System;

namespace GARMEREL.Lib;

public class SOLRITRAHashRMService : IRMSHashAlgorithm
{
    #region MÉTODOS PÚBLICOS
    public SOLRITRAHashRMService(SOLRITRAHashAlgorithmParams parameters)
    {
    }
    public string GenerateHash(string text)
    {
        string hash = string.Empty;
        GeneratePassword(text, ref hash);
        return hash;
    }
    public bool VerifyHash(string text, string hash)
    {
        return CheckPassword(hash, text);
    }

    #endregion

    #region MÉTODOS PRIVADOS
    private void GeneratePassword(string inppswd, ref string outpswd)
    {
        int key;
        string classicKeyPlain = "";
        string classicKeyEncr = "";

        key = TimeKey();
        KeyToStr(ref classicKeyPlain, key);
        // The key is recomputed from its letters because StrToKey reads them most significant
        // first and keeps only four digits; e.g. 500,000,000 encodes as 'gMzT', which decodes to
        // 4,534,575, the only value CheckPassword can recover.
        key = StrToKey(classicKeyPlain);
        Encrypt(ref classicKeyEncr, inppswd, key);
        outpswd = classicKeyPlain + classicKeyEncr;
    }
    private int TimeKey()
    {
        double fromMidnight, msinday;

        // Ticks since midnight over ticks per day (864,000,000,000) gives a fraction in [0,1),
        // scaled to 0..999,999,999; noon yields 500,000,000.
        msinday = 24d * 3600 * 1000 * 10000;

        fromMidnight = DateTime.Now.TimeOfDay.Ticks;
        var pseudoRandom = (fromMidnight / msinday);
        return (int)(pseudoRandom * 1000000000);
    }
    private void KeyToStr(ref string str, int binarykey)
    {
        int i;
        char[] mykey = new char[8];

        //Copia o str atual para o vetor mykey
        for (i = 0; i < str.Length; i++)
            mykey[i] = str[i];

        // Writes the low four base-52 digits, least significant first, into positions 0-3; with an
        // empty str the copy below stops at position 4, giving four letters.
        for (i = 0; i <= 3; i++)
        {
            int ch = 0, key = binarykey;
            ch = key % 52;

            mykey[i] = (char)(ch > 25 ? (97 + ch - 26) : (65 + ch));
            binarykey = binarykey / 52;
        }

        str = "";
        /* Transfere para o str.  */
        for (i = 0; mykey[i] != 0; i++)
            str += mykey[i].ToString();
    }
    private int StrToKey(string alphakey)
    {
        int r, k;

        r = 0;
        for (var i = 0; i <= 3; i++)
        {
            char ch = alphakey[i];
            r = r * 52 + (byte)ch;
            // Lowercase letters lose 71 to give 26-51, uppercase lose 65 to give 0-25.
            r += ch > 'Z' ? -(97 - 26) : -65; // Operador condicional 
        }
        k = r;
        return k;
    }
    private void Encrypt(ref string secret, string password, int key)
    {
        //Trata key == 0, senao senha não é gerada pois o codigo abaixo resulta em zero (0 vezes n)
        if (key == 0)
            key = 1;

        char ch;
        int i;

        int w = key;

        for (i = 0; i < password.Length; i++)
        {
            ch = password[i];

            // The product runs in unchecked int arithmetic, so long passwords wrap around; every
            // character and its position affect w.
            w = w * 52 + (byte)ch;
        }

        w = (w % key) + (key % w);

        KeyToStr(ref secret, w);
    }
    private bool CheckPassword(string correctpswd, string passwdstr)
    {
        try
        {
            int key;
            char[] key1 = new char[8];
            char[] key2 = new char[8];
            char[] key0 = new char[8];
            string plain1 = "";
            string s2 = "";
            string s0 = "";

            // Characters 0-3 of the stored code are the key letters and 4-7 the expected encrypted
            // letters; anything beyond is ignored.
            for (var i = 0; i <= 3; i++)
                key0[i] = correctpswd[i];

            for (var i = 4; i <= 7; i++)
            {
                key2[i - 4] = correctpswd[i];
                s2 = s2 + correctpswd[i];
            }

            //Senha que leio no BD
            for (var i = 0; key0[i] != 0; i++)
                s0 = s0 + key0[i].ToString();
            key = StrToKey(s0);

            // key1 is never filled, so plain1 stays empty and Encrypt produces exactly four
            // letters to compare with s2.
            for (var i = 0; key1[i] != 0; i++)
                plain1 = plain1 + key1[i].ToString();

            Encrypt(ref plain1, passwdstr, key);

            bool checkOk = plain1 == s2;

            return checkOk;
        }
        catch
        {
            //  Tolerância para a senhas geradas para sistemas externos diferente de 8 digitos e sem a correta criptografica. 
            System.Diagnostics.Trace.WriteLine("Ocorreu um erro ao verificar a senha do usuário. A senha não está criptografada com o algoritimo de segurança do sistema.");
            // Any failure, such as a stored code shorter than eight characters, is logged through
            // Trace and rethrown as SOLRITRAValidateException.
            throw new SOLRITRAValidateException(Properties.Resources.S_buSenhaCorrompida);
        }
    }

    #endregion
}
