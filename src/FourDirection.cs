/*
 * Compass directions in clockwise order North, East, South, West (0 to 3), with Length = 4.
 */
using UnityEngine;

public enum FourDirection
{
	North,
	East,
	South,
	West,
	Length
}
