/*
 * Declares an empty public class with no members or behaviour.
 */
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server.ServerLog
{
    public class SOLRITRABasicBuilder
    {       
    }
}
