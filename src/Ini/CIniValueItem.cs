/*
 * Holds one value of an ini key and whether it is written inside double quotes. The Value setter
 * turns null into an empty string, forces quoting when the text has surrounding whitespace or
 * contains ',' or ';', and rejects a leading quote or any unescaped quote inside a quoted value.
 */
namespace Planet.Utility.Ini
{
	using System;
	
	public class CIniValueItem
	{
		public const char QUOTE_DELIMITER	= '"';
		public const char ESCAPE			= '\\';				// BACKSLASH only reserved for escaping a quote in a quoted value
		public static readonly char[] COMPEL_QUOTE_DELIMITER = new char[] { CIniKeyItem.VALUE_DELIMITER, CIni.COMMENT_DELIMITER };
		public const string WHITESPACE_STRING = " \t\n\r\v\f";
		
		protected bool _IsQuoted;
		protected string _Value;

		private const string MESSAGE_VALUE_STARTS_WITH_QUOTE	= "Value starts with a not escaped double quotation mark.";
		private const string MESSAGE_UNESCAPED_QUOTES			= "Not escaped double quotation marks inside of a quoted value.";

		public CIniValueItem(string Value, bool IsQuoted)
		{
			try
			{
				this._IsQuoted = IsQuoted;
				this.Value = Value;
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// IsQuoted starts false, so quoting here depends only on the content checks in the setter.
		/// </summary>
		public CIniValueItem(string Value)
		{
			this.Value = Value;
		}
		
		public bool IsQuoted
		{
			get
			{
				return this._IsQuoted;
			}
		}
		
		public string Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				try
				{
					if (value == null)
					{
						this._Value = string.Empty;
					}
					else
					{
						this._Value = value;
					}
					
					if (!this.IsQuoted)
					{
						// Example: ' a' and 'a,b' become quoted, while 'abc' stays unquoted.
						if (this._Value != this._Value.Trim() || this._Value.IndexOfAny(COMPEL_QUOTE_DELIMITER) > -1)
						{
							this._IsQuoted = true;
						}
					}
					
					if (this._Value.Length > 0 && this._Value.StartsWith(Convert.ToString(QUOTE_DELIMITER)))
					{
						throw (new Exception(MESSAGE_VALUE_STARTS_WITH_QUOTE));
					}

					if (this.IsQuoted && this._Value.Length > 0)
					{
						int	FindQuote = 0;
						
						FindQuote = this._Value.IndexOf(QUOTE_DELIMITER);
						// Each quote must be preceded by a backslash; FindQuote-1 is never
						// negative because a quote at position 0 was rejected above.
						while (FindQuote > -1)
						{
							if (this._Value[FindQuote-1] != ESCAPE)
							{
								throw (new Exception(MESSAGE_UNESCAPED_QUOTES));
							}
							if (FindQuote+1 >= this._Value.Length)
							{
								break;
							}
							FindQuote = this._Value.IndexOf(QUOTE_DELIMITER, FindQuote+1);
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
}
