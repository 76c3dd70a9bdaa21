/*
 * xUnit tests for the INI reader and writer. Each test writes text to a uniquely named temp file,
 * loads it into CIni, and checks sections, keys, comma-separated values and comments. Another test
 * changes the tree and writes it back under an LF terminator, then reloads the file to confirm the
 * changes. The remaining tests exercise quote escaping, the line matcher and the value item on
 * their own.
 */
using System;
using System.IO;
using System.Text;
using Planet.Utility.Ini;
using Xunit;

namespace Planet.Utility.Tests
{
	public class IniTests
	{
		/// <summary>
		/// The comment line before [General] becomes that section's comment line, and ";about"
		/// becomes its inline comment. The quoted "c, d" holds a comma but counts as one value, and
		/// the trailing comma in x=1,2,3, adds an empty fourth value.
		/// </summary>
		private const string SAMPLE = ";top\n[General] ;about\nname = hello world\nlist=a, b ,\"c, d\";trail\n[Other]\nx=1,2,3,\n";

		/// <summary>
		/// Files get a new GUID name so tests never share a file; they are not deleted afterwards.
		/// </summary>
		private static string WriteTempFile(string Text, Encoding TextEncoding)
		{
			string FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".ini");
			File.WriteAllText(FileName, Text, TextEncoding);
			return FileName;
		}

		[Fact]
		public void ReadsAndQueriesAnIniFile()
		{
			CIni Ini = new CIni(WriteTempFile(SAMPLE, Encoding.UTF8));

			Assert.True(Ini.IsSection("General"));
			Assert.False(Ini.IsSection("Missing"));
			Assert.True(Ini.IsKey("General", "list"));
			Assert.False(Ini.IsKey("Other", "list"));
			Assert.Equal("hello world", Ini.GetValue("General", "name", 0, false));
			Assert.Equal(3, Ini.CountValues("General", "list"));
			Assert.Equal("b", Ini.GetValue("General", "list", 1, false));
			// The last argument decides whether surrounding quotes are stripped: true gives c, d,
			// false keeps the quotes.
			Assert.Equal("c, d", Ini.GetValue("General", "list", 2, true));
			Assert.Equal("\"c, d\"", Ini.GetValue("General", "list", 2, false));
			Assert.Equal(4, Ini.CountValues("Other", "x"));

			CIniSectionItem General = Ini.GetSection("General");
			Assert.Equal("about", General.Comment);
			Assert.Equal(1, General.CountCommentLines);
			Assert.Equal("top", General.GetCommentLine(0));
			Assert.Equal("trail", General.GetKey("list").Comment);

			// The second constructor argument names the file's encoding, so a Latin-1 byte is read
			// as the same character.
			CIni Latin1 = new CIni(WriteTempFile("[S]\nk=\u00e4\n", Encoding.Latin1), Encoding.Latin1);
			Assert.Equal("\u00e4", Latin1.GetValue("S", "k", 0, false));
		}

		[Fact]
		public void ChangesAndWritesAnIniFileBack()
		{
			string FileName = WriteTempFile(SAMPLE, Encoding.UTF8);
			CIni Ini = new CIni(FileName);

			Ini.SetValue("New", "k", "v 1", false);
			Ini.RemoveSection("Other");
			Ini.AddSection("Added", null).AddCommentLine("new section");
			Ini.GetSection("General").RemoveKey("name");
			CIniKeyItem Key = Ini.GetSection("General").AddKey("more", null);
			Key.AddValue(new CIniValueItem("x;y", false));

			// LineTerminator is static and shared by every CIni, so the finally block sets it back
			// to CR_LF for later tests even if an assertion fails.
			CIni.LineTerminator = CIni.LINE_TERMINATOR.LF;
			try
			{
				// Values are joined again without spaces, and a value holding ';' comes back
				// quoted. The inline comment follows after one space, removed items are gone, new
				// sections are appended in order with their comment line above them, and no
				// terminator follows the last line.
				Assert.Equal(";top\n[General] ;about\nlist=a,b,\"c, d\" ;trail\nmore=\"x;y\"\n[New]\nk=v 1\n;new section\n[Added]", Ini.ToString());
				Ini.Write();
			}
			finally
			{
				CIni.LineTerminator = CIni.LINE_TERMINATOR.CR_LF;
			}

			// Write used the LF terminator set above, so no carriage return reaches the file.
			Assert.DoesNotContain("\r", File.ReadAllText(FileName));
			CIni Again = new CIni(FileName);
			Assert.Equal("v 1", Again.GetValue("New", "k", 0, false));
			Assert.Equal("x;y", Again.GetValue("General", "more", 0, true));
			Assert.False(Again.IsSection("Other"));
			Assert.False(Again.IsKey("General", "name"));
			Assert.Equal("new section", Again.GetSection("Added").GetCommentLine(0));
		}

		[Fact]
		public void EscapesAndUnescapesDoubleQuotes()
		{
			// Escape puts a backslash before each double quote, Unescape removes it, and null
			// passes through as null.
			Assert.Equal("say \\\"hi\\\"", CIni.Escape("say \"hi\""));
			Assert.Equal("say \"hi\"", CIni.Unescape("say \\\"hi\\\""));
			Assert.Null(CIni.Escape(null));
		}

		[Theory]
		[InlineData("k=\"a, b\" , c", "a, b|c", null)]
		[InlineData("k=\"say \\\"hi\\\"\"", "say \\\"hi\\\"", null)]
		[InlineData("k=", "", null)]
		[InlineData("k=a,,b", "a||b", null)]
		[InlineData("k=1,2,", "1|2|", null)]
		[InlineData("k= a , b ;note", "a|b", "note")]
		public void MatchesKeyValuesAndComments(string Line, string Values, string Comment)
		{
			CIniMatch Match = new CIniMatch(Line);
			Assert.True(Match.MatchKeyValues());

			string[] Found = new string[Match.Values.Count];
			for (int i = 0; i < Found.Length; i++)
			{
				Found[i] = ((CIniValueItem)Match.Values[i]).Value;
			}
			Assert.Equal(Values, string.Join("|", Found));

			// With no comment, MatchKeyComment returns false and Value is null.
			Assert.Equal(Comment != null, Match.MatchKeyComment());
			Assert.Equal(Comment, Match.Value);
		}

		[Fact]
		public void ValueItemRefusesUnescapedQuotes()
		{
			// Assert.Throws demands exactly Exception, so these constructors throw the base type,
			// not a subclass.
			Assert.Throws<Exception>(() => new CIniValueItem("\"starts with a quote", false));
			Assert.Throws<Exception>(() => new CIniValueItem("in \"the\" middle", true));
		}
	}
}
