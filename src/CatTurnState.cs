/// <summary>
/// Four values a cat's turn can be in: polling input, moving, attacking, or idle.
/// </summary>
public enum CatTurnState { PollInput, Moving, Attacking, Idle }
