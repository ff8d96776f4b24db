/*
 * Wraps a list of service entries, which starts as an empty list.
 */
using GARMEREL.Lib.Interfaces.ORM;
using System.Collections.Generic;

namespace GARMEREL.Lib.Server.HotReload.Domain.Model
{
    public class ServicesInfoModel : IRMSORMDataModel
    {
        public List<ServiceInfoModel> ServicesInfo = new List<ServiceInfoModel>();
    }
}
