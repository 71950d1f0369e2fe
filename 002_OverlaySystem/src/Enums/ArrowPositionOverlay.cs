/*
 * Names where the bubble's tail sits along its edge; None is used for centred overlays.
 */
namespace OverlaySystem.Enums
{
	public enum ArrowPositionOverlay
    {
        Left,
        Middle, 
        Right,
        None
    }
}
