/*
 * Serializable kerning entry: adjustment amount for the character pair c0, c1.
 */
using System;

[Serializable]
public class tk2dFontKerning
{
	public int c0, c1;
	public float amount;
}
