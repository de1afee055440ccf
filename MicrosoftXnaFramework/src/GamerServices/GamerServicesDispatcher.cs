/*
 * Storage selection completes at once. The begin call builds an already-finished result and runs
 * the callback on the calling thread before returning. The end call hands back one shared storage
 * device whatever result is passed in.
 */
namespace Microsoft.Xna.Framework.GamerServices;
using System;
using System.Threading;

internal sealed class DoneResult : IAsyncResult
{
	public object AsyncState { get; }
	/// <summary>
	/// Created already signaled, so waiting on it returns immediately.
	/// </summary>
	public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
	public bool CompletedSynchronously => true;
	public bool IsCompleted => true;
	public DoneResult(object state) { AsyncState = state; }
}

public static class Guide
{
	public static bool IsVisible => false;
	public static bool IsTrialMode => false;

	static readonly Storage.StorageDevice _device = new();

	public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
	{
		var result = new DoneResult(state);
		// The callback runs before the result is returned, so code in it cannot rely on the caller
		// having stored that result yet.
		callback?.Invoke(result);
		return result;
	}

	public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state) => BeginShowStorageDeviceSelector(PlayerIndex.One, callback, state);

	public static Storage.StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) => _device;
}
