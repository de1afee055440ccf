/*
 * Declares difficulty levels, race camera views and controller sensitivities as shared enums.
 */
namespace Microsoft.Xna.Framework.GamerServices;

public enum GameDifficulty { Easy, Normal, Hard }
public enum RacingCameraAngle { Back, Front, Inside }
public enum ControllerSensitivity { Low, Medium, High }
