/*
 * Holds the name, namespace and prefix of a GZip encoding policy assertion; suppresses
 * missing-XML-doc warnings for these constants.
 */
#pragma warning disable 1591

namespace GARMEREL.Lib.Communications.Compression
{
    internal static class SOLRITRACompressionPolicyConstants
    {
        public const string GZipEncodingName = "GZipEncoding";
        public const string GZipEncodingNamespace = "http://schemas.microsoft.com/ws/06/2004/mspolicy/netgzip1";
        public const string GZipEncodingPrefix = "gzip";        
    }
}
