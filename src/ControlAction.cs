/// <summary>
/// Player inputs: crouch, four jump directions, or none.
/// </summary>
public enum ControlAction {
	Crouch,
	JumpLeft,
	JumpRight,
	JumpBackLeft,
	JumpBackRight,
	None
}
