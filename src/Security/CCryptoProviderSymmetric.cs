/*
 * Encrypts and decrypts strings with a chosen symmetric algorithm, exchanging ciphertext as
 * Base64. Key and vector are kept as Base64 strings. On every EncryptBase64 or DecryptBase64 call
 * they are decoded and fitted to the algorithm's legal key and IV sizes. Helpers also generate
 * random keys and vectors in the same Base64 form and compute MD5 hashes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Planet.Utility.Security { 
/// <summary>
/// Wraps the .NET symmetric crypto services.
/// </summary>
	public class CCryptoProviderSymmetric
	{
	//enumerations
		public enum ALGORITHM:uint
		{
			RIJNDAEL = 1,
			RC2 = 2,
			TRIPLE_DES = 3,
			DES = 4
		}

	//members
		private SymmetricAlgorithm CryptoService;
		protected string Key;			//Falls into internal use
		protected string Vector;		//Falls into internal use
	//end of members
		
	//constructor / destructor
		public CCryptoProviderSymmetric(string Key, string Vector)
		{
			CryptoService = new RijndaelManaged();
			this.Key = Key;
			this.Vector = Vector;
		}

		public CCryptoProviderSymmetric(ALGORITHM Algorithm, string Key, string Vector)
		{
			this.Key = Key;
			this.Vector = Vector;

			// A value outside the four members matches no case and leaves CryptoService null.
			switch (Algorithm)
			{
				case ALGORITHM.RIJNDAEL:
					CryptoService = new RijndaelManaged();
					break;

				case ALGORITHM.RC2:
					CryptoService = new RC2CryptoServiceProvider();
					break;

				case ALGORITHM.TRIPLE_DES:
					CryptoService = new TripleDESCryptoServiceProvider();
					break;

				case ALGORITHM.DES:
					CryptoService = new DESCryptoServiceProvider();
					break;
			}
		}

		public CCryptoProviderSymmetric(SymmetricAlgorithm ServiceProvider)
		{
			CryptoService = ServiceProvider;
		}
	//end of constructor/destructor

		private byte[] GetLegalKey(string Key)
		{
			Key = Encoding.ASCII.GetString(Convert.FromBase64String(Key));
			
			// When the algorithm reports no legal key sizes, the decoded key is used as is.
			if (CryptoService.LegalKeySizes.Length>0)
			{
				// Key needs to match the key size requirements of the algorithm
				int KeySizeMin = CryptoService.LegalKeySizes[0].MinSize;
			
				// Raises the size in SkipSize steps until it covers the key's bits or reaches
				// MaxSize. For Rijndael (128 to 256, step 64), a 20-character key of 160 bits
				// stops at 192 and is padded with spaces to 24 bytes. A 40-character key stops at
				// 256 and is cut to 32 bytes.
				while (((Key.Length*8) > KeySizeMin) &&
					  ((CryptoService.LegalKeySizes[0].SkipSize)>0) &
					  ((KeySizeMin) < (CryptoService.LegalKeySizes[0].MaxSize)))
				{
					// Key size skip is > 0, and LegalKeySize is not at max yet
					// Increment KeySizeMin
					KeySizeMin += CryptoService.LegalKeySizes[0].SkipSize;
				}

				// set the secret key
				if (Key.Length > KeySizeMin/8)
					// Key is too big. chop at legal size
					return Encoding.ASCII.GetBytes(Key.Substring(0, KeySizeMin/8));
				else
					// Key is too small, pad
					return Encoding.ASCII.GetBytes(Key.PadRight(KeySizeMin/8, ' '));
			}
			else
				return Encoding.ASCII.GetBytes(Key);
		}

		private byte[] GetLegalIV(string Vector, int IVLength)
		{
			Vector = Encoding.ASCII.GetString(Convert.FromBase64String(Vector));
			// The decoded vector must have at least IVLength characters, the algorithm's block
			// size in bytes, or Substring throws ArgumentOutOfRangeException.
			return Encoding.ASCII.GetBytes(Vector.Substring(0, IVLength));
		}

		public string EncryptBase64(string Source)
		{
			// Missing input, key or vector gives an empty string instead of an exception.
			if ((Source==null)||
				(Source.Length==0)||
				(Key==null)||
				(Key.Length==0)||
				(Vector==null)||
				(Vector.Length==0))
			{
				return "";
			}
			else
			{
				byte[] SourceBytes = Encoding.UTF8.GetBytes(Source);
				CryptoService.Key = GetLegalKey(Key);
				CryptoService.IV = GetLegalIV(Vector, CryptoService.IV.Length);

				MemoryStream MemoryStream = new MemoryStream();	//No default size
				CryptoStream CryptoStream = new CryptoStream(MemoryStream, CryptoService.CreateEncryptor(), CryptoStreamMode.Write);

				CryptoStream.Write(SourceBytes, 0, SourceBytes.Length);
				// Writes the final padded block; without it the last partial block would be
				// missing from the output.
				CryptoStream.FlushFinalBlock();
				
				// GetBuffer can be larger than the written data, so only Length bytes are encoded.
				return Convert.ToBase64String(MemoryStream.GetBuffer(), 0, ((int)MemoryStream.Length));
			}
		}

		public string DecryptBase64(string Source)
		{
			if (
				(Source==null)||
				(Source.Length==0)||
				(Key==null)||
				(Key.Length==0)||
				(Vector==null)||
				(Vector.Length==0))
			{
				return "";
			}
			else
			{
				// Source must be valid Base64 or FormatException is thrown.
				byte[] SourceBytes = Convert.FromBase64String(Source);
				CryptoService.Key = GetLegalKey(Key);
				CryptoService.IV = GetLegalIV(Vector, CryptoService.IV.Length);
			
				MemoryStream MemoryStream = new MemoryStream(SourceBytes, 0, SourceBytes.Length);
				CryptoStream CryptoStream = new CryptoStream(MemoryStream, CryptoService.CreateDecryptor(), CryptoStreamMode.Read);
				
				// The reader decodes as UTF-8 by default, matching the UTF-8 encoding used when
				// encrypting.
				StreamReader StreamReader = new StreamReader(CryptoStream);
				return StreamReader.ReadToEnd();
			}
		}

		public string GenerateKey()
		{
			// Only CryptoService.Key changes; the stored Key string that EncryptBase64 uses stays
			// as it was.
			CryptoService.GenerateKey();
			return Convert.ToBase64String(CryptoService.Key);
		}

		public static string GenerateKey(SymmetricAlgorithm ServiceProvider)
		{
			ServiceProvider.GenerateKey();
			return Convert.ToBase64String(ServiceProvider.Key);
		}

		public string GenerateVector()
		{
			CryptoService.GenerateIV();
			return Convert.ToBase64String(CryptoService.IV);
		}

		public static string GenerateVector(SymmetricAlgorithm ServiceProvider)
		{
			ServiceProvider.GenerateIV();
			return Convert.ToBase64String(ServiceProvider.IV);
		}

		public static string ComputeMD5Hash(string Source)
		{
			MD5CryptoServiceProvider MD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			// Latin1 maps each of the 16 hash bytes to one character, giving a 16-character
			// string.
			return Encoding.Latin1.GetString(MD5CryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes(Source)));
		}

		public static string ComputeMD5HashBase64(string Source)
		{
			MD5CryptoServiceProvider MD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			// The 16-byte hash encodes to a 24-character Base64 string.
			return Convert.ToBase64String(MD5CryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes(Source)));
		}
	}
}
