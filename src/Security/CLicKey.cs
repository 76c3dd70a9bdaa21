/*
 * Base type for license key schemes: subclasses generate and verify keys from a Hashtable of named
 * inputs, while this class supplies the shared version-range check and UTF-8 file storage for key
 * text. ValidateVersionRange compares dotted versions part by part, padding shorter ones with '*',
 * and CLicKey1 uses it to decide whether a version lies in the half-open range from..upto.
 */
namespace Planet.Utility.Security
{
	using System;
	using System.IO;
	using System.Text;
	using System.Collections;
	
	public abstract class CLicKey
	{
		public const char VERSION_DELIMITER = '.';

		public abstract string GenerateKey(Hashtable AddInfo);
		public abstract string GenerateFileBasedKey(string FileName, Hashtable AddInfo);
		public abstract bool VerifyKey(string KeyBase64, Hashtable AddInfo);
		public abstract bool VerifyFileBasedKey(string FileName, Hashtable AddInfo);

		/// <summary>
		/// Inputs are trimmed, split on '.' and padded to the same number of parts. The lower bound
		/// is compared only until From runs out of parts, so From 1.2 accepts 1.2.7; the upper
		/// bound is exclusive and needs a decision before any '*' is reached.
		/// </summary>
		public static bool ValidateVersionRange(string Version, string VersionFromIncluding, string VersionUptoExcluding)
		{
			try
			{
				bool	IValid = true;
				
				// A bare '*' or any empty input is rejected outright.
				if ((Version == null || Version.Trim().Length == 0 || Version == "*") ||
					(VersionFromIncluding == null || VersionFromIncluding.Trim().Length == 0) ||
					(VersionUptoExcluding == null || VersionUptoExcluding.Trim().Length == 0))
				{
					IValid = false;
				}
				else
				{
					Version = Version.Trim();
					VersionFromIncluding = VersionFromIncluding.Trim();
					VersionUptoExcluding = VersionUptoExcluding.Trim();

					string[]	VersionCurrent = Version.Split('.');
					string[]	VersionFrom = VersionFromIncluding.Split('.');
					string[]	VersionUpTo = VersionUptoExcluding.Split('.');

					int number = VersionCurrent.Length;
					if (VersionFrom.Length > number) number = VersionFrom.Length;
					if (VersionUpTo.Length > number) number = VersionUpTo.Length;

					string[]	VersionCurrent2 = new string[number];
					string[]	VersionFrom2 = new string[number];
					string[]	VersionUpTo2 = new string[number];

					for (int i2=0; i2<number; i2++)
					{
						// Example: Version 1.2, From 1.0.3 and UpTo 2 become [1,2,*], [1,0,3] and
						// [2,*,*].
						VersionCurrent2[i2] = i2 < VersionCurrent.Length ? VersionCurrent[i2] : "*";
						VersionFrom2[i2] = i2 < VersionFrom.Length ? VersionFrom[i2] : "*";
						VersionUpTo2[i2] = i2 < VersionUpTo.Length ? VersionUpTo[i2] : "*";
					}

					if (IValid)
					{
						for (int i = 0; i < number; i++)
						{
							// Trace for that example: part 0 is equal and part 1 has 2 > 0, so the
							// lower bound holds and the loop stops.
							if (VersionFrom2[i] == "*")
							{
								break;		// loop while equal, termination only, if see VersionFrom = "*"
							}
							// A current version with fewer parts than From, e.g. 1 against From
							// 1.0, fails.
							if (VersionCurrent2[i] == "*")
							{
								IValid = false;		// current less detailed than from: invalid
								break;
							}
							else
							{
								try
								{
									uint VersionCurrentInt = System.Convert.ToUInt32(VersionCurrent2[i]);
									uint VersionFromInt = System.Convert.ToUInt32(VersionFrom2[i]);
									if (VersionFromInt < VersionCurrentInt)
									{
										break;	// as expected: current > from, e.g. 1.2 > 1.1.1.1
									}
									else if (VersionFromInt > VersionCurrentInt)
									{
										IValid = false;	// from > current: invalid
										break;
									} // else equal: compare next part
								}
								catch
								{
									IValid = false;
								}
							}
						}
					}
					
					if (IValid)
					{
						for (int i = 0; i < number; i++)
						{
							// Trace continued: part 0 has UpTo 2 > 1, so the loop stops with the
							// version below the bound; reaching a '*' before any decision fails
							// the check.
							if (VersionUpTo2[i] == "*" || VersionCurrent2[i] == "*")
							{
								IValid = false;
								break;
							}
							else
							{
								try
								{
									uint VersionCurrentInt = System.Convert.ToUInt32(VersionCurrent2[i]);
									uint VersionUpToInt = System.Convert.ToUInt32(VersionUpTo2[i]);
									if (VersionUpToInt < VersionCurrentInt)
									{
										IValid = false;
										break;
									}
									else if (VersionUpToInt > VersionCurrentInt)
									{
										break;
									}
									else
									{
										// All parts equal means Version equals UpTo, which the
										// exclusive bound rejects, e.g. 2.0 against UpTo 2.0.
										if (i == number - 1)	// last part
										{
											IValid = false;	// Upto = Current, but Upto is excluding
										}
									}
								}
								catch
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
		
		public string ReadFileBasedKey(string FileName)
		{
			try
			{
				string	KeyBase64 = string.Empty;
			
				StreamReader	Source = null;
				
				try
				{
					// FileMode.Open requires an existing file; the whole file content is returned
					// as the key text.
					Source = new StreamReader(File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read), Encoding.UTF8);
					KeyBase64 = Source.ReadToEnd();
				}
				finally
				{
					if (Source != null)
					{
						Source.Close();
					}
				}
				
				return KeyBase64;
			}
			catch
			{
				throw;
			}
		}

		public void WriteFileBasedKey(string FileName, string KeyBase64)
		{
			try
			{
				StreamWriter	Sink = null;
				
				try
				{
					// FileMode.Create overwrites an existing file; the key is written without a
					// line terminator.
					Sink = new StreamWriter(File.Open(FileName, FileMode.Create, FileAccess.Write, FileShare.None), Encoding.UTF8);
					Sink.Write(KeyBase64);
				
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
