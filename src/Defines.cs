/*
 * Shared grid sizes: the fluid texture is 160 by 90, and the field is two cells larger each way,
 * 162 by 92.
 */
using UnityEngine;

public class Defines
{
	public static int[] fluidTextureSize = {160, 90};
	public static int[] fluidFieldSize = {fluidTextureSize[0] + 2, fluidTextureSize[1] + 2};
}
