/*
 * Stores server-side files under one root directory and works out each file's location from
 * configuration, an optional tenant subfolder and a file ID or name. GetFileServerPath builds the
 * root. It uses the configured path, or "Arquivos" next to the assembly, and adds a folder named
 * from the caller's connection id when the localization server reports that tenant paths are
 * enabled. Two static caches keep that flag and whether the root has already been created. The
 * GetFilePath overloads add a Guid or a name with ".tmp", or a subdirectory, and check name-based
 * paths against the root with EnsureInsideFolder. Create, add, write, size and delete resolve
 * their paths through these overloads. Read(String) takes a full path and only checks it against
 * the root.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo utilizado para o armazenamento de arquivos, através de um diretório local do servidor continuum.
    /// Para funcionar corretamente, , criar um diretório no diretório de executáveis do Continuum Server
    /// com o nome "Arquivos". Já existente funcionará corretamente. 
    /// 
    /// Também será possível especificar um diretório diferente dentro do arquivo Continuum.Server.exe.config, 
    /// adicionando a chave FileServerPath na seção "appSettings": 
    /// &lt;add key="FileServerPath" value="C:\Arquivos" /&gt;
    /// </summary>
    public class SOLRITRAFileServerModule : SOLRITRAModule, IRMSFileServerModule
    {
        /// <summary>
        /// Each cache holds a single value under its key: whether the root directory was already
        /// ensured, and whether tenant paths are enabled.
        /// </summary>
        private const String DIRECTORY_CHECKED_KEY = "DIRECTORYCHECKEDKEY";
        private const String TENANT_PATH_KEY = "TENANTPATHKEY";
        private static readonly GARMEREL.Lib.Cache.IRMSCacheService cacheDirectoryChecked = GARMEREL.Lib.Cache.CacheService.CreateCache(typeof(SOLRITRAFileServerModule), nameof(cacheDirectoryChecked), GARMEREL.Lib.Cache.CacheIsolation.IsolatedByDataBase, false);
        private static readonly GARMEREL.Lib.Cache.IRMSCacheService cacheIsTenantPathenabledEnabled = GARMEREL.Lib.Cache.CacheService.CreateCache(typeof(SOLRITRAFileServerModule), nameof(cacheDirectoryChecked), GARMEREL.Lib.Cache.CacheIsolation.IsolatedByDataBase, false);
        #region " Métodos Públicos "

        public string GetFileServerPath(Boolean checkExists)
        {
            String path = GARMEREL.Lib.ConfigOptions.Settings.Default.GetValue<String>(GARMEREL.Lib.ConfigOptions.RMSCONFIGOPTIONSENUM.fileServerPath, true);
            // Once this flag is set, the existence check and directory creation further down are
            // skipped on later calls.
            Boolean check = cacheDirectoryChecked.Get<Boolean>(DIRECTORY_CHECKED_KEY);//se o caminho do fileSerPath foi realmente validado
            try
            {
                // With no configured value the root is the assembly's folder plus "Arquivos", for
                // example <exe dir>\Arquivos.
                if (String.IsNullOrEmpty(path))
                    path = Path.Combine(SOLRITRAUtils.GetAssemblyPath(typeof(SOLRITRAFileServerModule).Assembly), "Arquivos");

                // Null means the flag has not been asked for yet. The localization server is
                // contacted only on that miss, and the answer, false included, is then cached.
                var isTenantPathenabled = cacheIsTenantPathenabledEnabled.Get<bool?>(TENANT_PATH_KEY);
                if (isTenantPathenabled == null)
                {
                    using (IRMSLocalization localization = SOLRITRABroker.CreateServer<IRMSLocalization>("SOLRITRALocalizationServer"))
                    {
                        isTenantPathenabled = localization.IsTenantPathenabledEnabled();
                        cacheIsTenantPathenabledEnabled.Put(TENANT_PATH_KEY, isTenantPathenabled);
                    }
                }
                // Example: root C:\Arquivos and connection id "ABC" give C:\Arquivos\ABC. With no
                // principal the tenant name is empty and the root is left unchanged.
                if (isTenantPathenabled == true)
                {
                    var tenantPath = GetTenantPath();
                    if (!string.IsNullOrEmpty(tenantPath))
                        path = Path.Combine(path, tenantPath);
                }
                //Se não encontrou o path como paramatro de configuração do serviço, verifica se o diretório de instalação do servidor existe.
                if (!check)
                {
                    // The cached flag is one value for its key, not one per path, so once it is
                    // set a tenant subfolder reached later is not created here.
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    cacheDirectoryChecked.Put(DIRECTORY_CHECKED_KEY, true); //se criou o root do path, armazena para nao verificar sempre ( D:\Continuum\Test\Arquivos\ )
                }
            }
            catch
            {
                // Any failure inside the try, such as the localization call or CreateDirectory,
                // turns into this one application exception naming FileServerPath. The inner
                // exception is not attached.
                throw new SOLRITRAApplicationException(String.Format(Properties.Resources.SLibErroArquivoOuCaminhoInexistentesOuSemPermissao, "FileServerPath"));
            }

            return path;
        }
        public virtual String GetFilePath(Guid fileID, Boolean checkExists)
        {
            String path = this.GetFileServerPath(checkExists);
            // Example: <root>\3f2a…-….tmp. A Guid string has only hex digits and hyphens, so no
            // containment check is made here.
            path = Path.Combine(path, fileID + ".tmp");
            return path;
        }
        public String GetFilePath(String fileName, Boolean checkExists)
        {
            String basePath = this.GetFileServerPath(checkExists);
            // The path is joined with a backslash instead of Path.Combine, so a rooted fileName
            // cannot replace the base. Names with ".." that resolve outside the root make
            // EnsureInsideFolder throw, and otherwise it returns this path unchanged.
            String path = basePath + @"\" + fileName + ".tmp";
            return EnsureInsideFolder(basePath, path);
        }
        public String GetFilePath(String fileName, String filePath, Boolean checkExists)
        {
            String basePath = this.GetFileServerPath(checkExists);
            // filePath is a subdirectory relative to the root. It is checked before anything is
            // created, so a path outside the root throws first.
            String path = basePath + @"\" + filePath.Trim();
            EnsureInsideFolder(basePath, path);
            if (checkExists)
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path); //se nao encontrou o directory especifico, cria

            // GetFileName keeps only the last segment of fileName. Example: fileName "a\b.tmp"
            // with filePath "docs" gives <root>\docs\b.tmp.
            return path + @"\" + System.IO.Path.GetFileName(fileName);
        }
        public virtual Int64 GetFileSize(Guid fileID)
        {
            String path = this.GetFilePath(fileID, true);
            // FileInfo.Length throws when the file does not exist.
            return new FileInfo(path).Length;
        }
        public Int64 GetFileSize(String fileName)
        {
            String path = this.GetFilePath(fileName, true);
            return new FileInfo(path).Length;
        }
        public virtual void DeleteFile(Guid fileID)
        {
            String path = this.GetFilePath(fileID, false);
            // A missing file is ignored, so deleting twice does not fail.
            if (File.Exists(path))
                File.Delete(path);
        }
        public void DeleteFile(String fileName)
        {
            String path = this.GetFilePath(fileName, false);
            if (File.Exists(path))
                File.Delete(path);
        }
        public virtual Guid GetNewFile()
        {
            Guid fileID = Guid.NewGuid();

            String path = this.GetFilePath(fileID, false);

            // File.Create makes an empty file, or truncates an existing one, so that later Write
            // calls can append to it.
            using (FileStream fsTemp = File.Create(path))
            {
                fsTemp.Close();
            }
            return fileID;
        }
        public String GetNewFile(string fileName, string directoryName)
        {
            string path;
            if (!string.IsNullOrWhiteSpace(directoryName))
            {
                // Example: "report.pdf" in "docs" is stored as <root>\docs\report.tmp and
                // "docs\report" is returned. Replace removes every ".tmp" substring, not only the
                // extension.
                fileName = Path.ChangeExtension(fileName, ".tmp");

                path = this.GetFilePath(fileName, directoryName, true);

                fileName = fileName.Replace(".tmp", "");

                fileName = directoryName + "\\" + fileName;
            }
            else
            {
                // Without a directory, the name overload adds ".tmp" itself and checks
                // containment. fileName is returned unchanged.
                path = this.GetFilePath(fileName, false);
            }
            using (FileStream fsTemp = File.Create(path))
            {
                fsTemp.Close();
            }

            return fileName;
        }
        public virtual Guid AddFile(String fileName, Boolean deleteOrigin = true)
        {
            Guid fileID = Guid.NewGuid();
            String path = this.GetFilePath(fileID, false);
            // The source must exist. The target is a fresh Guid path, so it cannot already be
            // taken.
            if (deleteOrigin)
                File.Move(fileName, path);
            else
                File.Copy(fileName, path);
            return fileID;
        }

        public virtual void Write(Guid fileID, Byte[] data, Int32 count)
        {
            String path = this.GetFilePath(fileID, true);
            // Append creates the file when it is missing, so successive calls join chunks in the
            // order they are made. Only the first count bytes of data are written.
            using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write))
            {
                fs.Write(data, 0, count);
                fs.Close();
            }
        }

        public void Write(String fileName, Byte[] data, int count)
        {
            String path = this.GetFilePath(fileName, true);
            using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write))
            {
                fs.Write(data, 0, count);
                fs.Close();
            }
        }

        public virtual void Write(Guid fileID, Byte[] data, Int32 count, FileMode fileMode)
        {
            String path = this.GetFilePath(fileID, true);
            // The caller chooses the mode, for example Create to overwrite instead of append.
            using (FileStream fs = new FileStream(path, fileMode, FileAccess.Write))
            {
                fs.Write(data, 0, count);
                fs.Close();
            }
        }

        [Obsolete("O parâmetro Offset deve ser do tipo long.")]
        public virtual Byte[] Read(Guid fileID, int offSet, Int32 count)
        {
            // The int offset is widened and passed to the long overload.
            return Read(fileID, (long)offSet, count);
        }

        public virtual Byte[] Read(Guid fileID, long offSet, Int32 count)
        {
            String path = this.GetFilePath(fileID, true);
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                Byte[] result = new Byte[count];
                // A position past the end is allowed. Read then returns 0 and the result becomes
                // an empty array.
                fs.Position = offSet;
                Int32 numBytesRead = fs.Read(result, 0, count);
                // The array is trimmed to the bytes actually read. Example: count 4096 with 1000
                // bytes left gives a 1000-byte array.
                if (numBytesRead != result.Length)
                    Array.Resize(ref result, numBytesRead);
                return result;
            }
        }

        public virtual Byte[] Read(String fileName)
        {
            // fileName here is a full path. It must resolve inside the root or an exception is
            // thrown, and a missing file gives null.
            EnsureInsideFolder(this.GetFileServerPath(false), fileName);
            if (System.IO.File.Exists(fileName))
                return System.IO.File.ReadAllBytes(fileName);
            return null;
        }

        #endregion

        /// <summary>
        /// Both paths are normalised with GetFullPath and given exactly one trailing separator, so
        /// the prefix test matches whole folder names. Base C:\Arquivos rejects C:\ArquivosX\f
        /// because "C:\ArquivosX\" does not start with "C:\Arquivos\". The root itself passes, and
        /// case is ignored.
        /// </summary>
        private static String EnsureInsideFolder(String basePath, String path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            String fullBase = Path.GetFullPath(basePath).TrimEnd(separators) + Path.DirectorySeparatorChar;
            String fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                throw new SOLRITRAApplicationException(String.Format(Properties.Resources.SLibErroArquivoOuCaminhoInexistentesOuSemPermissao, Path.GetFileName(path)));
            return path;
        }

        /// <summary>
        /// Obtém um directory name para um tenant a partir do ConnectionId.
        /// </summary>
        private string GetTenantPath()
        {
            string connectionId = string.Empty;

            if (SOLRITRAContextManager.Principal != null && SOLRITRAContextManager.Principal.ConnectionId != null)
            {
                connectionId = SOLRITRAContextManager.Principal?.ConnectionId?.Trim();

                // Invalid file-name characters are removed so the id forms a single folder name,
                // for example "a/b" becomes "ab".
                foreach (var ch in Path.GetInvalidFileNameChars())
                    connectionId = connectionId?.Replace(ch.ToString(), string.Empty);
            }

            // An empty result is only traced. The caller then uses the root without a tenant
            // folder.
            if (string.IsNullOrWhiteSpace(connectionId))
                Trace.WriteLine("Alias para o tenant path não encontrado");

            return connectionId;
        }

        #region IDisposable Members
        public void Dispose()
        {
        }

        #endregion
    }
}
