/*
 * Tilt readings come from the PC input layer on each call, and the accelerometer is always
 * reported as connected.
 */
namespace Microsoft.Xna.Framework.Input;
using PcPort;

public struct AccelerometerState(Vector3 a, bool connected)
{
	private Vector3 _a = a;
	private bool _connected = connected;
	public Vector3 Acceleration => _a;
	public bool IsConnected => _connected;
}

public static class Accelerometer
{
	public static AccelerometerState GetState() => new(PcInput.Accel(), true);
}
