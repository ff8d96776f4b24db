using AutoMapper;
using GARMEREL.Lib.Server.Menu.Metadata;

namespace GARMEREL.Lib.Server.Menu
{
    /// <summary>
    /// Configuração do AutoMapper que converte as entidades de metadados do menu nos DTOs.
    /// </summary>
    public static class SOLRITRAMenuServerMetadataAutoMapperConfig
    {
        #region Fields

        /// <summary>
        /// Instância única do mapeador, criada na primeira chamada.
        /// </summary>
        private static readonly System.Lazy<IMapper> _mapper = new System.Lazy<IMapper>(() =>
            new MapperConfiguration(cfg => cfg.CreateMap<MenuServerMetadataEntity, SOLRITRAMenuServerMetadataDto>()).CreateMapper());

        #endregion

        #region Methods

        /// <summary>
        /// Devolve o mapeador de <see cref="MenuServerMetadataEntity"/> para <see cref="SOLRITRAMenuServerMetadataDto"/>.
        /// </summary>
        public static IMapper GetMapper() => _mapper.Value;

        #endregion
    }
}
