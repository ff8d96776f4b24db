/*
 * Declares a public class that has no members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GARMEREL.Lib.FrameHTML
{
    public class SOLRITRAJavaScriptDateTimeConverter
    {
    }
}
