using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Server.Menu.Metadata;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.Menu
{
    /// <summary>
    /// Implementa <see cref="SOLRITRAServer"/>.
    ///  Recupara a colleciton de <see cref="SOLRITRAMenuServerMetadataDto"/>.
    /// </summary>
    [SOLRITRAServerInfo(typeof(Resources), "SOLRITRAMenuServerMetadataServer", "G")]
    public class SOLRITRAMenuServerMetadataServer : SOLRITRAServer, IRMSMenuServerMetadataServer
    {
        static readonly IRMSCacheService MetadataMenuCache = CacheService.CreateCache(typeof(SOLRITRAMenuServerMetadataServer), CacheKey);
        const string CacheKey = @"SOLRITRAMenuServerMetadataServer";

        /// <summary>
        /// Recupera os Menus de uma nova consulta
        /// </summary>
        /// <returns><see cref="IEnumerable{SOLRITRAMenuServerMetadataDto}"/></returns>
        IEnumerable<SOLRITRAMenuServerMetadataDto> GetMenusFromDB()
        {
            InitServer();
            var sql = $@"SELECT TAGMENU,GMENU.CODSISTEMA,GMODULO.MODULECAPTION,CLASSNAMERIBBON,GMENU.MENUTYPE FROM 
                     GMENU {DBS.Dialect.NoLockStatment}
                     LEFT JOIN GMODULO {DBS.Dialect.NoLockStatment}
                     ON GMENU.CODSISTEMA = GMODULO.CODSISTEMA AND GMENU.CLASSNAMERIBBON = GMODULO.CLASSNAME                     
                     WHERE  GMENU.MENUTYPE IN (0,1)
                     ORDER BY GMENU.CODSISTEMA";
            var entity = DBS.GetAll<MenuServerMetadataEntity>(sql);
            var model = GetModel(entity);
            //Atualiza o cache
            MetadataMenuCache.Put(CacheKey, model);
            return model;
        }

        /// <summary>
        /// Recupera todas os menus do cache.
        /// </summary>
        /// <param name="menuType">Tipo de menu a ser recuperado</param>
        public IEnumerable<SOLRITRAMenuServerMetadataDto> GetMenus(MenuServerMetadataMenuType menuType)
        {
            //Recupera os menus do cache
            var menus = MetadataMenuCache.Get<IEnumerable<SOLRITRAMenuServerMetadataDto>>(CacheKey);
            //Recupera os menus do Banco de Dados
            if (menus == null)
            {
                menus = GetMenusFromDB();
            }
            //Recupera os menus do de acordo com o TipoDoMenu
            return menus.Where(x => x.Menutype == menuType);
        }


        /// <summary>
        /// Recupera todas os menus do cache.
        /// </summary>
        public IEnumerable<SOLRITRAMenuServerMetadataDto> GetMenus()
        {
            //Recupera os menus do cache
            var menus = MetadataMenuCache.Get<IEnumerable<SOLRITRAMenuServerMetadataDto>>(CacheKey);
            //Recupera os menus do Banco de Dados
            if (menus == null)
            {
                menus = GetMenusFromDB();
            }
            return menus;
        }

        /// <summary>
        /// Retorna o mapper <see cref="IMapper"/>.
        /// Mapper usado para para mapeamento devidos dos campos de <see cref="SOLRITRAMenuServerMetadataDto"/> para 
        /// <see cref="MenuServerMetadataEntity"/>.
        /// </summary>
        public IMapper EntityToDtoMapper
        {
            get => SOLRITRAMenuServerMetadataAutoMapperConfig.GetMapper();
        }

        /// <summary>
        /// Irá executar o mapper da propriedade <see cref="EntityToDtoMapper"/> para transforma
        /// de <see cref="MenuServerMetadataEntity"/> para
        /// <see cref="SOLRITRAMenuServerMetadataDto"/>
        /// </summary>
        protected IEnumerable<SOLRITRAMenuServerMetadataDto> GetModel(IEnumerable<MenuServerMetadataEntity> entity)
        {
            return EntityToDtoMapper.Map<IEnumerable<SOLRITRAMenuServerMetadataDto>>(entity);
        }

    }
}
