/*
 * Declares the touch point states, from Invalid through Moved.
 */
namespace Microsoft.Xna.Framework.Input;

public enum TouchLocationState { Invalid, Released, Pressed, Moved }
