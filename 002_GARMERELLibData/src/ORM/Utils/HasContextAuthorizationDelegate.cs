using GARMEREL.Lib.Api;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;

namespace GARMEREL.Lib.Data.ORM.Utils
{
    /// <summary>
    /// This delegate checks the caller context, provided a complex function in a wide scope usage such as country registered code, 
    /// loged user authorization, application context, etc.
    /// </summary>
    /// <returns></returns>
    public delegate bool HasContextAuthorizationDelegate(SOLRITRABaseDTO obj, IClassMapper classMapper, int? executeId);
}
