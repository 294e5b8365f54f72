/*
 * Searches candidate directories for a file, empties a folder while sparing version-control
 * directories, and filters directory lists by name. EmptyFolder sends the folder's immediate
 * subdirectories through GlobalFilter before deleting them. Both GlobalFilter overloads delegate
 * to Filter with invariant, case-insensitive comparison. The two-argument overload first merges
 * GLOBAL_DIRECTORIES_FILTER with the caller's names through MITEBEX_Utils.Concat.
 * IsInGlobalFilters tests a single directory against the same global names, using a comparison the
 * caller picks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.VisualBasic;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DataSource
{
	/// <summary>
	/// Utils methods for the FileSystem provider
	/// </summary>
	[ComVisible(true)]
	public static class MITEBEX_FileSystemDataSourceUtils
	{
		#region Constants
		private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_FileSystemDataSourceUtils));

		/// <summary>
		/// These names are matched against DirectoryInfo.Name, so only the last path segment
		/// counts. A directory such as "src/.svn" matches, but ".svn/sub" does not.
		/// </summary>
		public static readonly string[] GLOBAL_DIRECTORIES_FILTER = new string[] { ".svn", "_svn" };
		#endregion

		#region Methods
		/// <summary>
		/// Returns the first hit in the enumeration order of candidatePaths, or null when no
		/// combination exists. For example, with candidates {"a", "b"} and "x.xml" present only in
		/// b, the result is "b\x.xml". File.Exists is false for a directory, so a directory with
		/// the searched name never matches.
		/// </summary>
		public static string SearchFile(string fileToSearch, IEnumerable<string> candidatePaths)
		{
			#region Sentry
			if (candidatePaths == null)
			{
				throw new ArgumentNullException("candidatePaths", "Cannot search a file inside a null list of candidate paths");
			}

			// Empty or unreadable names are rejected with ArgumentNullException, the same
			// exception type used for a null name.
			if (!MITEBEX_Utils.HasReadableContent(fileToSearch))
			{
				throw new ArgumentNullException(
					"fileToSearch", "Cannot search a null or empty file");
			}
			#endregion

			foreach (string candidatePath in candidatePaths)
			{
				string candidateFile = Path.Combine(candidatePath, fileToSearch);
				if (File.Exists(candidateFile))
				{
					// ok trovato
					return candidateFile;
				}
			}

			return null;
		}

		/// <summary>
		/// Empty a folder by deleting anything inside it.
		/// </summary>
		public static void EmptyFolder(DirectoryInfo folderToEmpty)
		{
			#region Sentry
			if (folderToEmpty == null)
			{
				throw new ArgumentNullException("folderToEmpty", "Cannot empty a null folder");
			}

			if (!folderToEmpty.Exists)
			{
				throw new ArgumentException(string.Format(
					"Cannot empty the not-existing folder '{0}'", folderToEmpty), "folderToEmpty");
			}
			#endregion

			if (_log.IsDebugEnabled)
			{
				_log.Debug("Started emptying folder " + folderToEmpty.FullName);
			}

			// Always respect .svn folders
			DirectoryInfo[] dis = MITEBEX_FileSystemDataSourceUtils.GlobalFilter(folderToEmpty.GetDirectories());
			// Only the immediate children are filtered, so a .svn or _svn directory nested inside
			// a deleted subdirectory goes with it. The folder itself is never removed, only its
			// content.
			for (int d = 0; d < dis.Length; ++d)
			{
				DirectoryInfo currentDI = dis[d];

				if (_log.IsDebugEnabled)
				{
					_log.Debug("Deleting folder " + currentDI.FullName);
				}

				// The recursive delete removes each kept subdirectory with its whole subtree.
				currentDI.Delete(true);
			}

			// Files are listed only after the directory loop, and no name filter applies to them,
			// so every file directly in the folder is deleted.
			FileInfo[] fis = folderToEmpty.GetFiles();
			for (int f = 0; f < fis.Length; ++f)
			{
				FileInfo currentFI = fis[f];

				if (_log.IsDebugEnabled)
				{
					_log.Debug("Deleting file " + currentFI.FullName);
				}

				currentFI.Delete();
			}

			if (_log.IsDebugEnabled)
			{
				_log.Debug("Completed emptying folder " + folderToEmpty.FullName);
			}
		}

		/// <summary>
		/// For example, {"bin", ".SVN", "_svn"} becomes {"bin"}, because the comparison ignores
		/// case.
		/// </summary>
		public static DirectoryInfo[] GlobalFilter(IEnumerable<DirectoryInfo> srcDirectories)
		{
			return Filter(srcDirectories, GLOBAL_DIRECTORIES_FILTER, StringComparison.InvariantCultureIgnoreCase);
		}


		/// <summary>
		/// The caller's names are added to the global ones. For example, with
		/// excludedDirectoryNames {"obj"}, Filter receives {".svn", "_svn", "obj"}.
		/// </summary>
		public static DirectoryInfo[] GlobalFilter(IEnumerable<DirectoryInfo> srcDirectories, IEnumerable<string> excludedDirectoryNames)
		{
			IEnumerable<string>[] filterRepository = new IEnumerable<string>[] {
				GLOBAL_DIRECTORIES_FILTER, excludedDirectoryNames };
			string[] mergedFilterRepository = MITEBEX_Utils.Concat<string>(filterRepository);
			return Filter(srcDirectories, mergedFilterRepository, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Keeps the source order. Null entries and entries with a null Name are dropped. When
		/// excludedDirectoryNames is null, nothing else is excluded. A null source list throws
		/// MITEBEX_ArgumentNullException with code 1022.
		/// </summary>
		public static DirectoryInfo[] Filter(IEnumerable<DirectoryInfo> srcDirectories,
			IEnumerable<string> excludedDirectoryNames, StringComparison sc)
		{
			#region Sentry
			if (srcDirectories == null)
			{
				throw new MITEBEX_ArgumentNullException(1022, "srcDirectories", "Cannot filter a null directories list");
			}
			#endregion

			List<DirectoryInfo> resultList = new List<DirectoryInfo>();
			foreach (DirectoryInfo di in srcDirectories)
			{
				if (di != null && di.Name != null)
				{
					if (excludedDirectoryNames != null)
					{
						bool directoryIsInExcludedList = false;
						foreach (string excludedDirectoryName in excludedDirectoryNames)
						{
							if (di.Name.Equals(excludedDirectoryName, sc))
							{
								directoryIsInExcludedList = true;
								break;
							}
						}

						if (directoryIsInExcludedList)
						{
							continue; // skip this directory
						}
					}

					resultList.Add(di);
				}
			}

			return resultList.ToArray();
		}

		/// <summary>
		/// di must be non-null, because its Name is read without a check. With
		/// StringComparison.Ordinal, ".SVN" does not match; with OrdinalIgnoreCase, it does.
		/// </summary>
		public static bool IsInGlobalFilters(DirectoryInfo di, StringComparison sc)
		{
			string[] filters = GLOBAL_DIRECTORIES_FILTER;
			for (int i = 0; i < filters.Length; ++i)
			{
				string filter = filters[i];
				if (di.Name.Equals(filter, sc))
				{
					// OK excluded
					return true;
				}
			}

			return false;
		}
		#endregion
	}
}
