/*
 * Dapper mapping of ControllerModel to GNOTIFYSERVEREXECUTION, keyed explicitly on notify server
 * and executor names; ControllerRepository.Add inserts with the shared Default instance.
 */
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Server.NotifyServer.Domain;

namespace GARMEREL.Lib.Server.NotifyServer.Infra
{
    public class ControllerClassMapper : ClassMapper<ControllerModel>
    {
        public static readonly ControllerClassMapper Default = new ControllerClassMapper();
        public ControllerClassMapper()
        {
            Table("GNOTIFYSERVEREXECUTION");

            Map(x => x.NotifyServerName).Key(KeyType.Explicit);
            Map(x => x.ExecutorName).Key(KeyType.Explicit);
            Map(x => x.LastPoolDate);
            Map(x => x.ServerName);
        }
    }
}
