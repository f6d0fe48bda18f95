/*
 * An empty Unity PropertyAttribute, usable as a marker on serialized fields.
 */
using UnityEngine;

namespace Utilities.Attributes
{
	public class LevelObjectGroupAttribute : PropertyAttribute {}
}
