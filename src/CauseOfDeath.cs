/// <summary>
/// How a death happened: the default case, or water.
/// </summary>
public enum CauseOfDeath {
	Default, Water
}
