using AutoMapper;
using GARMEREL.Lib.Server.NotifyServer.Domain;

namespace GARMEREL.Lib.Server.NotifyServer.Infra
{
    public static class ControllerMapper
    {
        #region Fields

        /// <summary>
        /// Armazena a instãncia do AutoMapper que realiza a conversão das classes.
        /// </summary>
        internal static IMapper Mapper { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Inicializar uma nova instancia de <see cref="ControllerMapper"/>/>
        /// </summary>
        static ControllerMapper()
        {
            Mapper = new MapperConfiguration(cfg => cfg.AddProfile<NotifyServerExecutionMapperProfile>()).CreateMapper();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converte o objeto de origem <see cref="ControllerEntity"/> para um novo objeto <see cref="ControllerModel"/>.
        /// </summary>
        /// <param name="entity">Outro objeto a ter os dados convertidos.</param>
        /// <returns>Objeto <see cref="ControllerModel"/> com os mesmos dados simplificados.</returns>
        public static ControllerModel ToModel(this ControllerEntity entity) => Mapper.Map<ControllerModel>(entity);

        /// <summary>
        /// Converte o objeto de origem <see cref="ControllerModel"/> para um novo objeto <see cref="ControllerEntity"/>.
        /// </summary>
        /// <param name="source">Outro objeto a ter os dados convertidos.</param>
        /// <returns>Objeto <see cref="ControllerEntity"/> com os mesmos dados simplificados.</returns>
        public static ControllerEntity ToEntity(this ControllerModel source)
        {
            return source == null ? null : Mapper.Map<ControllerEntity>(source);
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Perfil de mapeamento que define as regras de "de-para" para <see cref="ControllerMapper"/>.
        /// </summary>
        internal class NotifyServerExecutionMapperProfile : Profile
        {
            /// <summary>
            /// Inicializar uma nova instancia de <see cref="NotifyServerExecutionMapperProfile"/>/>
            /// </summary>
            public NotifyServerExecutionMapperProfile()
            {
                CreateMap<ControllerModel, ControllerEntity>().ReverseMap();
                CreateMap<ControllerEntity, ControllerModel>().ReverseMap();
            }
        }

        #endregion
    }
}
