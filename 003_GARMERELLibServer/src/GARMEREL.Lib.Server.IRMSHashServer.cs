using System;
using System.Data;
using System.Security.Cryptography;
using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Interface do servidor de Hash.
	/// </summary>	
    public interface IRMSHashServer : IRMSServer, System.IDisposable
    {
        bool UpdateHash(DataRow row, string password);
    }
    }
