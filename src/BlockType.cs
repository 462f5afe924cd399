/// <summary>
/// Three block kinds: walkable, not walkable, or deadly.
/// </summary>
public enum BlockType {
	Walkable,
	NonWalkable,
	Deadly
}
