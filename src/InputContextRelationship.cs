/*
 * How one input context relates to another: no relation, overrides it, or is overridden by it.
 */
using UnityEngine;

public enum InputContextRelationship
{
	None,
	Overrides,
	OverridedBy
}
