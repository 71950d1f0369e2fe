/*
 * Says whether the bubble sits below or above its target; None is used when centred.
 */
namespace OverlaySystem.Enums
{
	public enum BodyPosition
    {
        Bottom,
        Upper,
        None
    }
}
