/*
 * Stores an item's resources as plain files in the item's folder, whose path comes from the folder
 * DAL. Listing reads that folder and skips the item file and its backups. Lookup, save and delete
 * resolve a resource name against the folder and refuse any name that points outside it. Saving
 * creates the folder when needed and writes the stream's bytes to disk. Deleting removes the file
 * if it exists. The parent service is kept so that a service provider cast can resolve the
 * location descriptor lazily.
 */
using System;
using System.IO;

using System.Collections.Generic;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Web;

using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
  [ComVisible(true)]
	public class MITEBEX_FolderResourcesDAL : MITEBEX_IResourceManager, MITEBEX_IResourceLoadManager, MITEBEX_IResourceSaveManager, MITEBEX_IResourceDeleteManager, MITEBEX_IHasParent<MITEBEX_IService>
	{
		private readonly MITEBEX_FolderDAL _dal;
		private readonly MITEBEX_IService _environmentHook; //used to expose the "Parent"
		
		/// <summary>
		/// Stays null until ApplicationLocationDescriptor is first read. If FindService returns
		/// null, the lookup is retried on the next read.
		/// </summary>
		private MITEBEX_ApplicationLocationDescriptor _lazyApplicationLocationDescriptor;
		
		public MITEBEX_FolderResourcesDAL(MITEBEX_FolderDAL dal, MITEBEX_IService environmentHook)
		{
			if (dal == null)
			{
				throw new MITEBEX_ArgumentNullException(2011, "dal", "Cannot serve a null DAL");
			}

			if (environmentHook == null)
			{
				throw new MITEBEX_ArgumentNullException(2012, "environmentHook", "Cannot initialize using a null environment hook");
			}

			_dal = dal;
			_environmentHook = environmentHook;
		}

		#region MITEBEX_IHasParent implementation
		public MITEBEX_IService Parent
		{
			get
			{
				return _environmentHook;
			}
		}
		#endregion

		#region utilities
		
		private MITEBEX_ApplicationLocationDescriptor ApplicationLocationDescriptor
		{
			get
			{
				if (_lazyApplicationLocationDescriptor == null)
				{
					// The parent must also implement MITEBEX_IServiceProvider, otherwise this cast
					// throws InvalidCastException.
					_lazyApplicationLocationDescriptor = ((MITEBEX_IServiceProvider)Parent).FindService<MITEBEX_ApplicationLocationDescriptor>();
				}

				return _lazyApplicationLocationDescriptor;
			}
		}

		//combines the item folder and the resource name, ensuring the result stays inside the item folder
		private static string GetResourceFullPath(string folderPath, string resourceName)
		{
			// A null or empty folder path resolves against the current working directory.
			string folderFullPath = Path.GetFullPath(String.IsNullOrEmpty(folderPath) ? "." : folderPath);
			string fullPath = Path.GetFullPath(Path.Combine(folderFullPath, resourceName));

			// The trailing separator stops sibling folders from passing the check. For example,
			// with folder C:\items\a, the name ..\ab\x.png resolves to C:\items\ab\x.png, which
			// does not start with C:\items\a\ and so throws. The comparison ignores case.
			string prefix = folderFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folderFullPath : folderFullPath + Path.DirectorySeparatorChar;
			if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("The resource name must refer to a file inside the item folder", "resourceCode");
			}

			return fullPath;
		}
		#endregion
		#region MITEBEX_IResourceManager implementation


		public MITEBEX_ICode[] GetAllResourcesCodes(MITEBEX_ICode itemCode)
		{

			List<MITEBEX_ICode> list = new List<MITEBEX_ICode>();
			

			
			string folderName = _dal.GetFolderFullPathForItemKey(itemCode);
			

			DirectoryInfo folder = new DirectoryInfo(folderName);
			// A missing folder means the item has no resources, so the result is an empty array,
			// not an error.
			if (!folder.Exists)
			{
				return list.ToArray();
			}


			FileInfo[] files = folder.GetFiles();
			foreach (FileInfo file in files)
			{
				// The item file and its backups share the folder but are not resources.
				if (file.Name == _dal.ItemFileName || (file.Name.StartsWith(_dal.ItemFileShortName + ".") && file.Name.EndsWith(_dal.BackupFileExtension)))
				{
					continue;
				}

				// Each remaining file becomes a code built from its FileInfo and its bare file
				// name.
				MITEBEX_ICode code = new MITEBEX_FSResource(file,file.Name);

				
				list.Add(code);
			}

			return list.ToArray();
		}


		public MITEBEX_ICode FindResourceByCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, bool generateNewResourceCodeIfNotFound)
		{
			// A null or unreadable value returns null even when generation is requested.
			if (resourceCode == null || !MITEBEX_Utils.HasReadableContent(resourceCode.Value))
			{
				return null;
			}


			MITEBEX_ICode[] list = GetAllResourcesCodes(itemCode);

			string searchCode = resourceCode.Value;
			// A resource matches either by its code value or by its file's full path, so callers
			// may pass either form. The first match in directory listing order wins.
			foreach (MITEBEX_ICode r in list)
			{
				if (r.Value == searchCode)
				{
					return r;
				}
				else if (r is MITEBEX_FSResource)
				{

					MITEBEX_FSResource f = (MITEBEX_FSResource)r;

					if (f.FilePath != null && f.FilePath.FullName == searchCode)
						return r;

				}
			}

			if (generateNewResourceCodeIfNotFound)
			{
				// The returned code points to where the file would be. Nothing is written to disk
				// here.
				return GetNewResourceCode(itemCode, resourceCode);
			}
			else
			{
				return null;
			}
		}

		//generates a new code corresponding to the itemCode and resourceCode arguments, but WITHOUT actually storing the resource
		private MITEBEX_ICode GetNewResourceCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode)
		{
			string resourceName = resourceCode.Value;

			string folderPath = _dal.GetFolderFullPathForItemKey(itemCode);

			// Throws ArgumentException if the name escapes the item folder, for example through ..
			// segments or a rooted path.
			FileInfo fsFile = new FileInfo(GetResourceFullPath(folderPath, resourceName));

			return new MITEBEX_FSResource(fsFile, resourceName);

		}
		#endregion


		#region MITEBEX_IResourceSaveManager implementation

		public MITEBEX_ICode[] SaveResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, MemoryStream resourceContent)
		{
			// Saving under an existing name overwrites that file. The result is always a
			// one-element array.
			MITEBEX_ICode newResourceCode = GetNewResourceCode(itemCode, resourceCode);

			MITEBEX_FSResource fsCode = newResourceCode as MITEBEX_FSResource;

			// MemoryStream.ToArray copies the whole buffer no matter where the stream position is.
			byte[] buffer = resourceContent.ToArray();
			// The item folder is made for the first resource of an item that has none yet.
			fsCode.FilePath.Directory.Create();
			File.WriteAllBytes(fsCode.FilePath.FullName, buffer);

			return new MITEBEX_ICode[] { fsCode };
		}
		#endregion


		#region MITEBEX_IResourceDeleteManager implementation
		public void DeleteResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode)
		{
			// A null code is ignored, and a file that doesn't exist is skipped without error.
			if (resourceCode == null)
			{
				return;
			}


			string resourceName = resourceCode.Value;

			string folderPath = _dal.GetFolderFullPathForItemKey(itemCode);
			// The same containment check as for saving applies, so a name outside the item folder
			// throws before anything is deleted.
			FileInfo fsFile = new FileInfo(GetResourceFullPath(folderPath, resourceName));
			if (fsFile.Exists)
			{
				fsFile.Delete();
			}

		}
		#endregion



	}
}
