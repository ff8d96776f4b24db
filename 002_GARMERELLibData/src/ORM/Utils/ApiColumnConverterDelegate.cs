/*
 * Converters between Json.NET JProperty objects and plain values, in both directions.
 */
using Newtonsoft.Json.Linq;

namespace GARMEREL.Lib.Data.ORM.Utils
{
    public delegate object ApiDtoPropertyConverterDelegate(JProperty obj);
    public delegate JProperty ApiColumnConverterDelegate(object obj, string propName);
}
