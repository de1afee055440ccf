/*
 * Fixed player preferences: every property returns a constant, so games see the same choices.
 * These are buttons off, rear camera, medium sensitivity and normal difficulty. Only this assembly
 * can construct it.
 */
namespace Microsoft.Xna.Framework.GamerServices;

public class GameDefaults
{
	internal GameDefaults() { }

	public bool AccelerateWithButtons => false;
	public bool BrakeWithButtons => false;
	public RacingCameraAngle RacingCameraAngle => RacingCameraAngle.Back;
	public bool AutoAim => false;
	public bool AutoCenter => false;
	public bool InvertYAxis => false;
	public bool ManualTransmission => false;
	public bool MoveWithRightThumbStick => false;
	public ControllerSensitivity ControllerSensitivity => ControllerSensitivity.Medium;
	public GameDifficulty GameDifficulty => GameDifficulty.Normal;
}
