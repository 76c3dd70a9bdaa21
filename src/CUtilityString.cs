using System;

namespace Planet.Utility
{
	public class CUtilityString
	{
		/// <summary>
		/// Appends Successor only if Predecessor does not already end with it: ("C:\dir", "\")
		/// gives "C:\dir\", and "C:\dir\" stays unchanged.
		/// </summary>
		public static string AddSucceeding(string Predecessor, string Successor)
		{
		//Description: Checks if a string is successed by another string, then, if it is not, implicitly adds the second string as succesor of the first
		//Caveats: Will return an empty string if failed.
			try
			{
				if (Predecessor==null) Predecessor="";
				if (Successor==null) Successor="";
	
				string WorkerString;
	
				WorkerString = Predecessor;
	
				if ((WorkerString.Length==0)||
					!(((WorkerString.Length-Successor.Length)>=0)&&
					(WorkerString.Substring(WorkerString.Length-Successor.Length, Successor.Length)==Successor)))
				{
					//If string is empty, or the first string is shorter than the second string, or
					//the last substring is not equal to the second string,
					//add the second string to the end of the first string.
					//Else just deliver the first string without changes.
					WorkerString += Successor;
				}
				
				return WorkerString;
			}
			catch
			{
				return "";
			}
		}

		public static string GetRandomString(uint Length)
		{
			try
			{
				System.Text.StringBuilder StringBuilder;
				StringBuilder = new System.Text.StringBuilder(string.Empty);

				System.Security.Cryptography.RNGCryptoServiceProvider Random = new System.Security.Cryptography.RNGCryptoServiceProvider();
				byte[] RandomBytes = new byte[4];

				for (int i=0; i<Length; i++)
				{
					Random.GetBytes(RandomBytes);
					// The modulus is 63456, so this yields 32 to 63487; after the surrogate shift
					// the maximum is 63487 + 2048 = 65535.
					int RandomInt = 32 + (int)(BitConverter.ToUInt32(RandomBytes, 0) % (65536 - 32 - 0x800));
					if (RandomInt >= 0xD800) RandomInt += 0x800;	//Skip the surrogates (0xD800 to 0xDFFF), so the string stays valid UTF-16
					StringBuilder.Append(Convert.ToChar(RandomInt));
				}

				return StringBuilder.ToString();
			}
			catch
			{
				throw;
			}
		}

		public static string SqlEncode(string Text)
		{
			try
			{
				// Doubles single quotes for an SQL string literal, e.g. it's becomes it''s. Null
				// passes through as null.
				return (Text==null)?(null):(Text.Replace("'", "''"));
			}
			catch
			{
				throw;
			}
		}
	}
}
