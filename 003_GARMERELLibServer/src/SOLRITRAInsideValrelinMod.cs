/*
 * Reports whether a fixed UNC network share is reachable, and returns false when the check throws.
 */
using System.IO;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAInsideValrelinMod : SOLRITRAModule
    {
        public bool IsEnvironmentInternal()
        {
            try
            {
                return Directory.Exists("\\\\files.example\\InternalShare$");
            }
            catch 
            { 
                return false;
            }
        }
    }
}
