/*
 * Extracts the culture part of a resource file name, so an existing file "Strings.de-DE.resx"
 * yields "de-DE". The result is null when the file is missing or its extension is neither resx nor
 * resources. It is an empty string when such a file has no culture part.
 */
using System;
using System.IO;

namespace Planet.Utility
{
	public class CUtilityResources
	{
		//Culture infor within file name constants:
		public const string FILE_NAME_FILE_EXTENSION_SEPARATOR = ".";											//Add to base file name gets file name with extension
		public const string RESX_FILE_EXTENSION = "resx";														//Description file for resources and their culture infos
		public const string RESOURCES_FILE_EXTENSION = "resources";												//Resources (binary) format
		public const string BASE_FILE_NAME_CULTURE_INFO_SEPARATOR = FILE_NAME_FILE_EXTENSION_SEPARATOR;

		public static string GetCultureInfoString(string ResourceFileName)
		{
			try
			{
				string InfoString = null;
				string FileExtensionWithoutDot;

				// Returns null unless the file exists, which propagates as a null result.
				FileExtensionWithoutDot = CUtilityFile.GetFileExtensionWithoutDot(ResourceFileName);
				if (FileExtensionWithoutDot != null)
				{
					// Lower-casing makes the extension check case-insensitive, so "RESX" also
					// matches.
					FileExtensionWithoutDot = FileExtensionWithoutDot.ToLower();
					if ((FileExtensionWithoutDot == RESX_FILE_EXTENSION) ||
						(FileExtensionWithoutDot == RESOURCES_FILE_EXTENSION))
					{
						string FileNameWithoutExtension;
						FileNameWithoutExtension = Path.GetFileNameWithoutExtension(ResourceFileName);

						// Base names of two characters or fewer give an empty string.
						if (FileNameWithoutExtension.Length > 2)
						{
							int IndexOfSeparator = FileNameWithoutExtension.LastIndexOf
								(BASE_FILE_NAME_CULTURE_INFO_SEPARATOR);

							// The last separator must be neither the first nor the last character:
							// "Strings" has none and gives "", while "Strings.de-DE" finds it at 7
							// and returns everything after it.
							if ((IndexOfSeparator > 0) &&
								(IndexOfSeparator < FileNameWithoutExtension.Length-1))
							{
								InfoString = FileNameWithoutExtension.Substring(IndexOfSeparator+1);
							}
							else InfoString = "";
						}
						else InfoString = "";
					}
				}
				return InfoString;
			}
			catch
			{
				throw;
			}
		}
	}
}
