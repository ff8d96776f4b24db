/*
 * Saves and loads a Hashtable in isolated storage scoped to the current user and assembly, using
 * BinaryFormatter. Read and Write each switch the thread's culture and UI culture to invariant
 * while they work, then restore both in finally. Every exception is written to Trace and
 * swallowed. After a failure Read returns an empty table, and Write returns without telling the
 * caller anything.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace GARMEREL.Lib
{
    public static class StorageAppData
    {
        public static Hashtable Read(string fileName)
        {
            // Starting with an empty table means a new, empty or unreadable file gives an empty
            // table instead of null.
            Hashtable hstb = new Hashtable();
            // The cultures are captured before the try block so that finally can always restore
            // them.
            var cultureBack = Thread.CurrentThread.CurrentCulture;
            var cultureUIBack = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    // OpenOrCreate creates a zero-length file on the first read. The Length check
                    // then skips deserializing it and the empty table is returned.
                    Stream stm = new IsolatedStorageFileStream(fileName, FileMode.OpenOrCreate, isf);
                    if (stm.Length > 0)
                    {
                        IFormatter formatter = new BinaryFormatter();
                        // If the stored object is not a Hashtable, the cast throws, the catch
                        // handles it, and hstb stays empty.
                        hstb = (Hashtable)formatter.Deserialize(stm);
                    }
                    stm.Close();
                }
            }
            catch (Exception ex)
            {
                // Failure is reported only through Trace, so a caller cannot tell a failed read
                // from an empty store.
                Trace.WriteLine("Erro ao recuperar informações extendidas da aplicação: " + ex.Message);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureBack;
                Thread.CurrentThread.CurrentUICulture = cultureUIBack;
            }

            return hstb;
        }

        public static void Write(string fileName, Hashtable data)
        {
            var cultureBack = Thread.CurrentThread.CurrentCulture;
            var cultureUIBack = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    // FileMode.Create truncates any existing file, so each write replaces the
                    // whole stored table rather than merging into it.
                    Stream stm = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, isf);
                    IFormatter formatter = new BinaryFormatter();
                    // Every key and value in data must be serializable by BinaryFormatter,
                    // otherwise the write fails and ends up in the catch.
                    formatter.Serialize(stm, data);
                    stm.Close();
                }
            }
            catch (Exception ex)
            {
                // Like Read, this only traces the error. The caller gets no exception or return
                // value showing that the data was not saved.
                Trace.WriteLine("Erro ao salvar informações extendidas da aplicação: " + ex.Message);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureBack;
                Thread.CurrentThread.CurrentUICulture = cultureUIBack;
            }
        }
    }
}
