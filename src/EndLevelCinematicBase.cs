/*
 * Runs the end-of-level sequence as one coroutine chain: put players in cinematic mode, optionally
 * fade the global shader alpha, fly the alive ships into formation, run a subclass hook, then tell
 * the UI the level ended. GetPlayersParameters fills players and rigidBodys in matching order, and
 * GoToPositionCoroutine pairs them by index with endingPositions. Subclasses can override
 * CinematicEndCoroutine and GetPlayersParameters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndLevelCinematicBase : MonoBehaviour
{
	[SerializeField]
	protected AnimationCurve goToPositionCurve;
	[SerializeField]
	protected float goToPositionDuration;
	[SerializeField]
	protected Vector2 shipsCenterPosition;
	[SerializeField]
	protected float shipsDistances;
	
	[SerializeField]
	private bool fadeOutEnvironment;

	protected WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();
	
	protected List<Vector2> endingPositions;
	
	protected List<PlayerManager> players;
	protected List<Rigidbody2D> rigidBodys;
	protected int alivePlayersCount;

	private void Awake()
	{
		if(fadeOutEnvironment)
		{
			// Shader globals outlive the scene, so the alpha is reset to fully visible before any
			// fade.
			Shader.SetGlobalFloat("_GlobalAlphaMultiplier", 1f);
		}
	}

	public void PlayCinematic()
	{
		StartCoroutine(CinematicCoroutine());
	}

	protected virtual IEnumerator CinematicCoroutine()
	{
		yield return StartCoroutine(GameManager.instance.playersManager.SetCinematicStatCoroutine(true));

		if(fadeOutEnvironment)
		{
			// The fade runs alongside the rest; it isn't awaited.
			StartCoroutine(FadeOutEnvironmentCoroutine());
		}

		// Each step waits for the previous one to finish.
		yield return StartCoroutine(GoToPositionCoroutine());
		yield return StartCoroutine(CinematicEndCoroutine());
		yield return StartCoroutine(EndLevelCoroutine());
	}

	protected IEnumerator FadeOutEnvironmentCoroutine()
	{
		int globalAlphaMultiplier = Shader.PropertyToID("_GlobalAlphaMultiplier");
		// The fade takes 2 seconds of frame time.
		for(float value = 0f; value < 1f; value += Time.deltaTime / 2f)
		{
			Shader.SetGlobalFloat(globalAlphaMultiplier, 1f - value);
			yield return null;
		}
		Shader.SetGlobalFloat(globalAlphaMultiplier, 0f);
	}

	protected IEnumerator EndLevelCoroutine()
	{
		if(MainManager.instance.infiniteModeEnabled)
		{
			// Infinite mode adds a 2 second pause before the UI ends the level.
			yield return new WaitForSeconds(2f);
		}

		InGameUIManager.instance.EndLevel();
	}

	protected IEnumerator GoToPositionCoroutine()
	{
		InGameUIManager.instance.SetPlayersUIAlpha(0f, 1f);

		yield return new WaitForSeconds(1f);

		GetPlayersParameters();

		// With no alive players the ships aren't moved; the later steps of the chain still run.
		if(alivePlayersCount <= 0)
		{
			yield break;
		}

		List<Vector2> startingPositions = new List<Vector2>();
		endingPositions = new List<Vector2>();

		// Formation slots: one ship at the center, two left and right, three adds a top slot,
		// otherwise top, left, right and bottom. Example: center (0, 0) and distance 2 with three
		// ships gives (0, 2), (−2, 0), (2, 0).
		if(alivePlayersCount == 1)
		{
			endingPositions.Add(shipsCenterPosition);
		}
		else if(alivePlayersCount == 2)
		{
			endingPositions.Add(shipsCenterPosition + new Vector2(-shipsDistances, 0f));
			endingPositions.Add(shipsCenterPosition + new Vector2(shipsDistances, 0f));
		}
		else if(alivePlayersCount == 3)
		{
			endingPositions.Add(shipsCenterPosition + new Vector2(0f, shipsDistances));
			endingPositions.Add(shipsCenterPosition + new Vector2(-shipsDistances, 0f));
			endingPositions.Add(shipsCenterPosition + new Vector2(shipsDistances, 0f));
		}
		else
		{
			endingPositions.Add(shipsCenterPosition + new Vector2(0f, shipsDistances));
			endingPositions.Add(shipsCenterPosition + new Vector2(-shipsDistances, 0f));
			endingPositions.Add(shipsCenterPosition + new Vector2(shipsDistances, 0f));
			endingPositions.Add(shipsCenterPosition + new Vector2(0f, -shipsDistances));
		}

		for(int i = 0; i < alivePlayersCount; i++)
		{
			startingPositions.Add(rigidBodys[i].position);

			if(!players[i].switchStat)
			{
				// Players whose switchStat is false have their slot shifted by
				// LevelManager.layersDistance.
				endingPositions[i] += (Vector2)LevelManager.layersDistance;
			}
		}

		GameManager.instance.cameraManager.RecenterCameras(goToPositionDuration);
		float value = 0f;
		// The condition includes 1, so a step landing exactly on 1 is still moved.
		while(value <= 1f)
		{
			float progress = goToPositionCurve.Evaluate(value);

			for(int i = 0; i < alivePlayersCount; i++)
			{
				Vector2 position = Vector2.Lerp(startingPositions[i], endingPositions[i], progress);
				rigidBodys[i].MovePosition(position);
			}

			yield return waitFixedUpdate;
			value += Time.fixedDeltaTime / goToPositionDuration;
		}

		// A final move to the exact slot, after which the players' components are disabled.
		for(int i = 0; i < alivePlayersCount; i++)
		{
			rigidBodys[i].MovePosition(endingPositions[i]);

			players[i].EnableComponents(false, false);
		}
	}

	protected virtual IEnumerator CinematicEndCoroutine()
	{
		yield return null;
	}

	protected virtual void GetPlayersParameters()
	{
		int playersCount = MainManager.instance.playersCount;
		players = new List<PlayerManager>();
		rigidBodys = new List<Rigidbody2D>();
		for(int i = 0; i < playersCount; i++)
		{
			PlayerManager player = GameManager.instance.playersManager.players[i];

			// Only alive and ready players are kept, in playersManager order.
			if(player.IsAliveAndReady())
			{
				players.Add(player);
				rigidBodys.Add(player.playerShipController.rgdBody2D);
			}
		}
		alivePlayersCount = players.Count;
	}
}
