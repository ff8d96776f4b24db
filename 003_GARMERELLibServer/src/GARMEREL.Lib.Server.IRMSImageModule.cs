using System;
using System.Windows.Forms;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Utils;

#if DevComp
using System.Data.SqlClient;
#endif
#if Oracle
using System.Data.OracleClient;
#endif
#if Tds
using Mono.Data.Tds;
#endif

namespace GARMEREL.Lib.Server
{
    public interface IRMSImageModule : IRMSModule, IDisposable
	{
        #region Métodos

        string GetHash(int id);

        SOLRITRAImageInfo GetImageInfo(int id);

        int SetImage(byte[] image, IRMSAutoInc AutoInc, int id, string codSistema, out SOLRITRAImageInfo imageInfo);

        bool RemoveImage(int id);

        #endregion Métodos
    }
}
