using System;
using System.Collections.Generic;
using System.Linq;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Server para Manipulação de Imagens
    /// </summary>
    [SOLRITRAServerInfo(typeof(Resources), "SLibImageServerCaption", "G")]
    public class SOLRITRAImageServer : GARMEREL.Lib.Server.SOLRITRAServer, IRMSImageServer
    {
        #region Variáveis locais

        private static readonly IRMSCacheService ServerCache = CacheService.CreateTimedCache( 
            typeof(SOLRITRAImageServer), 
            "ServerCache", 
            TimeSpan.FromMinutes( 30 ), 
            true,
            CacheIsolation.IsolatedByDataBase,
            true );
        #endregion

        #region Contrutores

        public SOLRITRAImageServer()
            : base()
        {
        }
        #endregion

        #region Métodos IRMSImageServer Membros

        /// <summary>
        /// Compara o Hash da imagem com o fornecido para verificar se é a mesma Imagem
        /// </summary>
        /// <param name="id">Código do Registro da Imagem</param>
        /// <param name="hash">Valor Hexa gerado a partir da imagem</param>
        /// <returns>Verdadeiro caso a imagem seja igual à informada em Hash</returns>
        public bool CompareHash(int id, string hash)
        {
            this.InitServer();

            return this.GetCacheImageInfo(id).Hash == hash;
        }

        /// <summary>
        /// Retorna uma Imagem do cache com o ID informado, caso Hash e imagem não conferem os dados são retornados
        /// do Banco e o Cache é atualizado
        /// </summary>
        /// <param name="id">Código de Registro da Imagem</param>
        /// <returns>O registro e o Hash da Imagem</returns>
        public SOLRITRAImageInfo GetImageById(int id)
        {
            this.InitServer();

            SOLRITRAImageInfo imageInfo = GetCacheImageInfo(id);
            return imageInfo;
        }

        /// <summary>
        /// Inclui ou atualiza a imagem informada no Banco de Dados
        /// </summary>
        /// <param name="image">Dados da Imagem</param>
        /// <param name="ID">Código do Registro, caso seja "0" um código é automaticamente gerado.</param>
        /// <returns>Retorna o ID do registro do Banco que armazena a imagem, caso seja uma nova Imagem o ID será diferente do parametro dado, caso seja uma atualização manterá o parametro fornecido.</returns>
        public int SetImage(byte[] image, int ID)
        {
            this.InitServer();

            int id = SetImage(image, ID,"G");
            return id;
        }

        /// <summary>
        /// Remove a imagem do Banco de Dados.
        /// </summary>
        /// <param name="ID">Código do Registro da imagem</param>
        /// <remarks>Exclui e dispara uma  exception caso houver relacionamentos pendentes (ForeignKey).</remarks>
        public void RemoveImage(int ID)
        {
            this.InitServer();

            using (IRMSImageModule module = this.CreateModule<IRMSImageModule>("SOLRITRAImageModule"))
            {
                if (module.RemoveImage(ID))
                    ServerCache.Remove(ID.ToString());
            }
        }

        /// <summary>
        /// Retorna a logo do sistema para impressão de relatórios
        /// </summary>
        /// <param name="codColigada">código da Coligada</param>
        /// <param name="codSistema">código da aplicação que está sendo utilizada</param>
        /// <returns>Retorna logo para impressão de relatórios</returns>
        public SOLRITRAImageInfo GetLogo(int codColigada, string codSistema)
        {
            this.InitServer();
            return GetImageById(GetLogoId(codColigada));
        }

        /// <summary>
        /// Altera a logo atual do sistema
        /// </summary>
        /// <param name="image">imagem da Logo</param>
        /// <param name="codSistema">código da aplicação que está sendo utilizada</param>
        /// <param name="codUsuario">código do usuário que está atualizando a logo</param>
        /// <returns>retorna o código da imagem atualizada</returns>
        public int SetLogo(byte[] image, string codSistema, string codUsuario)
        {
            this.InitServer();

            int id = SetImage(image, GetCustomLogoID(), codSistema);
            this.DBS.QueryExec("UPDATE GPARAMS SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE,  IDCUSTOMLOGO = :IDCUSTOMLOGO",
                               codUsuario, id);
            return id;
        }

        public int GetLogoId(int codColigada)
        {
            this.InitServer();

            return GetTypeLogo() == 0 ? GetColigadaImageID(codColigada) : GetCustomLogoID();
        }

        public int GetCustomLogoID()
        {
            this.InitServer();

            using (IGParamsModule params_ = this.CreateModule<IGParamsModule>("GPARAMSModule"))
            {
                return SOLRITRAConvert.ToInt32(params_.CachedGParams.Idcustomlogo, -1);
            }
        }
        #endregion

        #region Métodos Privados

        private int GetColigadaImageID(int codColigada)
        {
            object obj = DBS.QueryValue(null, "SELECT IDIMAGEM\r\n          FROM GCOLIGADA (NOLOCK)\r\n          WHERE CODCOLIGADA = :CODCOLIGADA",
                                        codColigada);

            return SOLRITRAConvert.ToInt32(obj, -1);
        }

        private int GetTypeLogo()
        {
            using (IRMMdiServer server = SOLRITRABroker.CreateServer<IRMMdiServer>("RMMdiServer"))
            {
                return server.GetTypeLogo();
            }
        }

        /// <summary>
        /// Inclui ou atualiza a imagem informada no Banco de Dados
        /// Não deve ser chamado diretamente caso esteja apto para isso, use o SetImage(byte[] image, int ID)
        /// </summary>
        /// <param name="image">Dados da Imagem</param>
        /// <param name="id">Código do Registro, caso seja "0" um código é automaticamente gerado.</param>
        /// <param name="codSistema">codigo da aplicação (sistema) que está realizando o registro</param>
        /// <returns>Retorna o ID do registro do Banco que armazena a imagem, caso seja uma nova Imagem o ID será diferente do parametro dado, caso seja uma atualização manterá o parametro fornecido.</returns>
        private int SetImage(byte[] image, int id, string codSistema)
        {
            using (IRMSImageModule module = this.CreateModule<IRMSImageModule>("SOLRITRAImageModule"))
            {
                SOLRITRAImageInfo imageInfo;
                id = module.SetImage(image, this.AutoInc, id, codSistema, out imageInfo);
                if (imageInfo != null)
                    this.RefreshCache(id, imageInfo);
                return id;
            }
        }

        private SOLRITRAImageInfo GetCacheImageInfo(int id)
        {
            SOLRITRAImageInfo localImageInfo = ServerCache.Get<SOLRITRAImageInfo>(id.ToString());

            if (localImageInfo != null)
            {
                using (IRMSImageModule module = this.CreateModule<IRMSImageModule>("SOLRITRAImageModule"))
                {
                    string hash = module.GetHash(id);
                    if (localImageInfo.Hash == hash)
                    {
                        return localImageInfo;
                    }
                }
            }

            return RefreshCache(id);
        }

        /// <summary>
        /// Atualiza o registro guardado no cache, usar com inteligência
        /// </summary>
        /// <param name="id">Código do Registro</param>
        /// <returns></returns>
        private SOLRITRAImageInfo RefreshCache(int id)
        {
            using (IRMSImageModule module = this.CreateModule<IRMSImageModule>("SOLRITRAImageModule"))
            {
                SOLRITRAImageInfo imageInfo = module.GetImageInfo(id);
                return RefreshCache(id, imageInfo);
            }
        }

        /// <summary>
        /// Atualiza o registro guardado no cache, usar com inteligência
        /// </summary>
        /// <param name="id">Código do Registro</param>
        /// <param name="imageInfo">Informação da Imagem</param>
        /// <returns></returns>
        private SOLRITRAImageInfo RefreshCache(int id, SOLRITRAImageInfo imageInfo)
        {
            bool hasKey = ServerCache.Contains<SOLRITRAImageInfo>(id.ToString());

            if (hasKey)
            {
                ServerCache.Remove(id.ToString());
            }
            ServerCache.Put<SOLRITRAImageInfo>(id.ToString(), imageInfo);

            return imageInfo;
        }
        #endregion
    }
}
