/*
 * Button feedback styles: color, scale, neither, or both together.
 */
namespace Types
{
	public enum ButtonEffectType
	{
		Color,
		Scale,
		None,
		Both
	}
}
