/*
 * Models one INI section in memory: a validated name, leading comment lines, an optional trailing
 * comment and an ordered list of CIniKeyItem objects unique by name. Names and comments are
 * checked against character rules from CIni, CIniKeyItem and CIniValueItem, and invalid input
 * throws ArgumentException. ToString renders the section back to INI text, one line per comment
 * and key.
 */
using System;
using System.Collections;
using System.Text;

namespace Planet.Utility.Ini
{
	public class CIniSectionItem
	{
		public const char SECTION_NAME_PREFIX = '[';
		public const char SECTION_NAME_POSTFIX = ']';

		protected const char SPACE = ' ';
	//constructor/destructor
		protected string _Name;
		/// <summary>
		/// Holds strings or nulls; a null entry is rendered as a blank line.
		/// </summary>
		protected ArrayList LeadingComments;
		protected string _Comment;

		/// <summary>
		/// Entries are CIniKeyItem in output order; the lookup methods search this list linearly.
		/// </summary>
		protected ArrayList Keys = new ArrayList();
			//Array of CIniKeyItem objects

		public CIniSectionItem(string Name, ArrayList LeadingComments)
		{
			try
			{
				// Goes through the Name setter, so an invalid section name throws
				// ArgumentException here.
				this.Name = Name;
				
				//Don't share object with the exterior (makes member unprotected otherwise) 
				if (LeadingComments == null)
				{
					this.LeadingComments = new ArrayList();
				}
				else
				{
					// Every entry must be a string or null; any other type throws
					// ArrayTypeMismatchException before anything is copied.
					foreach (object Object in LeadingComments)
					{
						if (
							(Object != null)
							&&(Object.GetType() != typeof(string))
							)
						{
							throw new ArrayTypeMismatchException();
						}
					}

					// Stores a shallow copy, so later changes to the caller's list do not affect
					// this section.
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
				return _Name;
			}
			set
			{
				if (!IsValidSectionName(value)) throw new ArgumentException();
				_Name = value;
			}
		}

		public int CountCommentLines
		{
		//Counts the number of LeadingComments
			get
			{
				if (LeadingComments != null)
				{
					return LeadingComments.Count;
				}

				return -1;
			}
		}

		public string Comment
		{
			get
			{
				return _Comment;
			}
			set
			{
				// Null means no trailing comment, and ToString then omits it.
				if (
					(value != null)
					&&(value.IndexOfAny(CIni.INVALID_COMMENT_CHARS) > -1)
					)
				{
					throw new ArgumentException();
				}
				_Comment = value;
			}
		}
	//end of properties

	//methods
		public static readonly char[] INVALID_SECTION_NAME_CHARS =
			new char[]{SECTION_NAME_PREFIX, SECTION_NAME_POSTFIX,
				  CIniKeyItem.VALUE_DELIMITER, CIni.COMMENT_DELIMITER, CIniValueItem.QUOTE_DELIMITER,
				  SPACE, '\t', '\n',
				  '\r', '\v', '\f'};
			//We don't allow comment char in a section name: 
			//This naturaly obliges section comments to comment out rather the section names!

		public static bool IsValidSectionName(string SectionName)
		{
			try
			{
				// A null, empty or whitespace-containing name, or one with brackets, value or
				// quote delimiters or the comment character, is rejected.
				if ((SectionName == null)
					||(SectionName == string.Empty)
					||(SectionName.IndexOfAny(INVALID_SECTION_NAME_CHARS) > -1)
					)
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

		public int IndexOfKey(string KeyName)
		{
		//Checks existence and returns key index
			try
			{
				int KeyIndex = -1;

				// Returns the first key whose name equals KeyName with ordinal, case-sensitive
				// comparison, or -1 when none matches.
				for (int i=0; i<Keys.Count; i++)
				{
					//Object by reference
					if (((CIniKeyItem)(Keys[i])).Name == KeyName)
					{
						KeyIndex = i;
						break;
					}
				}

				return KeyIndex;
			}
			catch
			{
				throw;
			}
		}

		public bool IsKey(string KeyName)
		{
		//Checks if there is a Key Item with KeyName
			try
			{
				if (!CIniKeyItem.IsValidKeyName(KeyName))
				{
					return false;
				}

				int KeyIndex = IndexOfKey(KeyName);
				if ((KeyIndex > -1) && (Keys[KeyIndex] != null)) 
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

		public string GetCommentLine(int Index)
		{
			try
			{
				if (LeadingComments == null) throw new NullReferenceException();
				// Valid indexes run from 0 to CountCommentLines-1; anything else throws
				// ArgumentOutOfRangeException.
				if ((Index < 0)||(Index > (CountCommentLines-1))) throw new ArgumentOutOfRangeException();
				if (LeadingComments[Index]==null) return null;				//Blank line!
				return Convert.ToString(LeadingComments[Index]);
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
				// Null is accepted and becomes a blank line; a text containing any character in
				// CIni.INVALID_COMMENT_CHARS throws.
				if (
					(Comment != null)
					&&(Comment.IndexOfAny(CIni.INVALID_COMMENT_CHARS) > -1)
					)
				{
					throw new ArgumentException();
				}
				LeadingComments.Add(Comment);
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
				if (LeadingComments != null)
				{
					LeadingComments.Clear();
				}
			}
			catch
			{
				throw;
			}
		}

		public CIniKeyItem AddKey(string KeyName, ArrayList LeadingComments)
		{
			try
			{
				if (!CIniKeyItem.IsValidKeyName(KeyName)) throw new ArgumentException();

				int KeyIndex = IndexOfKey(KeyName);
				// An existing key is replaced at its position with a new, empty item, so key order
				// is kept but the old values are dropped.
				if (KeyIndex > -1) 
				{
					Keys[KeyIndex] = new CIniKeyItem(KeyName, LeadingComments);
				}
				else
				{
					// ArrayList.Add returns the new item's index, which is used for the return
					// value.
					KeyIndex = Keys.Add(new CIniKeyItem(KeyName, LeadingComments));
				}
				return((CIniKeyItem)Keys[KeyIndex]);
			}
			catch
			{
				throw;
			}
		}

		public CIniKeyItem AddKey(CIniKeyItem KeyItem)
		{
			try
			{
				if (KeyItem == null)
				{
					throw new ArgumentNullException();
				}
				if (!CIniKeyItem.IsValidKeyName(KeyItem.Name)) throw new ArgumentException();

				int KeyIndex = IndexOfKey(KeyItem.Name);
				if (KeyIndex > -1) 
				{
					// Stores the caller's instance itself, so later changes to KeyItem show up in
					// this section.
					Keys[KeyIndex] = KeyItem;
				}
				else
				{
					KeyIndex = Keys.Add(KeyItem);
				}
				return((CIniKeyItem)Keys[KeyIndex]);
			}
			catch
			{
				throw;
			}
		}

		public CIniKeyItem GetKey(string KeyName)
		{
			try
			{
				// A missing key gives null rather than an exception.
				int KeyIndex = IndexOfKey(KeyName);
				if (KeyIndex > -1)
				{
					return(CIniKeyItem)Keys[KeyIndex];
				}
				return null;
			}
			catch
			{
				throw;
			}
		}

		public void RemoveKey(string KeyName)
		{
			try
			{
				// An invalid name throws, but a valid name that is not present is silently
				// ignored.
				if (!CIniKeyItem.IsValidKeyName(KeyName)) throw new ArgumentException();
				if (Keys.Count > 0)
				{
					int KeyIndex = IndexOfKey(KeyName);
					if (KeyIndex > -1)
					{
						Keys.RemoveAt(KeyIndex);
					}
				}
			}
			catch
			{
				throw;
			}
		}
	//end of methods

	//override
		public override string ToString()
		{
		//Endline Characters
			try
			{
				// Leading comments {"a", null} with name "S" produce the comment delimiter plus
				// "a", a line terminator, an empty line and then "[S]". Each key follows on its
				// own line, and no terminator follows the last key.
				StringBuilder Text;
				Text = new StringBuilder(string.Empty);

				//Construct leading comments
				foreach (string LeadingComment in LeadingComments)
				{
					if (LeadingComment == null) Text.Append(string.Empty);
					else
					{
						Text.Append(CIni.COMMENT_DELIMITER);
						Text.Append(LeadingComment);
					}
					Text.Append(CIni.GetLineTerminator());
				}

				//Construct section:
				Text.Append(SECTION_NAME_PREFIX);
				Text.Append(Name);
				Text.Append(SECTION_NAME_POSTFIX);

				//Construct trailing comment
				if (Comment != null)
				{
					Text.Append(SPACE);
					Text.Append(CIni.COMMENT_DELIMITER);
					Text.Append(Comment);
				}

				//Construct entries:
				//Section comments must occupy a seperate line and keys begin there:
				if (Keys != null)
				{
					foreach(CIniKeyItem KeyItem in Keys)
					{
						Text.Append(CIni.GetLineTerminator());
						Text.Append(KeyItem.ToString());
					}
				}
				
				return Text.ToString();
			}
			catch
			{
				throw;
			}
		}
	}
}
//end of override
