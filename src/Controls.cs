/*
 * Turns touch and keyboard input into one ControlAction per call, and the static ListenToControls
 * flag can switch all of it off. Only a single touch below the top tenth of the screen is read.
 * Pressing or holding gives Crouch. Releasing after a drag longer than the DPI-scaled swipe
 * distance gives a back-jump toward the drag direction, and a short release jumps toward the
 * touched half of the screen. With no touches, arrow keys give forward jumps and Shift+arrow gives
 * back-jumps.
 */
using UnityEngine;

public class Controls
{

	private static Vector2 _touchStartPos;
	private static float _dpi = Screen.dpi > 0 ? Screen.dpi : 96;
	/// <summary>
	/// The swipe threshold is 6.5 px at 96 DPI and scales with the screen: at 480 DPI it is 6.5 × 5
	/// = 32.5 px. A screen that reports 0 DPI is treated as 96.
	/// </summary>
	private static float _minSwipeDistance = 6.5f * (_dpi / 96);
	public static bool ListenToControls = true;

	public static bool BackKey()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public static bool JumpLeft()
	{
		if (!ListenToControls) return false;
		return TouchesLeft() || Input.GetKeyDown(KeyCode.LeftArrow);
	}

	public static bool JumpRight()
	{
		if (!ListenToControls) return false;
		return TouchesRight() || Input.GetKeyDown(KeyCode.RightArrow);
	}

	public static bool JumpBackLeft()
	{
		return ListenToControls && Input.GetKeyDown(KeyCode.LeftArrow) && Input.GetKey(KeyCode.LeftShift);
	}

	public static bool JumpBackRight()
	{
		return ListenToControls && Input.GetKeyDown(KeyCode.RightArrow) && Input.GetKey(KeyCode.LeftShift);
	}

	public static bool TouchesLeft()
	{
		if (!ListenToControls) return false;
		if (Input.touchCount > 0)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.position.x < Camera.main.pixelRect.width / 2)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool TouchesRight()
	{
		if (!ListenToControls) return false;
		if (Input.touchCount > 0)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.position.x > Camera.main.pixelRect.width / 2)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static ControlAction ReadControls()
	{
		if (!ListenToControls) return ControlAction.None;
		if (Input.touchCount > 0)
		{
			// Two or more fingers give no action at all.
			if (Input.touchCount > 1) return ControlAction.None;
			Touch touch = Input.touches[0];
			// Touch y is counted from the bottom, so this ignores the top 10%. On a 1920-px-high
			// view, touches at y ≥ 1728 fall through to None.
			if (touch.position.y < Camera.main.pixelRect.height * 9 / 10)
			{
				switch(touch.phase)
				{
					case TouchPhase.Began:
					case TouchPhase.Stationary:
						// Stationary also rewrites the start point, so a swipe is measured from
						// where the finger last rested.
						_touchStartPos = touch.position;
						return ControlAction.Crouch;
					case TouchPhase.Ended:
						if (Vector3.Distance(_touchStartPos, touch.position) > _minSwipeDistance)
						{
							if (touch.position.x > _touchStartPos.x)
							{
								// The start point is cleared on every release, so the next gesture
								// does not reuse it.
								_touchStartPos = Vector2.zero;
								return ControlAction.JumpBackRight;
							}
							_touchStartPos = Vector2.zero;
							return ControlAction.JumpBackLeft;
						}
						_touchStartPos = Vector2.zero;
						if (touch.position.x > Camera.main.pixelRect.width / 2)
						{
							return ControlAction.JumpRight;
						}
						return ControlAction.JumpLeft;
					case TouchPhase.Moved:
                    case TouchPhase.Canceled:
                        return ControlAction.None;
				}
			}
		}
		else
		{
			// Keyboard: back-jumps first, since Shift+Left also fires JumpLeft.
			if (JumpBackLeft()) return ControlAction.JumpBackLeft;
			if (JumpBackRight()) return ControlAction.JumpBackRight;
			if (JumpLeft()) return ControlAction.JumpLeft;
			if (JumpRight()) return ControlAction.JumpRight;
		}
		return ControlAction.None;
	}
}
