/*
 * Tracks per-player score, kills and deaths, a shared combo chain, and a pool of 50 collectable
 * score objects. Kill and death counts carry over from PlayersDatas. ActivateCollectableScore
 * spawns a pooled collectable worth score × chain, and that collectable later calls AddToScore,
 * which applies the difficulty multiplier. Each scoring event restarts a chain timer, and Update
 * resets the chain once the timer runs out. Checkpoints award a perfect bonus to players who did
 * not die, while a player death rolls back kills made since the last checkpoint and resets the
 * chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	private void Awake()
	{
		// Disabled at start so Update does not run before Initialize has built the arrays;
		// Initialize enables it again at the end.
		base.enabled = false;
	}

	private void OnEnable()
	{
		PlayersManager.OnDeath += this.OnPlayerDeath;
	}

	private void OnDisable()
	{
		PlayersManager.OnDeath -= this.OnPlayerDeath;
	}

	public void Initialize()
	{
		// Initialize reads InGameUIManager's player UIs and the players array, so both must
		// already exist.
		this.playersCount = MainManager.instance.playersCount;
		this.inGameUIScores = new InGameUIScore[this.playersCount];
		this.overClockUIs = new OverClockUI[this.playersCount];
		this.players = new PlayerManager[this.playersCount];
		for (int i = 0; i < this.playersCount; i++)
		{
			this.inGameUIScores[i] = InGameUIManager.instance.playerUIs[i].inGameUIScore;
			this.overClockUIs[i] = InGameUIManager.instance.playerUIs[i].overClockUI;
			this.players[i] = GameManager.instance.playersManager.players[i];
		}
		this.kills = new int[this.playersCount];
		this.killsSinceLastCheckPoint = new int[this.playersCount];
		this.scores = new long[this.playersCount];
		this.scoresSinceLastCheckPoint = new long[this.playersCount];
		this.deaths = new int[this.playersCount];
		for (int j = 0; j < this.playersCount; j++)
		{
			this.kills[j] = PlayersDatas.playerDatas[j].kills;
			this.scores[j] = PlayersDatas.playerDatas[j].score;
			this.deaths[j] = PlayersDatas.playerDatas[j].death;
		}
		for (int k = 0; k < this.playersCount; k++)
		{
			// Passing 0 with false makes each score display refresh without adding anything.
			this.inGameUIScores[k].UpdateScore(0L, false);
		}
		this.scoreMultiplier = this.GetScoreMultiplier();
		this.trsf = base.transform;
		this.chainMultiplicator = 1;
		this.timer = 0f;
		this.collectableScores = new List<CollectableScore>();
		// Every pooled collectable is created inactive, parented here and initialized once; the
		// pool never grows.
		for (int l = 0; l < this.poolSize; l++)
		{
			GameObject collectableObject = UnityEngine.Object.Instantiate<GameObject>(this.collectableScore.gameObject);
			collectableObject.name += l.ToString();
			collectableObject.SetActive(false);
			collectableObject.transform.SetParent(this.trsf);
			CollectableScore collectable = collectableObject.GetComponent<CollectableScore>();
			collectable.Initialize();
			this.collectableScores.Add(collectable);
		}
		base.enabled = true;
	}

	private void Update()
	{
		// While the timer is running, the chain holds; once it expires, the next Update drops the
		// chain back to 1.
		if (this.timer > 0f)
		{
			this.timer -= Time.deltaTime;
		}
		else
		{
			this.chainMultiplicator = 1;
		}
	}

	public void EnterCheckPoint(bool deadSinceLastCheckPointValue)
	{
		bool anyPerfectCheckPoint = false;
		for (int i = 0; i < this.playersCount; i++)
		{
			// A player with no death since the last checkpoint receives their score since then
			// again as an unmultiplied bonus; 400 points earned gives 400 more.
			if (!this.players[i].deadSinceLastCheckPoint)
			{
				this.AddToScoreBonus(this.scoresSinceLastCheckPoint[i], i);
				this.players[i].PlayPerfectFX();
				anyPerfectCheckPoint = true;
			}
			this.scoresSinceLastCheckPoint[i] = 0;
			this.killsSinceLastCheckPoint[i] = 0;
			// The per-checkpoint counters are zeroed for every player, and the death flag is set
			// to the caller's value rather than cleared.
			this.players[i].deadSinceLastCheckPoint = deadSinceLastCheckPointValue;
		}
		if (anyPerfectCheckPoint)
		{
			SoundPlayer.instance.PlaySound(this.perfectCheckPointSoundData);
		}
		else
		{
			SoundPlayer.instance.PlaySound(this.checkPointSoundData);
		}
	}

	public void AddToScore(long score, int playerIndex)
	{
		if (score == 0)
		{
			return;
		}
		// The difficulty multiplier is applied here; a score of 5 with a multiplier of 20 adds
		// 100.
		score *= this.scoreMultiplier;
		this.scores[playerIndex] += score;
		this.scoresSinceLastCheckPoint[playerIndex] += score;
		StatsManager.instance.AddToScoreCollected(score);
		this.inGameUIScores[playerIndex].UpdateScore(score, true);
		SoundPlayer.instance.PlaySound(this.addScoreSound);
		this.players[playerIndex].CollectableScoreRecup();
	}

	/// <summary>
	/// Unlike AddToScore, the bonus is neither multiplied nor added to scoresSinceLastCheckPoint,
	/// so it can never feed the next perfect bonus.
	/// </summary>
	public void AddToScoreBonus(long score, int playerIndex)
	{
		if (score == 0)
		{
			return;
		}
		this.scores[playerIndex] += score;
		StatsManager.instance.AddToScoreCollected(score);
		this.inGameUIScores[playerIndex].UpdateScoreBonus(score, true);
		SoundPlayer.instance.PlaySound(this.addScoreSound);
		this.players[playerIndex].CollectableScoreRecup();
	}

	public void RemoveToScore(long score, int playerIndex)
	{
		if (score == 0)
		{
			return;
		}
		this.scores[playerIndex] -= score;
		this.scoresSinceLastCheckPoint[playerIndex] -= score;
		StatsManager.instance.RemoveToScoreCollected(score);
		this.inGameUIScores[playerIndex].UpdateScore(score, true);
	}

	public void ActivateCollectableScore(Vector3 position, Owner _owner, int score, int overClockBonus, bool addToChainMultiplier, bool addToKills)
	{
		if (score > 0)
		{
			// Takes the first inactive pooled collectable. If all 50 are active, nothing spawns,
			// but the owner, chain and kill handling below still runs.
			for (int i = 0; i < this.poolSize; i++)
			{
				if (!this.collectableScores[i].gameObject.activeSelf)
				{
					this.collectableScores[i].trsf.position = position;
					// The current chain value is applied before it increments, so a score of 3 at
					// chain 4 becomes 12.
					this.collectableScores[i].score = score * this.chainMultiplicator;
					this.collectableScores[i].gameObject.SetActive(true);
					this.collectableScores[i].Enable();
					break;
				}
			}
		}
		if (_owner == Owner.none)
		{
			return;
		}
		// The Owner value is used directly as the player index, and Owner.none skips all
		// per-player handling.
		int playerIndex = (int)_owner;
		// Overclock is granted only when the chain is already above 1, so from the second chained
		// hit within the timer onward.
		if (overClockBonus > 0 && this.chainMultiplicator > 1)
		{
			this.players[playerIndex].overClock.AddOverClockIfReady(overClockBonus);
		}
		if (addToChainMultiplier)
		{
			this.timer = this.chainDelay;
			if (this.chainMultiplicator > 1)
			{
				for (int j = 0; j < this.playersCount; j++)
				{
					this.inGameUIScores[j].UpdateComboMultiplier(this.chainMultiplicator, position);
				}
			}
			StatsManager.instance.UpdateMaxCombo(this.chainMultiplicator);
			// The pitch moves from pitch.x toward pitch.y as chain / 10. Chain 5 plays at the
			// midpoint, and from chain 10 onward Lerp clamps it at pitch.y.
			SoundPlayer.instance.PlayRandomSoundAndOverridePitch(this.addComboSound, Mathf.Lerp(this.addComboSound.pitch.x, this.addComboSound.pitch.y, this.chainMultiplicator / 10f));
			this.chainMultiplicator++;
		}
		if (addToKills)
		{
			this.AddToKills(1, playerIndex);
		}
	}

	public void AddToKills(int count, int index)
	{
		this.kills[index] += count;
		this.killsSinceLastCheckPoint[index] += count;
	}

	public void AddToDeathCount(int count, int index)
	{
		this.deaths[index] += count;
	}

	public void ResetChainMultiplicator()
	{
		this.chainMultiplicator = 1;
		this.timer = 0f;
	}

	public void SetupFinalScoreDatas()
	{
		this.finalScoreDatas = new ScoreManager.FinalScoreDatas(this.playersCount, this.scores, this.kills, this.deaths);
	}

	public ScoreManager.FinalScoreDatas GetFinalScoreDatas()
	{
		return this.finalScoreDatas;
	}

	private void OnPlayerDeath()
	{
		// Only kills are rolled back on death; scores and the per-checkpoint score are left as
		// they are.
		for (int i = 0; i < this.playersCount; i++)
		{
			this.kills[i] -= this.killsSinceLastCheckPoint[i];
			this.killsSinceLastCheckPoint[i] = 0;
		}
		this.ResetChainMultiplicator();
	}

	public long GetScoreMultiplier()
	{
		// A base of 10 at difficulty index 2 gives 10 × 10 = 100. The difficulty value indexes the
		// five-entry table.
		return this.scoreMultiplierBase * ScoreManager.scoreMultipliers[(int)MainManager.instance.difficulty];
	}

	[SerializeField]
	private bool debug;

	[SerializeField]
	private long scoreMultiplierBase;

	[SerializeField]
	private CollectableScore collectableScore;

	[SerializeField]
	private float chainDelay;

	[SerializeField]
	private SoundData addScoreSound;

	[SerializeField]
	private RandomSoundData addComboSound;

	[SerializeField]
	private SoundData checkPointSoundData;

	[SerializeField]
	private SoundData perfectCheckPointSoundData;

	[Space]
	[Header("Values Exposed For Debug Only (Don't Modify!)")]
	public int[] kills;

	public int[] killsSinceLastCheckPoint;

	public long[] scores;

	public long[] scoresSinceLastCheckPoint;

	public int[] deaths;

	public long scoreMultiplier;

	private int chainMultiplicator;

	private List<CollectableScore> collectableScores;

	private Transform trsf;

	private float timer;

	private InGameUIScore[] inGameUIScores;

	private OverClockUI[] overClockUIs;

	private PlayerManager[] players;

	private int playersCount;

	private ScoreManager.FinalScoreDatas finalScoreDatas;

	private int poolSize = 50;

	public static int[] scoreMultipliers = new int[]
	{
		1, 2, 10, 100, 1000
	};

	/// <summary>
	/// Summarizes all players: the highest score and kills, and the lowest deaths as bestDeaths,
	/// plus totals. With zero players, bestDeaths stays int.MaxValue.
	/// </summary>
	public class FinalScoreDatas
	{
		public FinalScoreDatas(int playersCount, long[] scores, int[] kills, int[] deaths)
		{
			this.totalScore = 0;
			this.bestScore = 0;
			this.totalDeaths = 0;
			this.bestDeaths = int.MaxValue;
			this.totalKills = 0;
			this.bestKills = 0;
			for (int i = 0; i < playersCount; i++)
			{
				if (scores[i] > this.bestScore)
				{
					this.bestScore = scores[i];
				}
				this.totalScore += scores[i];
				if (kills[i] > this.bestKills)
				{
					this.bestKills = kills[i];
				}
				this.totalKills += kills[i];
				if (deaths[i] < this.bestDeaths)
				{
					this.bestDeaths = deaths[i];
				}
				this.totalDeaths += deaths[i];
			}
		}

		public long totalScore;

		public long bestScore;

		public int totalDeaths;

		public int bestDeaths;

		public int totalKills;

		public int bestKills;
	}
}
