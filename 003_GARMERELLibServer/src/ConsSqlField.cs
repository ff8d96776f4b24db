/*
 * Plain holder of three settable strings, each null until assigned.
 */
using System;

namespace GARMEREL.Lib.Server
{
    public class ConsSqlField
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Origin { get; set; }
    }
}
