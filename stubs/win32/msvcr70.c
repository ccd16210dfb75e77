/* Stand-in for msvcr70.dll: _controlfp keeps a floating-point control word and applies its
   rounding field with fesetround. */
#include <fenv.h>

#define _MCW_RC 0x00000300

static unsigned int control_word;

unsigned int _controlfp(unsigned int value, unsigned int mask)
{
	static const int rounding[] = { FE_TONEAREST, FE_DOWNWARD, FE_UPWARD, FE_TOWARDZERO };
	control_word = (control_word & ~mask) | (value & mask);
	fesetround(rounding[(control_word & _MCW_RC) >> 8]);
	return control_word;
}
