/*
 * xUnit tests for symmetric encryption, MD5 hashing, license keys and version or GUID checks.
 * Encryption is round-tripped for each algorithm and with the static key generators. A
 * product-version key is generated from a table of named entries and then verified after changing
 * one entry at a time. File-based keys are written, read back, corrupted and looked for under a
 * missing name. Version-range and pattern checks cover bounds, wildcards and part limits.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Planet.Utility.Security;
using Xunit;

namespace Planet.Utility.Tests
{
	public class SecurityTests
	{
		private const string PRODUCT = "Planet.Test";
		private const string SECRET = "a secret of twenty or more characters";

		/// <summary>
		/// Builds the table that GenerateKey and VerifyKey read by name. The range is 1.0 inclusive
		/// to 2.0 exclusive, and each call draws a fresh crypto key and vector.
		/// </summary>
		private static Hashtable KeyInfo(string Version)
		{
			CCryptoProviderSymmetric Crypto = new CCryptoProviderSymmetric(CCryptoProviderSymmetric.ALGORITHM.RIJNDAEL, null, null);
			Hashtable AddInfo = new Hashtable();
			AddInfo["ProductID"] = PRODUCT;
			AddInfo["VersionFromIncluding"] = "1.0";
			AddInfo["VersionUptoExcluding"] = "2.0";
			AddInfo["SecretKey"] = SECRET;
			AddInfo["CryptoKey"] = Crypto.GenerateKey();
			AddInfo["CryptoIV"] = Crypto.GenerateVector();
			AddInfo["Version"] = Version;
			return AddInfo;
		}

		[Theory]
		[InlineData(CCryptoProviderSymmetric.ALGORITHM.RIJNDAEL)]
		[InlineData(CCryptoProviderSymmetric.ALGORITHM.RC2)]
		[InlineData(CCryptoProviderSymmetric.ALGORITHM.TRIPLE_DES)]
		[InlineData(CCryptoProviderSymmetric.ALGORITHM.DES)]
		public void EncryptsAndDecryptsText(CCryptoProviderSymmetric.ALGORITHM Algorithm)
		{
			// The first instance only supplies a key and vector; the second is built from them and
			// does the work.
			CCryptoProviderSymmetric Generator = new CCryptoProviderSymmetric(Algorithm, null, null);
			CCryptoProviderSymmetric Crypto = new CCryptoProviderSymmetric(Algorithm, Generator.GenerateKey(), Generator.GenerateVector());

			// Non-ASCII text checks that characters survive the round trip intact.
			string Ciphertext = Crypto.EncryptBase64("Gr\u00fc\u00dfe, plain text");
			Assert.NotEqual("Gr\u00fc\u00dfe, plain text", Ciphertext);
			Assert.Equal("Gr\u00fc\u00dfe, plain text", Crypto.DecryptBase64(Ciphertext));
		}

		[Fact]
		public void EncryptsWithTheStaticGeneratorsAndTheDefaultAlgorithm()
		{
			// The two-argument constructor picks the default algorithm, with key and vector made
			// by the static generators from a new Aes instance.
			CCryptoProviderSymmetric Crypto = new CCryptoProviderSymmetric(
				CCryptoProviderSymmetric.GenerateKey(Aes.Create()), CCryptoProviderSymmetric.GenerateVector(Aes.Create()));

			Assert.Equal("text", Crypto.DecryptBase64(Crypto.EncryptBase64("text")));
			// Empty plaintext yields an empty string, not an encrypted block.
			Assert.Equal("", Crypto.EncryptBase64(""));
		}

		[Fact]
		public void HashesTextWithMd5()
		{
			Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", CCryptoProviderSymmetric.ComputeMD5HashBase64("abc"));
			// ComputeMD5Hash returns the raw digest as one character per byte, so its Latin-1
			// bytes equal the decoded Base64 form.
			Assert.Equal(Convert.FromBase64String("kAFQmDzST7DWlj99KOF/cg=="), Encoding.Latin1.GetBytes(CCryptoProviderSymmetric.ComputeMD5Hash("abc")));
			Assert.NotEqual(CCryptoProviderSymmetric.ComputeMD5Hash("abc"), CCryptoProviderSymmetric.ComputeMD5Hash("abd"));
		}

		[Fact]
		public void MakesAndChecksAProductVersionKey()
		{
			CLicKey LicKey = CLicKeyFactory.CreateLicKey(CLicKeyFactory.LIC_KEY_TYPE.PRODUCT_VERSION);
			Hashtable AddInfo = KeyInfo("1.5");
			string Key = LicKey.GenerateKey(AddInfo);

			Assert.True(LicKey.VerifyKey(Key, AddInfo));
			// 2.0 is the excluded upper bound and fails, while 1.0 is the included lower bound and
			// passes.
			AddInfo["Version"] = "2.0";
			Assert.False(LicKey.VerifyKey(Key, AddInfo));
			AddInfo["Version"] = "1.0";
			Assert.True(LicKey.VerifyKey(Key, AddInfo));

			// A changed product ID or secret rejects the key, so both take part in it.
			AddInfo["ProductID"] = "Another.Product";
			Assert.False(LicKey.VerifyKey(Key, AddInfo));
			AddInfo["ProductID"] = PRODUCT;
			AddInfo["SecretKey"] = SECRET + " but another";
			Assert.False(LicKey.VerifyKey(Key, AddInfo));
		}

		[Fact]
		public void RefusesASecretUnderTwentyCharacters()
		{
			CLicKey LicKey = CLicKeyFactory.CreateLicKey(CLicKeyFactory.LIC_KEY_TYPE.PRODUCT_VERSION);
			Hashtable AddInfo = KeyInfo("1.5");
			// This secret is 19 characters, one short of the minimum, so GenerateKey throws before
			// producing a key.
			AddInfo["SecretKey"] = "nineteen characters";

			Assert.Throws<ArgumentException>(() => LicKey.GenerateKey(AddInfo));
		}

		[Fact]
		public void MakesAndChecksAFileBasedKey()
		{
			CLicKey LicKey = CLicKeyFactory.CreateLicKey(CLicKeyFactory.LIC_KEY_TYPE.PRODUCT_VERSION);
			Hashtable AddInfo = KeyInfo("1.9.9");
			string FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".key");

			// The key is written to the file and returned, and reading the file gives the same
			// text.
			string Key = LicKey.GenerateFileBasedKey(FileName, AddInfo);
			Assert.Equal(Key, LicKey.ReadFileBasedKey(FileName));
			Assert.True(LicKey.VerifyFileBasedKey(FileName, AddInfo));

			// Dropping the first four characters makes the stored key fail, and a missing file
			// gives false instead of an exception.
			LicKey.WriteFileBasedKey(FileName, Key.Substring(4));
			Assert.False(LicKey.VerifyFileBasedKey(FileName, AddInfo));
			Assert.False(LicKey.VerifyFileBasedKey(FileName + ".missing", AddInfo));
		}

		[Fact]
		public void ChecksVersionsAndGuids()
		{
			Assert.True(CLicKey.ValidateVersionRange("1.0", "1.0", "2.0"));
			// A third part up to 65535 stays within the range; "1.*" is accepted as a lower bound,
			// while a bare "1" or "*" is refused.
			Assert.True(CLicKey.ValidateVersionRange("1.9.65535", "1.0", "2.0"));
			Assert.False(CLicKey.ValidateVersionRange("2.0", "1.0", "2.0"));
			Assert.False(CLicKey.ValidateVersionRange("0.9", "1.0", "2.0"));
			Assert.True(CLicKey.ValidateVersionRange("3.7", "1.*", "4"));
			Assert.False(CLicKey.ValidateVersionRange("1", "1.0", "2.0"));
			Assert.False(CLicKey.ValidateVersionRange("*", "1.0", "2.0"));

			// A wildcard is allowed only as the last part, with at most four parts, each no larger
			// than 65535.
			Assert.True(CUtilityRegEx.IsVersion("1.2.3.*"));
			Assert.False(CUtilityRegEx.IsVersion("1.*.3"));
			Assert.False(CUtilityRegEx.IsVersion("1.2.3.4.5"));
			Assert.False(CUtilityRegEx.IsVersion("1.65536"));

			Assert.True(CUtilityRegEx.IsGuid(Guid.NewGuid().ToString()));
			Assert.False(CUtilityRegEx.IsGuid("not-a-guid"));
		}
	}
}
