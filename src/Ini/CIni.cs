/*
 * Holds an ini file in memory as an ordered list of section objects, loads it when constructed and
 * writes it back on demand. Read parses the file line by line with a small state machine: comment
 * and blank lines collect until the next section or key line, which takes them as its leading
 * comments, and keys attach to the most recent section. Lookups go through IndexOfSection, a
 * linear name search. SetValue creates any missing section or key before replacing its values.
 * ToString joins the sections with the terminator chosen by the shared static LineTerminator, and
 * Write saves that text in the same encoding used for reading.
 */
namespace Planet.Utility.Ini
{
	using System;
	using System.IO;
	using System.Text;
	using System.Collections;
	
	public class CIni
	{
		public const char COMMENT_DELIMITER = ';';
		public static readonly char[] INVALID_COMMENT_CHARS = new char[] {'\n', '\r'};
		
		public enum LINE_TERMINATOR : uint
		{
			CR_LF = 1,
			LF_CR = 2,
			CR = 3,
			LF = 4
		}
		/// <summary>
		/// Static and therefore shared by every CIni and CIniKeyItem in the process; changing it
		/// affects all later ToString and Write calls.
		/// </summary>
		public static LINE_TERMINATOR LineTerminator = LINE_TERMINATOR.CR_LF;
		
		// passed file
		protected string _FileName;
		
		// dynamic data structure representing the ini-file in RAM: section objects
		protected ArrayList Sections = new ArrayList();
		
		// IANA (Internet Assigned Numbers Authority) registered character set names: ANSI, UTF-8, ...
		protected Encoding _TextEncoding = Encoding.UTF8;

		/// <summary>
		/// Opens or creates the file and parses it immediately; any I/O or parse exception
		/// propagates out of the constructor.
		/// </summary>
		public CIni(string FileName)
		{
			try
			{
				this.FileName = FileName;
				
				Read(FileName);
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// The encoding is set before Read because Read decodes with _TextEncoding; Write later
		/// uses the same encoding.
		/// </summary>
		public CIni(string FileName, Encoding TextEncoding)
		{
			try
			{
				this.FileName = FileName;

				this._TextEncoding = TextEncoding;
				
				Read(FileName);
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// IANA (Internet Assigned Numbers Authority) registered character set names: ANSI, UTF-8, ...
		/// </summary>
		public Encoding TextEncoding
		{
			get
			{
				return this._TextEncoding;
			}
		}

		public string FileName
		{
			get
			{
				return this._FileName;
			}
			set
			{
				// Trims the name; a null value raises NullReferenceException here, before any file
				// is touched.
				this._FileName = value.Trim();
			}
		}
		
		/// <summary>
		/// Prefixes each double quote with a backslash, e.g. say "hi" becomes say \"hi\"; Unescape
		/// performs the reverse replacement.
		/// </summary>
		public static string Escape(string Value)
		{
			try
			{
				if (Value == null)
				{
					return null;
				}

				return Value.Replace("\"", "\\\"");
			}
			catch
			{
				throw;
			}
		}
		
		public static string Unescape(string Value)
		{
			try
			{
				if (Value == null)
				{
					return null;
				}

				return Value.Replace("\\\"", "\"");
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Maps the static LineTerminator setting to its characters; a value outside the enum falls
		/// through the switch and yields null.
		/// </summary>
		public static string GetLineTerminator()
		{
			try
			{
				string	LineTerm = null;

				switch (LineTerminator)
				{
					case LINE_TERMINATOR.CR_LF:
						LineTerm = "\r\n";
						break;
					case LINE_TERMINATOR.LF_CR:
						LineTerm = "\n\r";
						break;
					case LINE_TERMINATOR.CR:
						LineTerm = "\r";
						break;
					case LINE_TERMINATOR.LF:
						LineTerm = "\n";
						break;
				}

				return LineTerm;
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Linear, case-sensitive scan that returns the index of the first section whose Name
		/// equals SectionName, or -1; AddSection replaces same-named sections, so one match is
		/// expected.
		/// </summary>
		public int IndexOfSection(string SectionName)
		{
			try
			{
				int	Index = -1;
				
				for (int i=0; i<this.Sections.Count; i++)
				{
					if (((CIniSectionItem)this.Sections[i]).Name == SectionName)
					{
						Index = i;
						break;
					}
				}
				
				return Index;
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Invalid names return false before any search, whereas AddSection and RemoveSection throw
		/// ArgumentException for them.
		/// </summary>
		public bool IsSection(string SectionName)
		{
			try
			{
				if (!CIniSectionItem.IsValidSectionName(SectionName))
				{
					return false;
				}
			
				int	Index = this.IndexOfSection(SectionName);
			
				if (Index > -1 && this.Sections[Index] != null)
				{
					return true;
				}
			
				return false;
			}
			catch
			{
				throw;
			}
		}
		
		public bool IsKey(string SectionName, string KeyName)
		{
			try
			{
				if (!CIniSectionItem.IsValidSectionName(SectionName) || !CIniKeyItem.IsValidKeyName(KeyName))
				{
					return false;
				}
			
				int	Index = this.IndexOfSection(SectionName);
			
				if (Index > -1 && this.Sections[Index] != null && (((CIniSectionItem)this.Sections[Index]).GetKey(KeyName) != null))
				{
					return true;
				}
			
				return false;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Sections are separated by one line terminator, with none after the last, e.g. two
		/// sections give A, CRLF, B; an empty list yields an empty string.
		/// </summary>
		public override string ToString()
		{
			try
			{
				StringBuilder	StrBuilder = new StringBuilder(string.Empty);
				
				if (this.Sections != null && this.Sections.Count > 0)
				{
					for (int iSections = 0; iSections < this.Sections.Count - 1; iSections++)
					{
						StrBuilder.Append(((CIniSectionItem)this.Sections[iSections]).ToString());
						StrBuilder.Append(GetLineTerminator());
					}
					StrBuilder.Append(((CIniSectionItem)this.Sections[this.Sections.Count-1]).ToString());	// last entry without line terminator
				}
				
				return StrBuilder.ToString();
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// A section with the same name is replaced by a new CIniSectionItem built from the name
		/// and comments, so its previous keys are no longer reachable here; otherwise the section
		/// is appended, which keeps file order.
		/// </summary>
		public CIniSectionItem AddSection(string SectionName, ArrayList LeadingComments)
		{
			try
			{
				if (!CIniSectionItem.IsValidSectionName(SectionName))
				{
					throw (new ArgumentException());
				}

				int	Index = this.IndexOfSection(SectionName);

				if (Index > -1)
				{
					this.Sections[Index] = new CIniSectionItem(SectionName, LeadingComments);
				}
				else
				{
					Index = this.Sections.Add(new CIniSectionItem(SectionName, LeadingComments));
				}

				return (CIniSectionItem)this.Sections[Index];
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Same replace-or-append rule, but the caller's object itself is stored, so later changes
		/// to it show up in this ini.
		/// </summary>
		public CIniSectionItem AddSection(CIniSectionItem SectionItem)
		{
			try
			{
				if (SectionItem == null)
				{
					throw (new ArgumentNullException());
				}
				if (!CIniSectionItem.IsValidSectionName(SectionItem.Name))
				{
					throw (new ArgumentException());
				}

				int	Index = this.IndexOfSection(SectionItem.Name);

				if (Index > -1)
				{
					this.Sections[Index] = SectionItem;
				}
				else
				{
					Index = this.Sections.Add(SectionItem);
				}

				return (CIniSectionItem)this.Sections[Index];
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Returns null rather than throwing when no section has this name.
		/// </summary>
		public CIniSectionItem GetSection(string SectionName)
		{
			try
			{
				int	Index = this.IndexOfSection(SectionName);
				if (Index > -1)
				{
					return (CIniSectionItem)this.Sections[Index];
				}
				
				return null;
			}
			catch
			{
				throw;
			}
		}
		
		public void RemoveSection(string SectionName)
		{
			try
			{
				if (!CIniSectionItem.IsValidSectionName(SectionName))
				{
					throw (new ArgumentException());
				}
				
				if (this.Sections.Count > 0)
				{
					int	Index = this.IndexOfSection(SectionName);
					
					if (Index > -1)
					{
						this.Sections.RemoveAt(Index);
					}
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// A missing section or key is reported as NullReferenceException, not as a count of zero.
		/// </summary>
		public int CountValues(string SectionName, string KeyName)
		{
			try
			{
				if (this.IsKey(SectionName, KeyName))
				{
					return this.GetSection(SectionName).GetKey(KeyName).CountValues;
				}
				else
				{
					throw (new NullReferenceException());
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Returns null when the section or key is missing; an out-of-range IndexOfValue throws
		/// ArgumentOutOfRangeException in CIniKeyItem.GetValue.
		/// </summary>
		public string GetValue(string SectionName, string KeyName, int IndexOfValue, bool IgnoreQuoteFlag)
		{
			try
			{
				if (this.IsKey(SectionName, KeyName))
				{
					return this.GetSection(SectionName).GetKey(KeyName).GetValue(IndexOfValue, IgnoreQuoteFlag);
				}

				return null;
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Replaces all existing values with a single new one, creating the section and key first
		/// if needed; an invalid section name makes AddSection throw ArgumentException.
		/// </summary>
		public void SetValue(string SectionName, string KeyName, string Value, bool IsQuoted)
		{
			try
			{
				if (!this.IsSection(SectionName))
				{
					this.AddSection(SectionName, null);
				}
				
				if (!this.IsKey(SectionName, KeyName))
				{
					this.GetSection(SectionName).AddKey(KeyName, null);
				}

				this.GetSection(SectionName).GetKey(KeyName).ClearValues();
				this.GetSection(SectionName).GetKey(KeyName).AddValue(new CIniValueItem(Value, IsQuoted));
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Parser state for Read: SECTION_NAME until a section header is seen, then KEY_NAME; a
		/// later header switches back to section handling.
		/// </summary>
		protected enum PARSE_POS : uint
		{
			SECTION_NAME = 1,
			KEY_NAME = 2
		}
		protected void Read(string FileName)
		{
			try
			{
				ArrayList	Comments = null;
				bool		IsComment = false;
				bool		IsSectionName = false;
				string		CurrentSectionName = null;
				string		CurrentKeyName = null;
		    
				PARSE_POS	CurrentPos = PARSE_POS.SECTION_NAME;

				StreamReader	Source = null;
				
				try
				{
					// OpenOrCreate creates an empty file when none exists, so a new path yields an
					// empty ini instead of FileNotFoundException.
					Source = new StreamReader(File.Open(this.FileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read), this._TextEncoding);
					while (Source.Peek() > -1)
					{
						CIniMatch	Match = new CIniMatch(Source.ReadLine());
						IsSectionName = Match.MatchSectionName();
						
						// A header switches back to section mode even while keys are being read,
						// which is how parsing moves from one section's keys to the next section.
						if (IsSectionName)
						{
							CurrentPos = PARSE_POS.SECTION_NAME;
						}
						
						if (CurrentPos == PARSE_POS.SECTION_NAME)
						{
							if (IsSectionName)
							{
								// Pending comment lines become the section's leading comments;
								// AddSection replaces an earlier section of the same name, so a
								// repeated header keeps only the keys that follow it.
								this.AddSection(new CIniSectionItem(Match.Value, Comments));
								CurrentSectionName = Match.Value;
			                
								// CurrentSectionName is saved before the comment match runs
								// because the comment is then read from Match.Value.
								if (Match.MatchSectionComment())
								{
									this.GetSection(CurrentSectionName).Comment = Match.Value;
								}
							
								Comments = null;
								IsComment = false;
							
								CurrentPos = PARSE_POS.KEY_NAME;
							}
							else
							{
								// Any line before the first header, blank ones included, is
								// collected and handed to the first section as its leading
								// comments.
								IsComment = true;
							}
						}
						else if (CurrentPos == PARSE_POS.KEY_NAME)
						{
							if (Match.MatchKeyName())
							{
								this.GetSection(CurrentSectionName).AddKey(new CIniKeyItem(Match.Value, Comments));
								CurrentKeyName = Match.Value;
								
								if (Match.MatchKeyValues())
								{
									// Values are copied into new CIniValueItem objects, so each
									// passes through the Value setter checks again and the key
									// does not hold the matcher's items.
									foreach (CIniValueItem MatchValueItem in Match.Values)
									{
										this.GetSection(CurrentSectionName).GetKey(CurrentKeyName).AddValue(new CIniValueItem(MatchValueItem.Value, MatchValueItem.IsQuoted));
									}
								}
								 
								if (Match.MatchKeyComment())
								{
									this.GetSection(CurrentSectionName).GetKey(CurrentKeyName).Comment = Match.Value;
								}
								
								Comments = null;
								IsComment = false;
							}
							else
							{
								// In key mode, every line that is neither a header nor a key line
								// is treated as a comment or blank line.
								IsComment = true;
							}
						}

						if (IsComment)
						{
							if (Comments == null)
							{
								Comments = new ArrayList();
							}

							if (Match.MatchComment())
							{
								Comments.Add(Match.Value);
							}
							else
							{
								// Null entries stand for lines without a comment match, such as
								// blank lines; CIniKeyItem.ToString writes them back as empty
								// lines.
								Comments.Add(null);	// empty line
							}
						}
					}
				}
				finally
				{
					if (Source != null)
					{
						Source.Close();
					}
				}
			}
			catch
			{
				throw;
			}
		}
		
		public void Write()
		{
			try
			{
				StreamWriter	Sink = null;
				
				try
				{
					// FileMode.Truncate requires an existing file, so Create is used when the file
					// is missing; in both cases the whole content is rewritten from ToString.
					FileMode CreationMode = FileMode.Truncate;
					if (!File.Exists(this.FileName))
					{
						CreationMode = FileMode.Create;
					}
					
					// FileShare.None keeps other readers and writers out while the file is being
					// written.
					Sink = new StreamWriter(File.Open(this.FileName, CreationMode, FileAccess.Write, FileShare.None), this._TextEncoding);
					Sink.Write(ToString());
				
				}
				finally
				{
					if (Sink != null)
					{
						Sink.Close();
					}
				}
			}
			catch
			{
				throw;
			}
		}
	}
}
