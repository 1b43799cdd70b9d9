/*
 * Bit flags, one per unlock, so a single int holds any combination: Unlock01 | Unlock03 is 5, and
 * a test uses (value & flag) != 0.
 */
using System;

[Flags]
public enum UnlockList
{
	Unlock01 = 1 << 0,
	Unlock02 = 1 << 1,
	Unlock03 = 1 << 2,
	Unlock04 = 1 << 3,
	Unlock05 = 1 << 4,
	Unlock06 = 1 << 5,
	Unlock07 = 1 << 6,
	Unlock08 = 1 << 7,
	Unlock09 = 1 << 8,
	Unlock10 = 1 << 9,
	Unlock11 = 1 << 10,
	Unlock12 = 1 << 11,
	Unlock13 = 1 << 12,
	Unlock14 = 1 << 13,
	Unlock15 = 1 << 14,
	Unlock16 = 1 << 15,
	Unlock17 = 1 << 16,
	Unlock18 = 1 << 17,
	Unlock19 = 1 << 18,
	Unlock20 = 1 << 19,
	Unlock21 = 1 << 20,
	Unlock22 = 1 << 21,
	Unlock23 = 1 << 22,
	Unlock24 = 1 << 23,
	Unlock25 = 1 << 24,
	Unlock26 = 1 << 25,
	Unlock27 = 1 << 26,
	Unlock28 = 1 << 27,
	Unlock29 = 1 << 28,
	Unlock30 = 1 << 29,
	Unlock31 = 1 << 30,
	/// <summary>
	/// Shifting 1 by 31 sets the sign bit, so Unlock32 is negative, and an int with all 32 flags
	/// set equals -1.
	/// </summary>
	Unlock32 = 1 << 31  //-2147483648
}
