/*
 * The blend mode argument of the older SpriteBatch.Begin, mapped onto MonoGame's blend states.
 */
namespace Microsoft.Xna.Framework.Graphics;

public enum SpriteBlendMode { AlphaBlend }

public static class SpriteBatchBlendMode
{
    /// <summary>
    /// Begins a deferred batch drawn with alpha blending.
    /// </summary>
    public static void Begin(this SpriteBatch batch, SpriteBlendMode mode) => batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
}
