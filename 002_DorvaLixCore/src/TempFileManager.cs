using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DorvaLix.Core
{
	/// <summary>
	/// Handles cleanup of temporary files
	/// </summary>
	public class TempFileManager : IDisposable
	{
		readonly List<string> _files = new List<string>();
		string _tempPath;
		bool _disposed;

		public TempFileManager()
		{
			// The default folder is "Temp" under local application data. Paths are built with
			// backslashes, so the layout assumes Windows separators.
			var sb = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			if (sb[sb.Length - 1] != '\\')
				sb.Append("\\Temp\\");
			else
				sb.Append("Temp\\");
			_tempPath = sb.ToString();
		}

		~TempFileManager()
		{
			Dispose(false);
		}

		/// <param name="TemporaryFolderName">A path, eg C:\Path</param>
		public TempFileManager(string TemporaryFolderName)
		{
			_tempPath = TemporaryFolderName;
		}

		/// <summary>
		/// This runs before every file name is issued, so the folder is created lazily and is never
		/// blank.
		/// </summary>
		protected virtual void CommonInit()
		{
			if(string.IsNullOrWhiteSpace(_tempPath))
				throw new NotSupportedException("Temporary folder name may not be blank");
			if(_tempPath[_tempPath.Length-1] != '\\')
				_tempPath += "\\";
			var sTempFolderName = _tempPath.Substring(0,_tempPath.Length-1);
			if(!System.IO.Directory.Exists(sTempFolderName))
				System.IO.Directory.CreateDirectory(sTempFolderName);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(_disposed)
				return;
			// This also runs from the finalizer, deleting the listed files on garbage collection
			// when Dispose was not called.
			CleanupFiles();
			_disposed = true;			
		}

		public string TempFolderName
		{
			get{return _tempPath ?? string.Empty;}
		}

		public List<string> Files
		{
			get{return _files;}
		}

		/// <summary>
		/// Returns the name of a temporary file name to use. Uses RALVIFEN as a default prefix
		/// </summary>
		/// <returns></returns>
		public string GetTempFile( string Extension )
		{
			return GetTempFile( string.Empty, Extension ); 
		}

		/// <summary>
		/// Returns a temporary file name to use in the temporary folder.
		/// </summary>
		/// <param name="Prefix"></param>
		/// <param name="Extension"></param>
		/// <returns></returns>
		public virtual string GetTempFile( string Prefix, string Extension )
		{
			CommonInit();
			if(string.IsNullOrWhiteSpace(Prefix))
				Prefix = "RALVIFEN";
			if(Extension.Length == 0)
				throw new ArgumentException("Please provide the file name extension.");
			if(Extension[0] != '.')
				Extension = "." + Extension;

			// The next number is one above the highest numeric suffix already on disk or already
			// issued for this prefix. For example, an existing RALVIFEN000000000000004.tmp yields 5.
			var files = Directory.GetFiles(TempFolderName, Prefix + "*" + Extension)
				.Concat(_files.Where(f => f.EndsWith(Extension, StringComparison.OrdinalIgnoreCase)));
			var maxVal = 0;
			foreach(string existingFileName in files)
			{
				// Only look at the last part of the file
				string existing = Path.GetFileNameWithoutExtension(existingFileName).Replace(Prefix,string.Empty);
				if(int.TryParse(existing, out int num))
					if(num > maxVal)
						maxVal = num;
			}
			maxVal ++;

			// We now know the name of the file
			var newFile = new StringBuilder(TempFolderName);
			newFile.Append( Prefix );
			// The number is zero-padded to 15 digits so that names sort in numeric order.
			newFile.Append(maxVal.ToString("0").PadLeft(15,'0'));
			newFile.Append(Extension);
			// Issued names are tracked for deletion even if no file is ever created at that path.
			_files.Add( newFile.ToString() );
			return newFile.ToString();
		}

		public virtual void CleanupFiles()
		{
			// The loop works on a copy because successful deletes remove entries from the list.
			// Files that fail to delete stay listed for a later attempt.
			var t = _files.ToArray();
			foreach(var sFile in t)
				try{ 
					File.Delete(sFile);	
					_files.Remove(sFile);
				}
				catch{}
		}

		public virtual void AddFileForCleanup(string PathName)
		{
			_files.Add(PathName);
		}
	}
}
