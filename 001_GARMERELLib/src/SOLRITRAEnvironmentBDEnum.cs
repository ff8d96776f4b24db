/*
 * Lists the database environments kept in GPARAMS.ENVIRONMENT, each tagged with a text code and
 * the name of its caption in Resources.
 */
using System;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Ambiente do banco de dados (GPARAMS.ENVIRONMENT).
    /// </summary>
    [Serializable]
    public enum SOLRITRAEnvironmentBDEnum
    {
        /// <summary>
        /// The text code "1" matches the item's numeric value.
        /// </summary>
        [SOLRITRAEnumItem("1", typeof(Resources), nameof(Resources.SLibEnvironmentBDProducao))]
        PRODUCTION = 1,

        [SOLRITRAEnumItem("2", typeof(Resources), nameof(Resources.SLibEnvironmentBDHomologacao))]
        HOMOLOG = 2
    }
}
