/*
 * Static helpers for paths and file names. They find the running assembly's directory with a
 * trailing separator, read an existing file's extension without its dot, test for an existing
 * directory, and check that a string is a bare file name. CUtilityResources uses
 * GetFileExtensionWithoutDot to classify resource files.
 */
using System;
using System.Reflection;
using System.IO;

namespace Planet.Utility
{
	public class CUtilityFile
	{
		public const string FILE_NAME_FILE_EXTENSION_SEPARATOR = ".";								//Add to base file name gets file name with extension

		public static string GetAssemblyAbsPath()
		{
			try
			{
				string AssemblyAbsPath = "";
				// The assembly's code base URI is turned into a local path and its directory
				// taken; any exception in this chain makes the method return null.
				AssemblyAbsPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
				if (AssemblyAbsPath.StartsWith("file:\\"))
					AssemblyAbsPath = AssemblyAbsPath.Substring(6);
				// Appends a separator only when it is missing, so "C:\app" becomes "C:\app\" and
				// callers can append a file name directly.
				if (AssemblyAbsPath.Substring(AssemblyAbsPath.Length-1, 1) 
					!= Convert.ToString(Path.DirectorySeparatorChar))
					AssemblyAbsPath += Path.DirectorySeparatorChar;

				return AssemblyAbsPath;
			}
			catch
			{
				return null;
			}
		}

		public static string GetFileExtensionWithoutDot(string FileName)
		{
			try
			{
				string FileExtension = null;

				// A null name or a path that is not an existing file leaves the result null.
				if ((FileName!=null)&&(File.Exists(FileName)))
				{
					FileExtension = Path.GetExtension(FileName);
					if ((FileExtension!=null)&&(FileExtension!=""))
					{
						// Strips the leading dot, so ".resx" gives "resx".
						if (FileExtension.Length>1)
						{
							FileExtension = FileExtension.Substring(1, FileExtension.Length-1);
						}
						else FileExtension = "";												//There is FILE_NAME_FILE_EXTENSION_SEPARATOR char only
					}
				}

				return FileExtension;
			}
			catch
			{
				return null;
			}
		}

		public static bool IsDirectory(string DirectoryPath)
		{
			try
			{
				if ((DirectoryPath==null)||(DirectoryPath.Trim()=="")||(!Directory.Exists(DirectoryPath))) return false;
				else return true;
			}
			catch
			{
				throw;
			}
		}

		public static bool IsFileName(string FileName)
		{
			try
			{
				// Checks the name's syntax only, not whether it exists: "a.txt" passes, while
				// "dir\a.txt" fails on the directory separator.
				if ((FileName==null)||
					(FileName.Trim()=="")||
					(FileName.IndexOfAny(Path.GetInvalidFileNameChars())>-1)||
					(FileName.IndexOfAny(Path.GetInvalidPathChars())>-1)||		//Not that they are independent
					(FileName.IndexOf(Path.DirectorySeparatorChar)>-1))
				{
					return false;
				}
				else return true;
			}
			catch
			{
				throw;
			}
		}
	}
}
