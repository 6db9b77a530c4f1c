/*
 * How an element animation runs: Default plays the tween, Instant jumps to the end state.
 */
public enum UIAnimationMode
{
    Default,
    Instant
}
