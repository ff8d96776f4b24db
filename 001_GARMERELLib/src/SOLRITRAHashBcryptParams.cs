/*
 * Bcrypt settings, either defaulted or parsed back from a stored string of '#'-separated KEY=value
 * segments as written by SOLRITRAHashBcryptService. Long key names are first shortened to their
 * mnemonics, then each segment is split on '=' and assigned by its key.
 */
using System;

namespace GARMEREL.Lib;

public class SOLRITRAHashBcryptParams : SOLRITRAHashAlgorithmParams
{
    #region PROPRIEDADES
    public bool Pepper { get; set; }
    public PepperType PepperType { get; set; }
    public int WorkFactor { get; set; }
    public HashTypeSHA HashType { get; set; }
    #endregion

    #region MÉTODOS PÚBLICOS
    public SOLRITRAHashBcryptParams(string? hash = null)
    {
        HashAlgorithm = RMHashAlgorithmName.Bcrypt;

        // Null or empty input gives the defaults for new hashes: work factor 10, SHA256
        // pre-hashing and no pepper.
        if (string.IsNullOrEmpty(hash))
        {
            Version = "4.0.2.0";
            Pepper = false;
            PepperType = PepperType.None;
            WorkFactor = 10;
            HashType = HashTypeSHA.SHA256;
        }
        else
        {
            //Recupera os valores da propriedade hash
            FillParamsByHash(hash);
        }
    }
    #endregion

    #region MÉTODOS PRIVADOS
    private void FillParamsByHash(string hash)
    {
        if (hash.Contains("Hash"))
            //Converte do formato normal para o formato de mnemonico
            hash = GenerateMnemonicos(hash);

        string[] vlrProperty = hash.Split('#');
        foreach (string prop in vlrProperty)
        {
            // Segments without '=' are skipped, including the empty one before the leading '#'.
            if (prop.Contains("="))
            {
                string[] pVlr = prop.Split('=');
                switch (pVlr[0].ToString())
                {
                    case "V":
                        Version = pVlr[1].ToString();
                        break;
                    case "P":
                        Pepper = Convert.ToBoolean(pVlr[1]);
                        break;
                    case "PT":
                        // Enum.Parse and Convert throw on names or text outside their types, so
                        // one malformed segment aborts construction.
                        PepperType = (PepperType)Enum.Parse(typeof(PepperType), pVlr[1]);
                        break;
                    case "WF":
                        WorkFactor = Convert.ToInt32(pVlr[1]);
                        break;
                    case "HT":
                        HashType = (HashTypeSHA)Enum.Parse(typeof(HashTypeSHA), pVlr[1]);
                        break;
                    case "HA":
                        HashAlgorithm = (RMHashAlgorithmName)Enum.Parse(typeof(RMHashAlgorithmName), pVlr[1]);
                        break;
                    case "H":
                        Hash = pVlr[1].ToString();
                        break;
                    // Unknown keys are stored as the hash value, matching the service, which
                    // writes unknown property names as H.
                    default:
                        Hash = pVlr[1].ToString();
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Order matters: PepperType before Pepper and HashType and HashAlgorithm before Hash,
    /// otherwise 'HashType' would become 'HType' and no longer match HT.
    /// </summary>
    private string GenerateMnemonicos(string hash)
    {
        //#V=Version#P=Pepper#PT=PepperType#WF=WorkFactor#HT=HashType#HA=HashAlgorithm#H=Hash

        return hash
            .Replace("Version", "V")
            .Replace("PepperType", "PT")
            .Replace("WorkFactor", "WF")
            .Replace("HashType", "HT")
            .Replace("HashAlgorithm", "HA")
            .Replace("Hash", "H")
            .Replace("Pepper", "P");
    }
    #endregion
}
