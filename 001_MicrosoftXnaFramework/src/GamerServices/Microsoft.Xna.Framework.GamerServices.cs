/*
 * Declares difficulty levels and race camera views as shared enums.
 */
namespace Microsoft.Xna.Framework.GamerServices;

public enum GameDifficulty { Easy, Normal, Hard }
public enum RacingCameraAngle { Back, Front, Inside }
