using System;
using System.Collections;
using System.Text;

namespace Planet.Utility.Ini{
	/// <summary>
	/// Matches one INI line. Each Match method first resets Success, Index, Value and Values and
	/// then fills them. Index refers to the left-trimmed Line.
	/// </summary>
	public class CIniMatch
	{
		protected string _Line;
		protected bool _Success;
		protected int _Index;
			//Starting index of the value or name in the line being matched
		protected string _Value;
		protected ArrayList _Values;

		public CIniMatch(string Line)
		{
			try
			{
				this.Line = Line;
			}
			catch
			{
				throw;
			}
		}

		public string Line
		{
			get
			{
				return _Line;
			}
			set
			{
				try
				{
					Init();
					//NullReferenceException is thrown with string.TrimStart() anyway.
					//The statement below is for this exception being clearly thrown with the class.
					if (value != null)
					{
						// TrimStart(null) strips leading whitespace, so later tests can require a
						// delimiter at index 0.
						_Line = value.TrimStart(null);
					}
					else throw new NullReferenceException();
				}
				catch
				{
					throw;
				}
			}
		}

		public bool Success
		{
			get
			{
				return _Success;
			}
		}

		public int Index
		{
			get
			{
				return _Index;
			}
		}

		public int Length
		{
			get
			{
				// -1 means no value, which keeps a failed match apart from an empty one.
				if (_Value == null) return -1;
				return _Value.Length;
			}
		}

		public string Value
		{
			get
			{
				return _Value;
			}
		}

		public ArrayList Values
		{
			get
			{
				return _Values;
			}
		}
	//end of properties

		protected void Init()
		{
			try
			{
				_Value = null;
				_Values = null;
				_Index = -1;
				_Success = false;
			}
			catch
			{
				throw;
			}
		}

		public bool MatchSectionName()
		{
			try
			{
				Init();

				//Match for section name:
				int bracketOpen, bracketClose;
				bracketOpen = _Line.IndexOf(CIniSectionItem.SECTION_NAME_PREFIX);
				bracketClose = _Line.IndexOf(CIniSectionItem.SECTION_NAME_POSTFIX);
				// '[' must be the first character, and the first ']' must leave at least one
				// character between the brackets.
				if ((bracketOpen==0) && (bracketClose>1))
				{
					//_line contains brackets and
					//The open bracket is first char and the closed bracket is not adjacent
					_Value = _Line.Substring(bracketOpen+1, bracketClose-bracketOpen-1).Trim();

					if ((_Value.Length>0) && (_Value.IndexOfAny(CIniSectionItem.INVALID_SECTION_NAME_CHARS)==-1))
					{
						//0<=length is garanteeded by (bracketClose>1)
						//IndexOfAny() fails for indeterminately many matches
						_Index = _Line.IndexOf(_Value);
						_Success = true;
					}
	
					if (!_Success) _Value = null;
				}

				return _Success;
			}
			catch
			{
				throw;
			}
		}

		public bool MatchKeyName()
		{
			try
			{
				Init();

				//Match key name:
				int separator;
				// The key name is everything before the first '='; a '=' in the first position is
				// no key.
				if ((separator=_Line.IndexOf(CIniKeyItem.KEY_VALUE_DELIMITER))>0)
				{
					//index>=0 is the definition of sucess
					//index>0 requires at least one char in key name
					//_Line contains the = char and
					//there is a chance of existence of key name
					//existence of key name is infered to the number of characters preceding the = char
					_Value = _Line.Substring(0, separator).Trim();

					if (_Value.Length>0 &&
						(_Value.IndexOfAny(CIniKeyItem.INVALID_KEY_NAME_CHARS)==-1))
					{
						//Therefore, length>0
						//Start successfully matched, since index>=0
						_Index = 0;
					
						_Success = true;
					}
	
					if (!_Success) _Value = null;
				}

				return _Success;
			}
			catch
			{
				throw;
			}
		}

		public bool MatchComment()
		{
			try
			{
				Init();

				int comment;
				comment = _Line.IndexOf(CIni.COMMENT_DELIMITER);
				// A comment only counts when its delimiter is the first character. A lone
				// delimiter gives Value "" and leaves Index at -1.
				if (comment==0)
				{
					//_Line contains the comment char and
					//the comment char is the first element of the string
					if (_Line.Length==1)
					{
						_Value = string.Empty;
					}
					else
					{
						_Value = _Line.Substring(1);
						_Index = 1;
					}

					_Success = true;
				}

				return _Success;
			}
			catch
			{
				throw;
			}
		}

		public bool MatchSectionComment()
		{
			try
			{
				if (MatchSectionName())
				{
					// Saved before Init clears them. The search starts after the name: "[a] ;x"
					// searches from 2 and yields "x" at index 5.
					int savedIndex = _Index;
					int savedLength = Length;

					Init();

					int comment;
					comment = _Line.IndexOf(CIni.COMMENT_DELIMITER, savedIndex+savedLength);
					if (comment>-1)
					{
						//Comment char found
						if (_Line.Length==comment+1)
						{
							_Value = string.Empty;
						}
						else
						{
							_Value = _Line.Substring(comment+1);
							_Index = comment+1;
						}

						_Success = true;
					}
				}

				return _Success;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Splits the text after '=' into CIniValueItem entries. Value becomes the raw span from
		/// the first non-whitespace character to the end of the last value. A delimiter or
		/// whitespace at the end of the line adds an empty value.
		/// </summary>
		public bool MatchKeyValues()
		{
			try
			{
				if (MatchKeyName())
				{
					int savedIndex = _Index;
					int savedLength = Length;

					Init();

					int startOfMatch = -1;
					int endOfMatch = -1;

					bool isQuoted = false;
					bool inCache = false;
					StringBuilder cache = null;

					_Values = new ArrayList();

					// Searching from the end of the key name finds the same '=' that MatchKeyName
					// used; +1 steps past it.
					int startOfValues = _Line.IndexOf(CIniKeyItem.KEY_VALUE_DELIMITER, savedIndex+savedLength)+1;		//Set index to the leading char
					// For "key=" the loop never runs, and this empty value is the only one.
					if (startOfValues>=_Line.Length)
					{
						//Nothing follows the separator
						_Values.Add(new CIniValueItem(string.Empty, false));
					}
					
					for (int i = startOfValues;
						i<_Line.Length;
						i++)
					{
						// inCache is false between values and true inside one; isQuoted picks
						// quoted or unquoted parsing for the current value.
						if (!inCache)
						{
							if (!isQuoted)
							{
								// A delimiter or comment met outside a value, as in two delimiters
								// in a row, stands for an empty value.
								if ((_Line[i]==CIniKeyItem.VALUE_DELIMITER)||
									(_Line[i]==CIni.COMMENT_DELIMITER)||
									((i==_Line.Length-1)&&(CIniValueItem.WHITESPACE_STRING.IndexOf(_Line[i])>-1)))
								{
									//_Line contains delimiter char or comment char or
									//end of line contains space chars
									_Values.Add(new CIniValueItem(string.Empty, false));
								}
							}

							if ((CIniValueItem.WHITESPACE_STRING.IndexOf(_Line[i])==-1)&&
								(_Line[i]!=CIniKeyItem.VALUE_DELIMITER)&&
								(_Line[i]!=CIni.COMMENT_DELIMITER))
							{
								//Checked characters are not considered space,
								//line terminator, delimiter or comment

								cache = new StringBuilder(string.Empty);
								inCache = true;

								if (_Line[i]==CIniValueItem.QUOTE_DELIMITER)
								{
									//Start of string
									isQuoted = true;

									if (i==_Line.Length-1)
									{
										//Ending on start of string
										//Cannot be anything and few cases
										_Values.Add(new CIniValueItem(string.Empty, true));
										endOfMatch = i;
									}
								}
								else
								{
									isQuoted=false;
									cache.Append(_Line[i]);

									if (i==_Line.Length-1)
									{
										//Ending on cached string
										_Values.Add(new CIniValueItem(cache.ToString(), false));
										endOfMatch = i;
									}
								}
							}
							else
							{
								if (_Line[i]==CIniKeyItem.VALUE_DELIMITER)
								{
									isQuoted=false;
									endOfMatch = i;

									if (i==_Line.Length-1)
									{
										//End on Last Delimiter
										_Values.Add(new CIniValueItem(string.Empty, false));
									}
								}
								else if (_Line[i]==CIni.COMMENT_DELIMITER)
								{
									//End on Trailing comment
									break;
								}
							}

							if ((startOfMatch==-1)&&(CIniValueItem.WHITESPACE_STRING.IndexOf(_Line[i])==-1))
							{
								//Start of match not set and
								//Characters are not considered space,
								//line terminator, delimiter or comment 
								//Which implies nonspace character
								startOfMatch = i;
							}
						}
						else
						{
							if (isQuoted)
							{
								//End on End of String

								if (_Line[i]==CIniValueItem.QUOTE_DELIMITER)
								{
									// A quote preceded by ESCAPE does not end the value, except at
									// the end of the line. The escape character itself has already
									// been appended and stays in cache.
									if ((_Line[i-1]!=CIniValueItem.ESCAPE)||		//Check if previously predecessed by escape, always false on first char, loop terminated anyway
										(i==_Line.Length-1))	//To check that our '\' is not predecessing the EOF itself
									{
										//Not predecessed by escape or Next char is EOF, thus it is the end of the value

										if ((i==_Line.Length-1)&&	
											(_Line[i-1]==CIniValueItem.ESCAPE))
										{
											//We don't need '\' anymore so we append the index
											//preceding our escaped character.
											cache.Append(_Line[i]);
										}

										_Values.Add(new CIniValueItem(cache.ToString(), true));
										endOfMatch = i;

										inCache = false;
									}
									else
									{
										//We'll want to keep that character of course, to escape it
										cache.Append(_Line[i]);
									}
								}
								else
								{
									cache.Append(_Line[i]);

									// A quoted value left open at the end of the line is still
									// added as quoted.
									if (i==_Line.Length-1)
									{
										//Ending on cached string
										_Values.Add(new CIniValueItem(cache.ToString(), true));
										endOfMatch = i;

										inCache = false;
									}
								}
							}
							else
							{
								//End on Last Delimiter, Last Element or Comment

								if (
									(_Line[i]==CIniKeyItem.VALUE_DELIMITER)||
									(_Line[i]==CIni.COMMENT_DELIMITER)||
									(i==_Line.Length-1)
									)
								{
									if ((_Line[i]!=CIniKeyItem.VALUE_DELIMITER)&&
										(_Line[i]!=CIni.COMMENT_DELIMITER)&&
										(i==_Line.Length-1))
									{
										cache.Append(_Line[i]);
									}

									if (cache.Length>0)
									{
										// An unquoted value always starts with a non-whitespace
										// character, so this loop always breaks and lastNonSpace
										// is set. m counts trailing whitespace: "a b  ," leaves
										// cache "a b".
										int lastNonSpace=-1;
										int normalLastIndex;

										if ((_Line[i]==CIniKeyItem.VALUE_DELIMITER)||(_Line[i]==CIni.COMMENT_DELIMITER))
										{
											normalLastIndex = i-1;
										}
										else
										{
											normalLastIndex = i;
										}

										int m;
										for (m=0; m<cache.Length; m++)
										{
											//Do until first char met an empty (space or line terminator) char
											//m will be the length to be removed
											if (CIniValueItem.WHITESPACE_STRING.IndexOf(_Line[normalLastIndex-m])==-1)
											{
												//Not found...
												lastNonSpace = cache.Length-1-m;
												break;
											}
										}

										//At least one char removed at end 
										cache.Remove(lastNonSpace+1, m);
										
										if (_Line[i]==CIniKeyItem.VALUE_DELIMITER)
										{
											//Last index is the last char if last char is delimiter
											endOfMatch = i;
										}
										else
										{
											//Last index is determined from the above loop if it's space
											endOfMatch = normalLastIndex-m;		//Assign end of match
										}
									}

									_Values.Add(new CIniValueItem(cache.ToString(), false));
									inCache = false;

									// A delimiter as the last character adds a further empty value
									// after the one just added.
									if ((_Line[i]==CIniKeyItem.VALUE_DELIMITER)&&(i==_Line.Length-1))
									{
										//Last char is the last delimiter
										//enter one more dummy value
										_Values.Add(new CIniValueItem(string.Empty, false));
									}
									
									if (_Line[i]==CIni.COMMENT_DELIMITER)
									{
										//End on Trailing Comment
										break;
									}
								}
								else
								{
									cache.Append(_Line[i]);
								}
							}
						}
					}
				
					if (_Values.Count>0)
					{
						_Success = true;
						// Index is -1 when nothing but whitespace follows '='; Value is then "".
						_Index = startOfMatch;

						if ((startOfMatch!=-1)&&(endOfMatch>=startOfMatch))
						{
							_Value = _Line.Substring(startOfMatch, endOfMatch-startOfMatch+1);
						}
						else
						{
							_Value = string.Empty;
						}
					}
				}

				return _Success;
			}
			catch
			{
				throw;
			}
		}

		public bool MatchKeyComment()
		{
			try
			{
				if (MatchKeyName())
				{
					int savedIndex = _Index;
					int savedLength = Length;
					
					if (MatchKeyValues())
					{
						// The values span is used only when it is non-empty, so the comment search
						// starts after the values and skips comment characters inside quoted
						// values; otherwise it starts after the key name.
						if (Length>0)
						{
							savedIndex = _Index;
							savedLength = Length;
						}
					}

					Init();

					int comment;
					comment = _Line.IndexOf(CIni.COMMENT_DELIMITER, savedIndex+savedLength);
					if (comment>-1)
					{
						//Comment char found
						if (_Line.Length==comment+1)
						{
							_Value = string.Empty;
						}
						else
						{
							_Value = _Line.Substring(comment+1);
							_Index = comment+1;
						}

						_Success = true;
					}
				}

				return _Success;
			}
			catch
			{
				throw;
			}
		}
	//end of match methods
	}
}
