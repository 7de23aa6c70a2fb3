/*
 * Bit flags for flipping and 90-degree rotation, set in bits 24 to 26.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
	None    = 0x00000000,
	FlipX   = 0x01000000,
	FlipY   = 0x02000000,
	Rot90   = 0x04000000,
};
