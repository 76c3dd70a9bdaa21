/*
 * Static string checks: IsGuid tests the hyphenated 8-4-4-4-12 hexadecimal form, and IsVersion
 * accepts up to four dot-separated parts, each an unsigned 16-bit number or a final '*'.
 */
namespace Planet.Utility
{
	using System.Text.RegularExpressions;
	
	public class CUtilityRegEx
	{
		private CUtilityRegEx()
		{
		}
		
		public static bool IsGuid(string Guid)
		{
			try
			{
				if (Guid == null)
				{
					return false;
				}
				
				// The anchors reject any surrounding text, so GUIDs in braces or parentheses, or
				// with extra spaces, return false.
				return Regex.IsMatch(Guid, @"^[a-fA-F0-9]{8}[-][a-fA-F0-9]{4}[-][a-fA-F0-9]{4}[-][a-fA-F0-9]{4}[-][a-fA-F0-9]{12}$");
			}
			catch
			{
				throw;
			}
		}

		public static bool IsVersion(string Version)
		{
			try
			{
				bool	IValid = true;
				
				if (Version == null || Version.Trim().Length == 0)
				{
					IValid = false;
				}
				else
				{
					Version = Version.Trim();
					
					string[] VersionParts = Version.Split('.');
					if (VersionParts.Length > 4)
					{
						IValid = false;
					}
					else
					{
						for (int i=0; i<VersionParts.Length; i++)
						{
							if (VersionParts[i] != "*")
							{
								try
								{
									System.Convert.ToUInt16(VersionParts[i]);	// value implicitly tested within range 0-65535
								}
								catch
								{
									IValid = false;
									break;
								}
							}
							else
							{
								if (i != VersionParts.Length - 1)	// '*' only valid in last element according to Microsoft AssemblyVersion attribute definition
								{
									IValid = false;
									break;
								}
							}
						}
					}
				}

				return IValid;
			}
			catch
			{
				throw;
			}
		}
	}
}
