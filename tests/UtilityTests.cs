/*
 * xUnit tests for file, path, resource-culture and string helpers, plus masking of the FPU
 * invalid-operation exception. File checks run against empty files, each created in its own new
 * temp folder.
 */
using System;
using System.IO;
using Planet.Utility.DllImport;
using Xunit;

namespace Planet.Utility.Tests
{
	public class UtilityTests
	{
		/// <summary>
		/// A new GUID folder per call lets the same file name be reused without clashes.
		/// </summary>
		private static string MakeTempFile(string Name)
		{
			string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(Folder);
			string FileName = Path.Combine(Folder, Name);
			File.WriteAllText(FileName, string.Empty);
			return FileName;
		}

		[Fact]
		public void HelpsWithFilesAndPaths()
		{
			Assert.Equal(AppContext.BaseDirectory, CUtilityFile.GetAssemblyAbsPath());

			Assert.Equal("txt", CUtilityFile.GetFileExtensionWithoutDot(MakeTempFile("notes.txt")));
			// A file that does not exist gives null, not its extension.
			Assert.Null(CUtilityFile.GetFileExtensionWithoutDot("/no/such/file.txt"));

			Assert.True(CUtilityFile.IsDirectory(Path.GetTempPath()));
			Assert.False(CUtilityFile.IsDirectory(" "));
			Assert.True(CUtilityFile.IsFileName("notes.txt"));
			Assert.False(CUtilityFile.IsFileName("folder" + Path.DirectorySeparatorChar + "notes.txt"));
		}

		[Fact]
		public void TellsTheCultureOfAResourceFile()
		{
			// The culture is the name part before .resx or .resources, matched in any letter case.
			// No culture part gives an empty string, and any other extension gives null.
			Assert.Equal("de-DE", CUtilityResources.GetCultureInfoString(MakeTempFile("Strings.de-DE.resx")));
			Assert.Equal("fr", CUtilityResources.GetCultureInfoString(MakeTempFile("Strings.fr.RESOURCES")));
			Assert.Equal("", CUtilityResources.GetCultureInfoString(MakeTempFile("Strings.resx")));
			Assert.Null(CUtilityResources.GetCultureInfoString(MakeTempFile("Strings.de-DE.txt")));
		}

		[Fact]
		public void HelpsWithStrings()
		{
			// The suffix is added only when missing, and null counts as an empty string.
			Assert.Equal("path/", CUtilityString.AddSucceeding("path", "/"));
			Assert.Equal("path/", CUtilityString.AddSucceeding("path/", "/"));
			Assert.Equal("/", CUtilityString.AddSucceeding(null, "/"));
			Assert.Equal(12, CUtilityString.GetRandomString(12).Length);
			Assert.DoesNotContain(CUtilityString.GetRandomString(1000), char.IsSurrogate);
			Assert.Equal("O''Brien", CUtilityString.SqlEncode("O'Brien"));
		}

		[Fact]
		public void MasksTheFpuInvalidOperationException()
		{
			// The CRT _controlfp changes only the bits set in its mask, so this clears the
			// invalid-operation bit first. The later call with mask 0 then just reads the current
			// word, proving MaskFpuEmInvalid set the bit again.
			CControlFP._controlfp(0, CControlFP._EM_INVALID);
			CControlFP.MaskFpuEmInvalid();

			Assert.Equal(CControlFP._EM_INVALID, CControlFP._controlfp(0, 0) & CControlFP._EM_INVALID);
		}
	}
}
