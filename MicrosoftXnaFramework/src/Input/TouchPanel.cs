/*
 * Touch state comes from the PC input layer, on a display fixed at 272 by 480.
 */
namespace Microsoft.Xna.Framework.Input;
using PcPort;

public static class TouchPanel
{
	public static TouchCollection GetState() => PcInput.Touches();
	public static int DisplayWidth => 272;
	public static int DisplayHeight => 480;
}
