/*
 * Command-line demo that takes an INI file path and a version string. It adds one to a Runs
 * counter under [Example] in that file and writes the file back. It then builds a product-version
 * license key for versions 1.0 up to 2.0 from a table of named entries. Finally it prints whether
 * that same key is accepted for the given version.
 */
using System;
using System.Collections;
using Planet.Utility.Ini;
using Planet.Utility.Security;

namespace Planet.Utility.Example
{
	public class Program
	{
		private const string PRODUCT_ID = "Planet.Utility.Example";
		private const string SECRET_KEY = "the example's own secret, 20 characters or more";

		public static int Main(string[] Args)
		{
			if (Args.Length != 2)
			{
				Console.WriteLine("usage: dotnet run --project example -- FILE VERSION");
				return 1;
			}

			CIni Ini = new CIni(Args[0]);
			Console.WriteLine(Ini.ToString());

			int Runs = 0;
			if (Ini.IsKey("Example", "Runs"))
			{
				// Runs stays 0 when the key is absent; otherwise it is the stored number plus one,
				// so Runs=4 becomes 5.
				Runs = Convert.ToInt32(Ini.GetValue("Example", "Runs", 0, true)) + 1;
			}
			Ini.SetValue("Example", "Runs", Convert.ToString(Runs), false);
			Ini.Write();
			Console.WriteLine("[Example] Runs=" + Runs + " written to " + Ini.FileName);

			CCryptoProviderSymmetric Crypto = new CCryptoProviderSymmetric(CCryptoProviderSymmetric.ALGORITHM.RIJNDAEL, null, null);
			Hashtable AddInfo = new Hashtable();
			AddInfo["ProductID"] = PRODUCT_ID;
			AddInfo["VersionFromIncluding"] = "1.0";
			AddInfo["VersionUptoExcluding"] = "2.0";
			AddInfo["SecretKey"] = SECRET_KEY;
			// Key and vector are new on every run, so the printed license key differs each time;
			// it can only be checked against this same table within this run.
			AddInfo["CryptoKey"] = Crypto.GenerateKey();
			AddInfo["CryptoIV"] = Crypto.GenerateVector();
			AddInfo["Version"] = Args[1];

			CLicKey LicKey = CLicKeyFactory.CreateLicKey(CLicKeyFactory.LIC_KEY_TYPE.PRODUCT_VERSION);
			string Key = LicKey.GenerateKey(AddInfo);
			Console.WriteLine("key for versions 1.0 up to 2.0: " + Key);
			Console.WriteLine("accepted for version " + Args[1] + ": " + LicKey.VerifyKey(Key, AddInfo));
			return 0;
		}
	}
}
