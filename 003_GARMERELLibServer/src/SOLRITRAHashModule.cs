/*
 * Verifies and creates password hashes and migrates stored hashes to the algorithm a system
 * parameter selects. The algorithm of an existing hash is inferred from the hash string itself.
 * The target algorithm is SHA-512 when parameter 98 holds "1", otherwise MD5. UpdateHash combines
 * these: after the password matches the row's SENHA, it rehashes with the target algorithm,
 * recomputes CONTROLE and writes the table back.
 */
namespace GARMEREL.Lib.Server
{
    using GARMEREL.Lib.Data;
    using GARMEREL.Lib.Server.CrcBase;
    using GARMEREL.Lib.GParams;
    using System;
    using System.Data;
    using System.Linq;

    public class SOLRITRAHashModule : SOLRITRAModule, IRMSHashModule
    {
        public bool CheckPassword(string pwdStrHash, string correctPwd)
        {
            // The parameters are derived from the stored hash, so verification uses whatever
            // algorithm that hash records.
            SOLRITRAHashAlgorithmParams hashParams = SOLRITRAHashAlgorithmParamsFactory.New(pwdStrHash);
            IRMSHashAlgorithm algoritmo = SOLRITRAHashAlgorithmFactory.New(hashParams);
            bool correct = algoritmo.VerifyHash(correctPwd, pwdStrHash);
            return correct;
        }

        public string GeneratePassword(string text, RMHashAlgorithmName algoritmo)
        {
            SOLRITRAHashAlgorithmParams hashParams = SOLRITRAHashAlgorithmParamsFactory.New(algoritmo, null);
            IRMSHashAlgorithm IRMSHashAlgorithm = SOLRITRAHashAlgorithmFactory.New(hashParams);
            string hashTexto = IRMSHashAlgorithm.GenerateHash(text);
            return hashTexto;
        }

               
        public bool UpdateHash(DataRow row, string password) 
        {
            string pwdStrHash = SOLRITRAConvert.ToString(row["SENHA"]);

            // A rehash happens only when the password is non-empty, matches, and either its
            // algorithm differs from the target or the stored text contains "Hash". An empty or
            // wrong password leaves the row alone and still returns true.
            if ((!string.IsNullOrEmpty(password) && 
                this.CheckPassword(pwdStrHash, password)) &&
                (this.IsDifferentAlgorithms(pwdStrHash) || (pwdStrHash.Contains("Hash"))))
            {
                SOLRITRACrcSecurity crcSecurity = new SOLRITRACrcSecurity();
                
                string novaSenha = this.GeneratePasswordWithDefinedHashAlgorithm(password);                

                row["SENHA"] = novaSenha;
                // CONTROLE is computed after SENHA changes, so the checksum covers the new hash.
                row["CONTROLE"] = crcSecurity.CalcCRCUsuario(row);
                
                // The whole table is written back; zero affected rows yields false.
                int affected = DBS.QueryUpdate(row.Table);
                if (affected == 0)
                    return false; 
            }
            return true; 
        }
        
        public bool UseNewHash() 
        {
            string sql = "SELECT VALOR FROM GPARAMETROSSISTEMA (NOLOCK) WHERE ID = :ID";
            // A missing parameter value defaults to "0", which selects MD5.
            object o = DBS.QueryValue(0, sql, new object[] { 98 });
            return SOLRITRAConvert.ToString(o, "0") == "1"; 
        }

        public bool IsDifferentAlgorithms(string pwdStrHash)
        {
            RMHashAlgorithmName currentHash = SOLRITRAHashAlgorithmParamsFactory.DiscoveryAlgorithm(pwdStrHash);
            RMHashAlgorithmName newHash = this.DetectHashAlgorithmRM();

            return (currentHash != newHash);
        }


        public RMHashAlgorithmName DetectHashAlgorithmRM()
        {
            // Each call queries the database, so one UpdateHash can read parameter 98 more than
            // once.
            return (this.UseNewHash()) ? RMHashAlgorithmName.HASH_SHA512 : RMHashAlgorithmName.HASH_MD5;
        }
        
        public string GeneratePasswordWithDefinedHashAlgorithm(string text) 
        {
            RMHashAlgorithmName algorithmToUse = this.DetectHashAlgorithmRM();            
            return this.GeneratePassword(text, algorithmToUse);
        }
    }
}
