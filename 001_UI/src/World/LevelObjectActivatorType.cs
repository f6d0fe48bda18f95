/*
 * Enumerates level-object activator kinds, numbered implicitly from zero; the inline comments mark
 * every fifth index.
 */
namespace World
{
	public enum LevelObjectActivatorType
	{
		StartAnimation, //0
		Move, //1
		BreakGround,
		Fog,
		Hidden,
		AnimationSequence, //5
		RaiseGround,
		Drawbridge,
		Meteorite,
		Icon,
		BuildStation, //10
		FallingRock,
		DamWaterfall,
		BuildDecoration,
		DestroyObject,
		ResetId, //15
		DestroyCounterObject
	}
}
