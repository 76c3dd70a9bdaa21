/*
 * Wraps the C runtime's _controlfp; MaskFpuEmInvalid sets the invalid-operation exception mask
 * bit, leaving other control bits unchanged.
 */
using System.Runtime.InteropServices;
namespace Planet.Utility.DllImport
{
	public class CControlFP
	{
		public const int _MCW_EM = 0x0008001f;

		//constant
		public const int _EM_INVALID = 0x00000010;

		[DllImport("msvcrt.dll",EntryPoint="_controlfp")]
		public static extern int _controlfp(
			int New,
			int Mask	//_MCW_EM
			);

		public static void MaskFpuEmInvalid()
		{
			_controlfp(_MCW_EM, _EM_INVALID);
		}
	}
}
