using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Data.ORM;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Interface básica para customização de servidores de dados.    
    /// </summary>
    public interface IRMSCustomCrudServer : IRMSCustom
    {
        #region Métodos

        /// <summary>
        /// Evento antes de executar a rotina de GetAll.
        /// </summary>
        event DoGetAllPreEventHandle DoGetAllPre;
        /// <summary>
        /// Evento após de executar a rotina de GetAll.
        /// </summary>
        event DoGetAllPostEventHandle DoGetAllPost;
        /// <summary>
        /// Evento antes de executar a rotina de Get.
        /// </summary>
        event DoGetPreEventHandle DoGetPre;
        /// <summary>
        /// Evento após de executar a rotina de Get.
        /// </summary>
        event DoGetPostEventHandle DoGetPost;
        /// <summary>
        /// Evento antes de executar a rotina de Post.
        /// </summary>
        event DoPostPreEventHandle DoPostPre;
        /// <summary>
        /// Evento após de executar a rotina de Post.
        /// </summary>
        event DoPostPostEventHandle DoPostPost;
        /// <summary>
        /// Evento antes de executar a rotina de Put.
        /// </summary>
        event DoPutPreEventHandle DoPutPre;
        /// <summary>
        /// Evento após de executar a rotina de Put.
        /// </summary>
        event DoPutPostEventHandle DoPutPost;
        /// <summary>
        /// Evento antes de executar a rotina de Patch.
        /// </summary>
        event DoPatchPreEventHandle DoPatchPre;
        /// <summary>
        /// Evento após de executar a rotina de Patch.
        /// </summary>
        event DoPatchPostEventHandle DoPatchPost;
        /// <summary>
        /// Evento antes de executar a rotina de Delete.
        /// </summary>
        event DoDeletePreEventHandle DoDeletePre;
        /// <summary>
        /// Evento após de executar a rotina de Delete.
        /// </summary>
        event DoDeletePostEventHandle DoDeletePost;
        /// <summary>
        /// Evento antes de executar a rotina de LookupAll.
        /// </summary>
        event DoGetLookUpAllPreEventHandle DoGetLookupAllPre;
        /// <summary>
        /// Evento após de executar a rotina de LookupAll.
        /// </summary>
        event DoGetLookUpAllPostEventHandle DoGetLookupAllPost;
        /// <summary>
        /// Evento antes de executar a rotina de LookUp.
        /// </summary>
        event DoGetLookUpPreEventHandle DoGetLookUpPre;
        /// <summary>
        /// Evento após de executar a rotina de LookUp.
        /// </summary>
        event DoGetLookUpPostEventHandle DoGetLookUpPost;

        #endregion Métodos
    }
}
