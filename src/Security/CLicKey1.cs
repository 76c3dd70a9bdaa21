/*
 * Implements a product-version license key. GenerateKey joins a fresh GUID, the allowed version
 * range and the ComputeMD5HashBase64 result over product ID, range and secret with '#', then
 * encrypts the text with the Rijndael provider. VerifyKey decrypts with the same CryptoKey and
 * CryptoIV and requires four '#' parts, a GUID-shaped first part, the caller's Version inside the
 * range and a matching recomputed hash. Both read their inputs from named Hashtable entries, and
 * verification reports every failure, exceptions included, as false.
 */
namespace Planet.Utility.Security
{
	using System;
	using System.Text;
	using System.Collections;
	
	public class CLicKey1 : CLicKey
	{
		protected const char LIC_KEY_DELIMITER = '#';
		/// <summary>
		/// Applied to the SecretKey entry in both GenerateKey and VerifyKey; shorter secrets are
		/// rejected.
		/// </summary>
		protected const uint MIN_SECRET_KEY_LENGTH = 20;
		
		/// <summary>
		/// Required entries are ProductID, VersionFromIncluding, VersionUptoExcluding, CryptoKey,
		/// CryptoIV and a SecretKey of at least 20 characters; a missing or empty one throws
		/// ArgumentException.
		/// </summary>
		public override string GenerateKey(Hashtable AddInfo)
		{
			try
			{
				// Check Values
				if (
						AddInfo["ProductID"] == null ||
						Convert.ToString(AddInfo["ProductID"]).Length == 0 ||
						AddInfo["VersionFromIncluding"] == null ||
						Convert.ToString(AddInfo["VersionFromIncluding"]).Length == 0 ||
						AddInfo["VersionUptoExcluding"] == null ||
						Convert.ToString(AddInfo["VersionUptoExcluding"]).Length == 0 ||
						AddInfo["SecretKey"] == null ||
						Convert.ToString(AddInfo["SecretKey"]).Length < MIN_SECRET_KEY_LENGTH ||
						AddInfo["CryptoKey"] == null ||
						Convert.ToString(AddInfo["CryptoKey"]).Length == 0 ||
						AddInfo["CryptoIV"] == null ||
						Convert.ToString(AddInfo["CryptoIV"]).Length == 0
						)
				{
					throw (new ArgumentException());
				}
				
				// Compute Plain
				StringBuilder	Plain = new StringBuilder(string.Empty);
				
				// ProductID and SecretKey enter only the hash, not the plain text, so the verifier
				// must supply the same values to reproduce it.
				string PlainKeyMd5 =
					Convert.ToString(AddInfo["ProductID"]) +
					Convert.ToString(AddInfo["VersionFromIncluding"]) +
					Convert.ToString(AddInfo["VersionUptoExcluding"]) +
					Convert.ToString(AddInfo["SecretKey"]);
				string PlainKeyMd5Base64 = CCryptoProviderSymmetric.ComputeMD5HashBase64(PlainKeyMd5);

				// The random GUID makes each generated key text different even for identical
				// inputs.
				Plain.Append(Guid.NewGuid().ToString());			// random fraction
				Plain.Append(LIC_KEY_DELIMITER);
				
				Plain.Append(Convert.ToString(AddInfo["VersionFromIncluding"]));
				Plain.Append(LIC_KEY_DELIMITER);
				Plain.Append(Convert.ToString(AddInfo["VersionUptoExcluding"]));
				Plain.Append(LIC_KEY_DELIMITER);

				Plain.Append(PlainKeyMd5Base64);
			
				// Compute Ciphertext
				CCryptoProviderSymmetric	Crypto = new CCryptoProviderSymmetric(
					CCryptoProviderSymmetric.ALGORITHM.RIJNDAEL,
					Convert.ToString(AddInfo["CryptoKey"]),
					Convert.ToString(AddInfo["CryptoIV"])
					);

				string	Ciphertext = Crypto.EncryptBase64(Plain.ToString());
				
				return Ciphertext;
			}
			catch
			{
				throw;
			}
		}

		public override string GenerateFileBasedKey(string FileName, Hashtable AddInfo)
		{
			try
			{
				// The key is written to the file and also returned to the caller.
				string	KeyBase64 = GenerateKey(AddInfo);
				
				WriteFileBasedKey(FileName, KeyBase64);
				
				return KeyBase64;
			}
			catch
			{
				throw;
			}
		}

		public override bool VerifyKey(string KeyBase64, Hashtable AddInfo)
		{
			try
			{
				bool	IValid = true;

				// Check Input
				if (
					KeyBase64 == null ||
					KeyBase64 == string.Empty ||
					AddInfo["Version"] == null ||
					Convert.ToString(AddInfo["Version"]).Length == 0 ||
					AddInfo["ProductID"] == null ||
					Convert.ToString(AddInfo["ProductID"]).Length == 0 ||
					AddInfo["SecretKey"] == null ||
					Convert.ToString(AddInfo["SecretKey"]).Length < MIN_SECRET_KEY_LENGTH ||
					AddInfo["CryptoKey"] == null ||
					Convert.ToString(AddInfo["CryptoKey"]).Length == 0 ||
					AddInfo["CryptoIV"] == null ||
					Convert.ToString(AddInfo["CryptoIV"]).Length == 0
					)
				{
					IValid = false;
				}
				else
				{
					// Decrypt
					CCryptoProviderSymmetric	Crypto = new CCryptoProviderSymmetric(
						CCryptoProviderSymmetric.ALGORITHM.RIJNDAEL,
						Convert.ToString(AddInfo["CryptoKey"]),
						Convert.ToString(AddInfo["CryptoIV"])
						);
						
					string	Decryptext = Crypto.DecryptBase64(KeyBase64);
				
					// Value Items
					string[] PlainKeyItem = Decryptext.Split(LIC_KEY_DELIMITER);
					// A version string containing '#' changes the part count, so a key built from
					// it fails this check.
					if (PlainKeyItem == null || PlainKeyItem.Length != 4)
					{
						IValid = false;
					}
				
					if (IValid)
					{
						IValid = CUtilityRegEx.IsGuid(PlainKeyItem[0]);
					}

					if (IValid)
					{
						// The caller's Version is checked against the From and UpTo stored inside
						// the key.
						IValid = CLicKey.ValidateVersionRange(Convert.ToString(AddInfo["Version"]), PlainKeyItem[1], PlainKeyItem[2]);
					}

					// Hash
					if (IValid)
					{
						// Recomputed from the decrypted range plus the caller's ProductID and
						// SecretKey; a different product, a different secret or an altered range
						// gives a different hash.
						string PlainKeyMd5 =
							Convert.ToString(AddInfo["ProductID"]) +
							PlainKeyItem[1] +
							PlainKeyItem[2] +
							Convert.ToString(AddInfo["SecretKey"]);
						string PlainKeyMd5Base64 = CCryptoProviderSymmetric.ComputeMD5HashBase64(PlainKeyMd5);
						
						if (PlainKeyMd5Base64 != PlainKeyItem[3])
						{
							IValid = false;
						}
					}
				}
				
				return IValid;
			}
			catch
			{
				// Any exception, e.g. from decryption or a null AddInfo, becomes false instead of
				// propagating.
				return false;
			}
		}

		public override bool VerifyFileBasedKey(string FileName, Hashtable AddInfo)
		{
			try
			{
				string	KeyBase64 = ReadFileBasedKey(FileName);

				return VerifyKey(KeyBase64, AddInfo);

			}
			catch
			{
				// A missing or unreadable key file also yields false.
				return false;
			}
		}
	}
}
