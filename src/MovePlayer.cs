/*
 * Drives the player character on the block grid. Start places it on the generator's last path
 * block and runs Play. Each frame, Play checks for death, reads one ControlAction and, when a jump
 * is allowed, turns it into a diagonal move: row +1 forward or row −1 back, column ±1. Input that
 * arrives during a jump is held in _nextAction and replayed on landing. Landing calls WalkOn and
 * raises the score to the highest row reached. Death hides the model, saves the high score and
 * opens game over 1.5 s later.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class MovePlayer : MonoBehaviour
{
	private bool _canJump;
	private LevelGenerator _generator;
	/// <summary>
	/// CurrentBlock is null while airborne, so ShouldDie skips the block check mid-jump, and the
	/// threats' row checks skip too.
	/// </summary>
	[HideInInspector] public LevelBlock CurrentBlock;
	private Animator _animator;
	private Renderer _renderer;
	public Vector3 _positionOffset;
	public float JumpSpeed;
	public Transform BloodPrefab;
	public Transform WaterPrefab;
	public Transform JumpParticlePrefab;
	public bool IsGodMode;

	[HideInInspector]
	public bool _isDead;
	/// <summary>
	/// Holds one buffered action; a newer input replaces an older one.
	/// </summary>
	private ControlAction _nextAction = ControlAction.None;
	private bool _canRegisterNextAction;
	private UIManager _uiManager;
	private AudioSource _audio;

	[Header("Sounds")]
	public AudioClip Jump;
	public AudioClip Splash;
	public AudioClip Death;

	void Awake()
	{
		_canJump = true;
		_generator = GameObject.FindGameObjectWithTag("Generator").GetComponent<LevelGenerator>();
		_animator = GetComponent<Animator>();
		_audio = GetComponent<AudioSource>();
		_renderer = gameObject.GetComponentInChildren<Renderer>();
		_uiManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
	}

	void Start()
	{
		CurrentBlock = _generator.LastBlockOnPath;
		transform.position = CurrentBlock.transform.position + _positionOffset;
		StartCoroutine(Play());
	}

	IEnumerator Play()
	{
		while (true)
		{
			CauseOfDeath? cause = ShouldDie();
			if (cause != null)
				Die(cause.Value);
			if (_isDead)
				yield break;

			ControlAction action = Controls.ReadControls();

			///This allows a more fluid control, hence a better game
			if (!_canJump && _canRegisterNextAction && action != ControlAction.None)
			{
				_nextAction = action;
			}

			if (_canJump)
			{
				///Stores and replays an action if the user pressed it before the player could actually jump
				if (action == ControlAction.None && _nextAction != ControlAction.None)
				{
					action = _nextAction;
					_nextAction = ControlAction.None;
				}

				// The crouch pose lasts only while this frame's action is Crouch.
				_animator.SetBool("Crouch", action == ControlAction.Crouch);

				LevelBlock targetBlock = null;
				float yRotation = 0;

				switch (action)
				{
					case ControlAction.JumpLeft:
						targetBlock = _generator.GetBlockAtIndex(CurrentBlock.RowIndex + 1, CurrentBlock.ColIndex - 1);
						yRotation = -90;
						break;
					case ControlAction.JumpRight:
						targetBlock = _generator.GetBlockAtIndex(CurrentBlock.RowIndex + 1, CurrentBlock.ColIndex + 1);
						yRotation = 0;
						break;
					case ControlAction.JumpBackLeft:
						targetBlock = _generator.GetBlockAtIndex(CurrentBlock.RowIndex - 1, CurrentBlock.ColIndex - 1);
						yRotation = 180;
						break;
					case ControlAction.JumpBackRight:
						targetBlock = _generator.GetBlockAtIndex(CurrentBlock.RowIndex - 1, CurrentBlock.ColIndex + 1);
						yRotation = 90;
						break;
					case ControlAction.Crouch:
					case ControlAction.None:
						break;
				}

				// If no block comes back for the index, the input is dropped and _canJump stays
				// true.
				if (targetBlock != null)
				{
					// The rotation is applied before the walkability test, so the character faces
					// the attempted direction even when it cannot go there.
					transform.rotation = Quaternion.AngleAxis(yRotation, Vector3.up);
					if (CanGoOnBlock(targetBlock))
					{
						_canJump = false;
						StartCoroutine(JumpToBlock(targetBlock));
					}
					else
					{
						// A NonWalkable target gives a hop in place, and JumpVertically restores
						// _canJump at once.
						_canJump = false;
						StartCoroutine(JumpVertically());
					}
				}
			}
			yield return null;
		}
	}

	IEnumerator JumpToBlock(LevelBlock targetBlock)
	{
		_audio.PlayOneShot(Jump);
		StartCoroutine(SwitchAllowReadNextAction());
		CurrentBlock = null;
		Instantiate(JumpParticlePrefab, transform.position, Quaternion.identity);
		_animator.SetTrigger("Jump");

		Vector3 targetPos = targetBlock.transform.position + _positionOffset;

		while ((transform.position - targetPos).sqrMagnitude > 0.01)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPos, JumpSpeed * Time.deltaTime);
			yield return null;
		}

		transform.position = targetPos;
		CurrentBlock = targetBlock;
		targetBlock.WalkOn();
		// The score is the highest row reached: jumping back from row 8 to row 7 leaves it at 8.
		// No score is added after death.
		if (CurrentBlock.RowIndex > _uiManager.Score && !_isDead)
		{
			_uiManager.Score = CurrentBlock.RowIndex;
		}

		_canJump = true;
	}

	IEnumerator JumpVertically()
	{
		StartCoroutine(SwitchAllowReadNextAction());
		_animator.SetTrigger("Jump");
		_canJump = true;
		yield break;
	}

	private IEnumerator SwitchAllowReadNextAction()
	{
		_canRegisterNextAction = false;
		yield return new WaitForSeconds(0.1f);
		_canRegisterNextAction = true;
	}

	private bool CanGoOnBlock(LevelBlock targetBlock)
	{
		// Deadly blocks count as enterable, so the player lands on them and ShouldDie ends the run
		// on the next frame.
		if (targetBlock.BlockType != BlockType.NonWalkable)
		{
			return true;
		}
		return false;
	}

	private CauseOfDeath? ShouldDie()
	{
		if (CurrentBlock != null)
		{
			if (CurrentBlock.BlockType == BlockType.Deadly)
			{
				// A deadly water block gives the splash death; any other deadly block gives the
				// default one.
				return CurrentBlock is WaterLevelBlock ? CauseOfDeath.Water : CauseOfDeath.Default;
			}
		}
		// Dropping more than 15% of the screen height below the bottom edge kills the player. On a
		// 1080-px screen, that means y < −162.
		if (Camera.main.WorldToScreenPoint(transform.position).y < -Screen.height * 15 / 100)
		{
			return CauseOfDeath.Default;
		}
		return null;
	}

	public void Die(CauseOfDeath cause = CauseOfDeath.Default)
	{
		// Both god mode and an earlier death suppress the death sequence.
		if (!_isDead && !IsGodMode)
			StartCoroutine(DieCoroutine(cause));
    }

    private IEnumerator DieCoroutine(CauseOfDeath cause)
	{
		Debug.Log("Dead...");
		_isDead = true;
		GetComponentInChildren<Projector>().enabled = false;
		switch (cause)
		{
			case CauseOfDeath.Water:
				Instantiate(WaterPrefab, transform.position + _positionOffset, Quaternion.identity);
				_audio.PlayOneShot(Splash);
				break;
            // The default label shares the blood branch, so any other cause is shown as blood.
            default:
			case CauseOfDeath.Default:
				Instantiate(BloodPrefab, transform.position + _positionOffset, Quaternion.identity);
				_audio.PlayOneShot(Death);
				break;
        }

	    _renderer.enabled = false;
        
        PlayerPrefsManager.SaveHighScore(_uiManager.Score);
        // The score is sent on only when the stored high score now equals this run's score.
        if (PlayerPrefsManager.GetHighScore() == _uiManager.Score) {
            FacebookManager.Instance.UpdateHighScore();
        }
		
        yield return new WaitForSeconds(1.5f);
		_uiManager.GoToGameOver();
	}
}
