using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GARMEREL.Lib.Interfaces.IO
{
    public interface IRMSDirectoryInfo
    {
        #region FILES

        /// <summary>
        /// Returns an enumerable collection of file information in the current directory.
        /// </summary>
        /// <returns>An enumerable collection of file information in the current directory.</returns>
        IEnumerable<FileInfo> EnumerateFiles();

        /// <summary>
        /// Returns an enumerable collection of file information that matches a search pattern.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of files. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.</param>
        /// <returns>An enumerable collection of file information that matches a search pattern.</returns>
        IEnumerable<FileInfo> EnumerateFiles(string searchPattern);

        /// <summary>
        /// Returns an enumerable collection of file information that matches a specified search pattern and search subdirectory option.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of files. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.</param>
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or should include all subdirectories. The default value is <see cref="SearchOption.TopDirectoryOnly" />.</param>
        /// <returns>An enumerable collection of file information that matches a search pattern and search subdirectory option.</returns>
        IEnumerable<FileInfo> EnumerateFiles(string searchPattern, SearchOption searchOption);


        /// <summary>
        /// Returns a file list from the current directory.
        /// </summary>
        /// <returns>An array of type <see cref="FileInfo" />.</returns>
        FileInfo[] GetFiles();

        /// <summary>
        /// Returns a file list from the current directory matching the given search pattern.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of files. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but doesn't support regular expressions.</param>
        /// <returns>An array of type <see cref="FileInfo" />.</returns>
        FileInfo[] GetFiles(string searchPattern);

        /// <summary>
        /// Returns a file list from the current directory matching the given search pattern and using a value to determine whether to search subdirectories.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of files. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but doesn't support regular expressions.</param>
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or should include all subdirectories. The default value is <see cref="SearchOption.TopDirectoryOnly" />.</param>
        /// <returns>An array of type <see cref="FileInfo" />.</returns>
        FileInfo[] GetFiles(string searchPattern, SearchOption searchOption);

        #endregion FILES

        #region DIRECTORIES        

        /// <summary>
        /// Returns an enumerable collection of directory information in the current directory.
        /// </summary>
        /// <returns>An enumerable collection of directory information in the current directory.</returns>
        IEnumerable<DirectoryInfo> EnumerateDirectories();

        /// <summary>
        /// Returns an enumerable collection of directory information that matches a search pattern.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of directories. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.</param>
        /// <returns>An enumerable collection of directories that matches a search pattern.</returns>
        IEnumerable<DirectoryInfo> EnumerateDirectories(string searchPattern);

        /// <summary>
        /// Returns an enumerable collection of file system entries that matches a search pattern and search subdirectory option.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of directories. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.</param>
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or should include all subdirectories. The default value is <see cref="SearchOption.TopDirectoryOnly" />.</param>
        /// <returns>An enumerable collection of file system entries that matches a search pattern and search subdirectory option.</returns>
        IEnumerable<DirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption);


        /// <summary>
        /// Returns an array of directories in the current directory.
        /// </summary>
        /// <returns>An array of type <see cref="DirectoryInfo" />.</returns>
        DirectoryInfo[] GetDirectories();

        /// <summary>
        /// Returns an array of directories in the current directory matching the given search criteria.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of directories. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.</param>
        /// <returns>An array of type <see cref="DirectoryInfo" />.</returns>
        DirectoryInfo[] GetDirectories(string searchPattern);

        /// <summary>
        /// Returns an array of directories in the current directory matching the given search criteria and using a value to determine whether to search subdirectories.
        /// </summary>
        /// <param name="searchPattern">The search string to match against the names of directories. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.</param>
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or should include all subdirectories. The default value is <see cref="SearchOption.TopDirectoryOnly" />.</param>
        /// <returns>An array of type <see cref="DirectoryInfo" />.</returns>
        DirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption);

        #endregion DIRECTORIES
    }
}
