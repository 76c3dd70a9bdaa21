/*
 * Stand-in for msvcrt.dll, the Windows C runtime, which this machine lacks: only _controlfp,
 * the one function that src/DllImport/CControlFP.cs calls. stubs/msvcrt/msvcrt.targets builds it
 * as libmsvcrt.dll.so, a name the runtime probes for "msvcrt.dll", beside each program that loads
 * the library. It works on this machine's FPU through <fenv.h>: the control word's exception-mask
 * bits are read from and applied to the exceptions that trap; a set bit is a masked exception.
 * Where the hardware can't trap, every exception reads back masked.
 */
#define _GNU_SOURCE
#include <fenv.h>

static const struct
{
	int MaskBit;
	int Exception;
} EXCEPTIONS[] =
{
	{ 0x10, FE_INVALID },		/* _EM_INVALID */
	{ 0x08, FE_DIVBYZERO },		/* _EM_ZERODIVIDE */
	{ 0x04, FE_OVERFLOW },		/* _EM_OVERFLOW */
	{ 0x02, FE_UNDERFLOW },		/* _EM_UNDERFLOW */
	{ 0x01, FE_INEXACT }		/* _EM_INEXACT */
};
#define COUNT_EXCEPTIONS (sizeof(EXCEPTIONS) / sizeof(EXCEPTIONS[0]))

static int ReadControlWord(void)
{
	int Trapping = fegetexcept();
	int Word = 0;

	for (unsigned i = 0; i < COUNT_EXCEPTIONS; i++)
	{
		if (!(Trapping & EXCEPTIONS[i].Exception))
		{
			Word |= EXCEPTIONS[i].MaskBit;
		}
	}
	return Word;
}

int _controlfp(int New, int Mask)
{
	int Word = (ReadControlWord() & ~Mask) | (New & Mask);

	for (unsigned i = 0; i < COUNT_EXCEPTIONS; i++)
	{
		if (Mask & EXCEPTIONS[i].MaskBit)
		{
			if (Word & EXCEPTIONS[i].MaskBit)
			{
				fedisableexcept(EXCEPTIONS[i].Exception);
			}
			else
			{
				feenableexcept(EXCEPTIONS[i].Exception);
			}
		}
	}
	return ReadControlWord();
}
