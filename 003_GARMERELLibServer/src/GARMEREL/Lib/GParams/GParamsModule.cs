using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.CrcBase;
using System;
using System.Linq;

namespace GARMEREL.Lib.GParams
{
    [SOLRITRAServerInfo( typeof(GARMEREL.Lib.Properties.Resources), "GPARAMS", "G")]
    /// <summary>
    /// Classe de módulo específica da tabela Gparams 
    /// </summary>
    public class GParamsModule : SOLRITRAModule, IGParamsModule, IGParamsCRCManagement, IGParamsCacheManagement
    {
        /// <summary>
        /// Cache de parâmetros do produto
        /// </summary>
        private static IRMSCacheService GParamsCache = CacheService.CreateTimedCache(typeof(string), "GParamsModule",
                                                                    TimeSpan.FromMinutes(10),false);
        private const string CACHEKEY = "GParams";

        /// <summary>
        /// Objeto que retorna os Gparams do meu servidor dentro de um cache com logica de atualização
        /// </summary>
        public IGPARAMS_GET CachedGParams
        {
            get
            {
                GPARAMS gParams;
                if (GParamsCache.TryGet(CacheKey(), out gParams))
                {
                    return gParams;
                }
                else
                {
                    gParams = DBS.GetAll<GPARAMS>($"SELECT * FROM GPARAMS{DBS.Dialect.NoLockStatment}").FirstOrDefault();
                    var companyCRC = DBS.GetAll<CompanyCRC>($@"SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME FROM GCOLIGADA  {DBS.Dialect.NoLockStatment}
               WHERE CODCOLIGADA > 0 ORDER BY CODCOLIGADA").FirstOrDefault();
                    gParams.CompanyCRC = companyCRC;
                    GParamsCache.Put(CacheKey(), gParams);
                    return gParams;
                }
            }
        }

        /// <summary>
        /// Metodo para limpar o cache de parametros no servidor
        /// </summary>
        public bool ClearGParamsCache()
        {
            GParamsCache.Clear<GPARAMS>(CacheKey());
            return !GParamsCache.Contains<GPARAMS>(CacheKey());
        }

        private string CacheKey()
        {
            return $"{GParamsModule.CACHEKEY};{DBS?.DatabaseId}";
        }

        bool IGParamsCacheManagement.ClearCache()
        {
            return ClearGParamsCache();
        }

        #region swagger_rmanager / novo
        /// <summary>
        /// CRC do Gparams
        /// </summary>
        SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();

        /// <summary>
        /// Verifica o CRC do CheckCRCParams
        /// </summary>
        bool IGParamsCRCManagement.CheckCRCParams()
        {
            crc.SetDbServices(this.DBS);
            return crc.CheckCRCParams(CachedGParams);
        }

        /// <summary>
        /// Verifica o CRC da aba Parâmetros de licença do GARMEREL Parameter
        /// </summary>
        /// <returns></returns>
        bool IGParamsCRCManagement.CheckCRCParamsLicense()
        {
            crc.SetDbServices(this.DBS);
            return crc.CheckCRCParamsLicence(CachedGParams);
        }
        /// <summary>
        /// Atualiza os dois CRCs (CheckCRCParams e CheckCRCParamsLicense) da tabela GPARAMS
        /// </summary>
        void IGParamsCRCManagement.UpdateCRC()
        {
            GPARAMS gparams = DBS.GetAll<GPARAMS>($"SELECT * FROM GPARAMS{DBS.Dialect.NoLockStatment}").FirstOrDefault();
            var companyCRC = DBS.GetAll<CompanyCRC>($@"SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME FROM GCOLIGADA  {DBS.Dialect.NoLockStatment}
               WHERE CODCOLIGADA > 0 ORDER BY CODCOLIGADA").FirstOrDefault();
            gparams.CompanyCRC = companyCRC;
            crc.SetDbServices(this.DBS);
            //atribui o crc da aba Parâmetros de GARMEREL.Parameter à variável crc
            short crcCode = crc.CalcCRCParams(gparams);
            //atribui o crc da aba Parâmetros de licença de GARMEREL Parameter à variável crcLic
            short crcLic = crc.CalcCRCParamsLicence(gparams);
            DBS.QueryExec(@"UPDATE GPARAMS SET 
            CONTROLE = :CONTROLE, 
            CONTROLELIC = :CONTROLELIC,
            RECMODIFIEDBY = 'SYSTEM', 
            RECMODIFIEDON = $DATE",
                new object[] { crcCode, crcLic });
            ClearGParamsCache();        }

        /// <summary>
        /// Atualiza o CRC do CheckCRCParams da tabela GPARAMS
        /// </summary>
        void IGParamsCRCManagement.UpdateCRCParams()
        {
            GPARAMS gparams = DBS.GetAll<GPARAMS>($"SELECT * FROM GPARAMS{DBS.Dialect.NoLockStatment}").FirstOrDefault();
            var companyCRC = DBS.GetAll<CompanyCRC>($@"SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME FROM GCOLIGADA  {DBS.Dialect.NoLockStatment}
               WHERE CODCOLIGADA > 0 ORDER BY CODCOLIGADA").FirstOrDefault();
            gparams.CompanyCRC = companyCRC;
            crc.SetDbServices(this.DBS);
            short crcCode = crc.CalcCRCParams(gparams);
            DBS.QueryExec(@"UPDATE GPARAMS SET 
            CONTROLE = :CONTROLE, 
            RECMODIFIEDBY = 'SYSTEM', 
            RECMODIFIEDON = $DATE",
                new object[] { crcCode });
            ClearGParamsCache();
        }

        /// <summary>
        /// Atualiza o crc do checkCRCParamsLicence da tabela GPARAMS
        /// </summary>
        void IGParamsCRCManagement.UpdateCRCParamsLicense()
        {
            GPARAMS gparams = DBS.GetAll<GPARAMS>($"SELECT * FROM GPARAMS{DBS.Dialect.NoLockStatment}").FirstOrDefault();
            var companyCRC = DBS.GetAll<CompanyCRC>($@"SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME FROM GCOLIGADA  {DBS.Dialect.NoLockStatment}
               WHERE CODCOLIGADA > 0 ORDER BY CODCOLIGADA").FirstOrDefault();
            gparams.CompanyCRC = companyCRC;
            crc.SetDbServices(this.DBS);
            short crcLic = crc.CalcCRCParamsLicence(gparams);
            DBS.QueryExec(@"UPDATE GPARAMS SET 
            CONTROLELIC = :CONTROLE,
            RECMODIFIEDBY = 'SYSTEM', 
            RECMODIFIEDON = $DATE",
                new object[] { crcLic });
            ClearGParamsCache();
        }
        #endregion
    }
}
