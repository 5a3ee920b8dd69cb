/// <summary>
/// A level is always exactly one of playing, paused, or transitioning.
/// </summary>
public enum LevelState { Play, Pause, Transition }
