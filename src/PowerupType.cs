/// <summary>
/// none comes first: GameController's lastDrop starts at none, and a spec of type none drops nothing.
/// </summary>
public enum PowerupType {none, shoot, life, multiBall, superBall, cancel, sticky}
