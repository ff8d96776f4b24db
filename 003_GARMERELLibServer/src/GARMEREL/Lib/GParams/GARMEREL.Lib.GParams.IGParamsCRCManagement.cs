using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib.GParams
{
	/// <summary>
	/// Modulo de Cache, Leitura e Atualização de parametros GParams, Integração com banco de dados e Logs (interface).
	/// </summary>	
	internal interface IGParamsCRCManagement : IRMSModule, System.IDisposable
    {
        /// <summary>
        /// Atribui CRC caso os parametros de LDAP e de data access estejam ok.
        /// </summary>
        bool CheckCRCParams();

        /// <summary>
        /// Atribui CRC caso os parametros de licença estejam ok.
        /// </summary>
        bool CheckCRCParamsLicense();

        /// <summary>
        /// Atribuir CRC em ambos os parametros.
        /// </summary>
        void UpdateCRC();

        /// <summary>
        /// Atribuir CRC nos parametros de LDAP e licença.
        /// </summary>
        void UpdateCRCParams();

        /// <summary>
        /// Atribuir CRC no parametro de licença.
        /// </summary>
        void UpdateCRCParamsLicense();
    }
    }
