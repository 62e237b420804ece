/*
 * Marks a respawn point: entering its trigger while it is not the current checkpoint updates the
 * score, registers it with the game manager, respawns other players at it, resets drop counters
 * and plays its effects. Each checkpoint listens to GameManager.OnCheckPointEnter and sets its
 * animator's Check bool true only when it is the current one. Initialize must run first; in
 * infinite mode it deactivates the object and returns before checkID is hashed.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	[SerializeField]
	private bool deadSinceLastCheckPointValue;
	[SerializeField]
	private ParticleSystem[] FXs;
	[SerializeField]
	private Animator animator;
	public bool switchStat;

	public LevelSpeedChanger levelSpeedChanger;

	[HideInInspector]
	public Transform trsf;

	[HideInInspector]
	public int phase;
	[HideInInspector]
	public int phaseStat;

	private int checkID;

	public void Initialize()
	{
		trsf = transform;

		if(MainManager.instance.infiniteModeEnabled)
		{
			gameObject.SetActive(false);

			return;
		}

		checkID = Animator.StringToHash("Check");
	}

	private void OnEnable()
	{
		GameManager.OnCheckPointEnter += OnCheckPointEnter;
		// Syncs the animator when enabled, since an event raised while disabled was missed; not
		// before Initialize, which sets checkID.
		if (trsf != null) OnCheckPointEnter();
	}

	private void OnDisable()
	{
		GameManager.OnCheckPointEnter -= OnCheckPointEnter;
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		GameManager gameManager = GameManager.instance;
		ScoreManager scoreManager = gameManager.scoreManager;
		
		// Re-entering the checkpoint that is already current does nothing.
		if(gameManager.currentCheckPoint != this)
		{
			// The score manager is told before the game manager switches the current checkpoint.
			scoreManager.EnterCheckPoint(deadSinceLastCheckPointValue);
			gameManager.EnterCheckPoint(this);
			
			gameManager.playersManager.StartRespawnOtherPlayersCoroutine(trsf.position);
			gameManager.dropManager.ResetDeathCountAndShieldAmount();

			for(int i = 0; i < FXs.Length; i++)
			{
				// Play(false) starts only each listed system, not its child systems.
				FXs[i].Play(false);
			}
		}
	}

	private void OnCheckPointEnter()
	{
		// Every checkpoint reacts to the same event, so only the current one ends with Check true;
		// SetBool is called only when the value differs.
		if(GameManager.instance.currentCheckPoint != this)
		{
			if(animator.GetBool(checkID))
			{
				animator.SetBool(checkID, false);
			}
		}
		else
		{
			if(!animator.GetBool(checkID))
			{
				animator.SetBool(checkID, true);
			}
		}
	}
}
