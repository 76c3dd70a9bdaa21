/*
 * Represents one key line of an ini file: its name, the comment and blank lines before it, an
 * optional trailing comment and an ordered list of values. Setters and adders reject names and
 * comments that contain delimiters or line breaks. ToString writes the leading comments prefixed
 * with ';', then name=value1,value2 with quoted values wrapped in double quotes, then the trailing
 * comment.
 */
namespace Planet.Utility.Ini
{
	using System;
	using System.Text;
	using System.Collections;
	
	public class CIniKeyItem
	{
		public const char KEY_VALUE_DELIMITER = '=';
		public const char VALUE_DELIMITER = ',';
		/// <summary>
		/// A key name may not contain '=', ',', ';', a double quote or any whitespace, because each
		/// of these is used as a delimiter in a key line.
		/// </summary>
		public static readonly char[] INVALID_KEY_NAME_CHARS = new char[] { KEY_VALUE_DELIMITER, VALUE_DELIMITER, CIni.COMMENT_DELIMITER, CIniValueItem.QUOTE_DELIMITER, SPACE, '\t', '\n', '\r', '\v', '\f' };
		protected const char SPACE = ' ';

		protected string _Name;
		protected ArrayList LeadingComments;
		protected string _Comment;
		protected ArrayList Values = new ArrayList();
		
		/// <summary>
		/// A null LeadingComments gives an empty list; otherwise every non-null entry must be a
		/// string or ArrayTypeMismatchException is thrown, and the list is shallow-cloned so later
		/// changes to the caller's list do not reach this key.
		/// </summary>
		public CIniKeyItem(string Name, ArrayList LeadingComments)
		{
			try
			{
				this.Name = Name;

				if (LeadingComments==null)
				{
					this.LeadingComments = new ArrayList();
				}
				else
				{
					foreach (object commentline in LeadingComments)
					{
						if (commentline != null && commentline.GetType() != typeof(string))
						{
							throw (new ArrayTypeMismatchException());
						}
					}

					this.LeadingComments = (ArrayList)LeadingComments.Clone();
				}
			}
			catch
			{
				throw;
			}
		}
		
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if (!CIniKeyItem.IsValidKeyName(value))
				{
					throw (new ArgumentException());
				}
				
				this._Name = value;
			}
		}
		
		/// <summary>
		/// -1 is returned only when LeadingComments is null, which the constructor never leaves it.
		/// </summary>
		public int CountCommentLines
		{
			get
			{
				if (this.LeadingComments == null)
				{
					return -1;
				}
				return this.LeadingComments.Count;
			}
		}
		
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			// A null comment means none; ToString then omits the trailing ' ;comment' part.
			set
			{
				if (value != null && value.IndexOfAny(CIni.INVALID_COMMENT_CHARS) > -1)
				{
					throw (new ArgumentException());
				}
				
				this._Comment = value;
			}
		}

		public int CountValues
		{
			get
			{
				return this.Values.Count;
			}
		}

		public static bool IsValidKeyName(string KeyName)
		{
			try
			{
				if (KeyName == null || KeyName == string.Empty || KeyName.IndexOfAny(INVALID_KEY_NAME_CHARS) > -1)
				{
					return false;
				}
				
				return true;
			}
			catch
			{
				throw;
			}
		}
		
		public string GetCommentLine(int Index)
		{
			try
			{
				if (this.LeadingComments == null)
				{
					throw (new NullReferenceException());
				}
				// The valid range is 0 to CountCommentLines-1; e.g. with 3 lines, Index 3 throws.
				if (Index < 0 || Index > this.CountCommentLines-1)
				{
					throw (new ArgumentOutOfRangeException());
				}

				// A null entry stands for a blank line and is returned as null.
				if (this.LeadingComments[Index] == null)
				{
					return null;
				}
				
				return Convert.ToString(this.LeadingComments[Index]);
			}
			catch
			{
				throw;
			}
		}
		
		public void AddCommentLine(string Comment)
		{
			try
			{
				if (Comment != null && Comment.IndexOfAny(CIni.INVALID_COMMENT_CHARS) > -1)
				{
					throw (new ArgumentException());
				}
				
				this.LeadingComments.Add(Comment);		// Comment = null: empty line
			}
			catch
			{
				throw;
			}
		}
		
		public void ClearCommentLines()
		{
			try
			{
				if (this.LeadingComments != null)
				{
					this.LeadingComments.Clear();
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// With IgnoreQuoteFlag false, a quoted value comes back wrapped in quotes, e.g. a stored
		/// a,b returns "a,b"; otherwise the stored text is returned.
		/// </summary>
		public string GetValue(int IndexOfValue, bool IgnoreQuoteFlag)
		{
			try
			{
				if (IndexOfValue < 0 || IndexOfValue > this.CountValues-1)
				{
					throw (new ArgumentOutOfRangeException());
				}
				
				if (IgnoreQuoteFlag || !((CIniValueItem)this.Values[IndexOfValue]).IsQuoted)
				{
					return ((CIniValueItem)this.Values[IndexOfValue]).Value;
				}
				else
				{
					return CIniValueItem.QUOTE_DELIMITER + ((CIniValueItem)this.Values[IndexOfValue]).Value + CIniValueItem.QUOTE_DELIMITER;
				}
			}
			catch
			{
				throw;
			}
		}
		
		public void AddValue(CIniValueItem ValueItem)
		{
			try
			{
				if (ValueItem==null)
				{
					throw (new ArgumentNullException());
				}
				
				this.Values.Add(ValueItem);
			}
			catch
			{
				throw;
			}
		}
		
		public void ClearValues()
		{
			try
			{
				this.Values.Clear();
			}
			catch
			{
				throw;
			}
		}
		
		public override string ToString()
		{
			try
			{
				StringBuilder	StrBuilder = new StringBuilder(string.Empty);

				// Each entry becomes its own line: null gives an empty line and text gives ';'
				// plus the text, e.g. ["note", null] yields ;note CRLF CRLF before the key under
				// CR_LF.
				foreach (string CommentLine in this.LeadingComments)
				{
					if (CommentLine == null)
					{
						StrBuilder.Append(string.Empty);
					}
					else
					{
						StrBuilder.Append(CIni.COMMENT_DELIMITER);
						StrBuilder.Append(CommentLine);
					}
					StrBuilder.Append(CIni.GetLineTerminator());
				}

				StrBuilder.Append(this.Name);
				StrBuilder.Append(KEY_VALUE_DELIMITER);
				// Values are joined with commas and no trailing comma; a key with no values is
				// written as name= .
				if (this.Values != null && this.Values.Count > 0)
				{
					for (int iValues=0; iValues<this.Values.Count-1; iValues++)
					{
						if (((CIniValueItem)this.Values[iValues]).IsQuoted)
						{
							StrBuilder.Append(CIniValueItem.QUOTE_DELIMITER + ((CIniValueItem)this.Values[iValues]).Value + CIniValueItem.QUOTE_DELIMITER);
						}
						else
						{
							StrBuilder.Append(((CIniValueItem)this.Values[iValues]).Value);
						}
						StrBuilder.Append(VALUE_DELIMITER);
					}

					if (((CIniValueItem)this.Values[this.Values.Count-1]).IsQuoted)
					{
						StrBuilder.Append(CIniValueItem.QUOTE_DELIMITER + ((CIniValueItem)this.Values[this.Values.Count-1]).Value + CIniValueItem.QUOTE_DELIMITER);
					}
					else
					{
						StrBuilder.Append(((CIniValueItem)this.Values[this.Values.Count-1]).Value);
					}
				}
				
				// The trailing comment follows after one space, e.g. port=80 ;default.
				if (this.Comment != null)
				{
					StrBuilder.Append(SPACE);
					StrBuilder.Append(CIni.COMMENT_DELIMITER);
					StrBuilder.Append(this.Comment);
				}
				
				return StrBuilder.ToString();
			}
			catch
			{
				throw;
			}
		}
	}
}
