/*
 * The handler type of the game's events; the argument carries what changed.
 */
public delegate void GameEventDelegate<T>(T args);
