/*
 * Maps a license key type to its implementation: PRODUCT_VERSION yields a CLicKey1 and any other
 * value yields null.
 */
namespace Planet.Utility.Security
{
	using Planet.Utility.Ini;
	
	public abstract class CLicKeyFactory
	{
		public enum LIC_KEY_TYPE : uint
		{
			PRODUCT_VERSION = 1
		}
		
		public static CLicKey CreateLicKey(LIC_KEY_TYPE LicKeyType)
		{
			try
			{
				CLicKey		LicKey = null;
			
				switch (LicKeyType)
				{
					case LIC_KEY_TYPE.PRODUCT_VERSION:
						LicKey = new CLicKey1();
						break;
				}
			
				return LicKey;
			}
			catch
			{
				throw;
			}
		}
	}
}
