using System;
using System.IO;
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
    /// <summary>
    /// Módulo responsável pelo acesso ao servidor de anexos do Sistema.
    /// </summary>	
    public interface IRMSFileServerModule : IRMSModule, System.IDisposable
	{
        /// <summary>
        /// Adiciona um arquivo ao servidor de anexos.
        /// </summary>
        Guid AddFile(string fileName, bool deleteOrigin = true);

        /// <summary>
        /// Exclui o arquivo pelo identificador.
        /// </summary>
        void DeleteFile(Guid fileID);

        /// <summary>
        /// Exclui o arquivo pelo nome.
        /// </summary>
        void DeleteFile(string fileName);

        /// <summary>
        /// Obtém o caminho do arquivo pelo identificador.
        /// </summary>
        string GetFilePath(Guid fileID, bool checkExists);

        /// <summary>
        /// Obtém o caminho do arquivo pelo nome.
        /// </summary>
        string GetFilePath(string fileName, string filePath, bool checkExists);

        /// <summary>
        /// Obtém o caminho do servidor de anexos.
        /// </summary>
        string GetFileServerPath(bool checkExists);

        /// <summary>
        /// Obtém o tamanho do arquivo pelo identificador.
        /// </summary>
        long GetFileSize(Guid fileID);

        /// <summary>
        /// Obtém o tamanho do arquivo pelo nome.
        /// </summary>
        long GetFileSize(string fileName);

        /// <summary>
        /// Obtém um novo arquivo.
        /// </summary>
        Guid GetNewFile();

        /// <summary>
        /// Obtém um novo arquivo no diretório informado.
        /// </summary>
        string GetNewFile(string fileName, string directoryName);

        /// <summary>
        /// Lê parte do arquivo pelo identificador.
        /// </summary>
        byte[] Read(Guid fileID, int offSet, int count);

        /// <summary>
        /// Lê parte do arquivo pelo identificador.
        /// </summary>
        byte[] Read(Guid fileID, long offSet, int count);

        /// <summary>
        /// Lê o arquivo pelo nome.
        /// </summary>
        byte[] Read(string fileName);

        /// <summary>
        /// Grava dados no arquivo pelo identificador.
        /// </summary>
        void Write(Guid fileID, byte[] data, int count);

        /// <summary>
        /// Grava dados no arquivo pelo nome.
        /// </summary>
        void Write(string fileName, byte[] data, int count);

        /// <summary>
        /// Grava dados no arquivo pelo identificador com o modo de abertura informado.
        /// </summary>
        void Write(Guid fileID, byte[] data, int count, FileMode fileMode);
    }
    }
