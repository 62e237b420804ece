/*
 * Drives a chain of boss parts through three movement phases: the head, spawned middle parts and
 * the tail. Initialize builds the parts array with the head at 0 and the tail last, reports the
 * summed life to the boss, and turns boss percentages into shooting thresholds. Each StartPhase
 * method enables the first parts of the array and gives the head a fresh path. Each Phase update
 * moves those parts along the curve, passes the head's path object down the chain by reference,
 * fires weapons inside progression windows and sets that phase's done flag under its own
 * condition. Parts call RemovePartFromCount on detaching and RemovePartFromAlive on dying.
 */
using System;
using UnityEngine;

public class Boss05Snake : MonoBehaviour
{
	public void Initialize(Boss05 _boss)
	{
		this.boss = _boss;
		// The difficulty is cast to int. A base of 10, an increment of 2 and difficulty 2 give 14
		// middle parts and 16 parts in total.
		this.partsCount = this.basePartsCount + (int)MainManager.instance.difficulty * this.addPartsWithDifficulty;
		this.totalPartsCount = this.partsCount + 2;
		this.parts = new Boss05Part[this.totalPartsCount];
		this.parts[0] = this.head;
		this.parts[this.totalPartsCount - 1] = this.tail;
		int partsLife = 0;
		for (int i = 0; i < this.partsCount; i++)
		{
			// Middle parts fill indices 1 to partsCount. Sorting order falls along the body, from
			// base+partsCount at index 1 to base+1 at the last middle part. The tail gets
			// base+partsCount+1 and the head base+partsCount+2, so the head draws on top.
			this.parts[i + 1] = UnityEngine.Object.Instantiate<Boss05Part>(this.partPrefab, base.transform);
			partsLife += this.parts[i + 1].Initialize(this.boss);
			this.parts[i + 1].SetSpriteRenderersSortingOrder(this.sortingOrderBase + (this.partsCount - i));
			this.parts[i + 1].snake = this;
			// Each part links to the one before it, toward the head. Index 1 gets no link here.
			if (i > 0)
			{
				this.parts[i + 1].nextPart = this.parts[i];
			}
		}
		int tailLife = this.tail.Initialize(_boss);
		this.tail.SetSpriteRenderersSortingOrder(this.sortingOrderBase + this.partsCount + 1);
		this.tail.snake = this;
		int headLife = this.head.Initialize(_boss);
		this.head.SetSpriteRenderersSortingOrder(this.sortingOrderBase + this.partsCount + 2);
		this.head.snake = this;
		// Life is reported per phase: tail, then middle parts, then head.
		_boss.AddToPhasesLife(tailLife, partsLife, headLife);
		this.phase0TailLifeThresholdBeforeShoot = (int)(tailLife * this.boss.phase0TailLifePercentBeforeShoot);
		// The count threshold is truncated. With 16 parts and 0.5, phase 1 parts may aim and shoot
		// once 8 or fewer remain counted.
		this.phase1RemainingPartCountBeforeShoot = (int)(this.totalPartsCount * this.boss.phase1RemainingPartPercentBeforeShoot);
		this.phase2HeadLifeThresholdBeforeShoot = (int)(headLife * this.boss.phase2HeadLifePercentBeforeShoot);
	}

	public void ResetSnake()
	{
		for (int i = 0; i < this.totalPartsCount; i++)
		{
			this.parts[i].ResetBossPart();
		}
	}

	public bool TailIsActive()
	{
		return this.tail.isActive;
	}

	public bool HeadIsActive()
	{
		return this.head.isActive;
	}

	public void RemovePartFromCount()
	{
		this.currentPartCount--;
	}

	public void RemovePartFromAlive()
	{
		this.currentPartAlive--;
	}

	public int GetAlivePartsCount()
	{
		return this.currentPartAlive;
	}

	public void StartPhase0(bool switchStat)
	{
		this.phase0Done = false;
		// Every part, tail included, is counted and alive at the start of phase 0.
		this.currentPartCount = this.totalPartsCount;
		this.currentPartAlive = this.currentPartCount;
		if (switchStat)
		{
			this.ResetPath0(this.boss.pathManager.topLeft);
		}
		else
		{
			this.ResetPath0(this.boss.pathManager.topRight);
		}
		this.parts[0].Enable(true);
		// ResetPath and GetPathFromPrevious both toggle switchStat. Assigning it after them
		// overrides those toggles, so every part starts on the same side.
		this.parts[0].switchStat = switchStat;
		for (int i = 1; i < this.currentPartCount; i++)
		{
			// Follower i gets the same path object as the head, at progression i times pathOffset.
			this.GetPathFromPrevious(i, i * this.boss.pathOffset);
			this.parts[i].Enable(true);
			this.parts[i].switchStat = switchStat;
		}
		// Only the tail is vulnerable in phase 0.
		this.tail.SetVulnerable();
	}

	public void StartPhase1(bool switchStat)
	{
		this.phase1Done = false;
		// Phase 1 leaves out the tail at the last index and makes the last middle part vulnerable
		// instead.
		this.currentPartCount = this.totalPartsCount - 1;
		this.currentPartAlive = this.currentPartCount;
		if (switchStat)
		{
			this.ResetPath1(this.boss.pathManager.leftTop);
		}
		else
		{
			this.ResetPath1(this.boss.pathManager.leftBottom);
		}
		this.parts[0].Enable(true);
		this.parts[0].switchStat = switchStat;
		for (int i = 1; i < this.currentPartCount; i++)
		{
			this.GetPathFromPrevious(i, i * this.boss.pathOffset);
			this.parts[i].Enable(true);
			this.parts[i].switchStat = switchStat;
		}
		this.parts[this.totalPartsCount - 2].SetVulnerable();
	}

	public void StartPhase2(bool switchStat, bool shootAlternation)
	{
		this.phase2Done = false;
		this.phase2ShootAlternation = shootAlternation;
		// Phase 2 moves only the head.
		this.currentPartCount = 1;
		this.currentPartAlive = this.currentPartCount;
		if (switchStat)
		{
			this.ResetPath2(this.boss.pathManager.topLeft);
		}
		else
		{
			this.ResetPath2(this.boss.pathManager.topRight);
		}
		this.parts[0].Enable(true);
		this.parts[0].switchStat = switchStat;
		this.parts[0].SetVulnerable();
	}

	public void Phase0()
	{
		if (this.phase0Done)
		{
			return;
		}
		// The flag is assumed true and cleared whenever any part still moves along a curve. The
		// phase is therefore done on the first update in which no part advanced.
		this.phase0Done = true;
		// A speed of 0.25 makes one path take 4 seconds.
		float progressionStep = Time.fixedDeltaTime * this.boss.phase0PathSpeed;
		for (int i = 0; i < this.totalPartsCount; i++)
		{
			Boss05Part boss05Part = this.parts[i];
			if (boss05Part.isActive || boss05Part.dying)
			{
				Transform trsf = boss05Part.trsf;
				// Weapons stop every update and restart only while their conditions still hold, so
				// firing lasts exactly as long as each window.
				boss05Part.bossWeaponManager.StopShoot();
				if (i == this.parts.Length - 1)
				{
					// The tail fires once its life falls below the threshold and its progression
					// is inside the window.
					if (boss05Part.isActive && boss05Part.GetCurrentLife() < this.phase0TailLifeThresholdBeforeShoot && boss05Part.currentPathProgression > this.boss.phase0TailShootStart1 && boss05Part.currentPathProgression < this.boss.phase0TailShootEnd1)
					{
						boss05Part.bossWeaponManager.Shoot(0);
					}
				}
				else if (i > 0)
				{
					if (boss05Part.currentPathProgression > this.boss.phase0PartShootStart && boss05Part.currentPathProgression < this.boss.phase0PartShootEnd)
					{
						// The sign of the dot product tells which side of the part the part ahead
						// lies on. The path's random flag then picks weapon 0 or 2 for one side
						// and 1 or 3 for the other.
						if (Vector3.Dot(trsf.right, (this.parts[i - 1].trsf.localPosition - trsf.localPosition).normalized) > 0f)
						{
							if (boss05Part.currentPath.random)
							{
								boss05Part.bossWeaponManager.Shoot(0);
							}
							else
							{
								boss05Part.bossWeaponManager.Shoot(2);
							}
						}
						else if (boss05Part.currentPath.random)
						{
							boss05Part.bossWeaponManager.Shoot(1);
						}
						else
						{
							boss05Part.bossWeaponManager.Shoot(3);
						}
					}
					else
					{
						boss05Part.bossWeaponManager.StopShoot();
					}
				}
				if (boss05Part.detached)
				{
					boss05Part.MoveDetached();
				}
				else
				{
					boss05Part.currentPathProgression += progressionStep;
					if (boss05Part.currentPathProgression > 1f)
					{
						if (i > 0)
						{
							// A finished follower takes over the path of the part ahead while the
							// tail lives or that part still has a path. Otherwise its path is
							// cleared, and this branch repeats harmlessly because progression
							// stays above 1.
							if (this.tail.isActive || this.parts[i - 1].currentPath != null)
							{
								this.GetPathFromPrevious(i, 0f);
							}
							else
							{
								this.parts[i].currentPath = null;
							}
						}
						else if (this.tail.isActive)
						{
							// While the tail lives, the head starts a new path from the first node
							// opposite its previous end.
							this.ResetPath0(boss05Part.currentPath.endingNode.opposite[0]);
						}
						else
						{
							this.parts[i].currentPath = null;
						}
					}
					else
					{
						this.phase0Done = false;
						Vector3 pathPosition = Boss05PathManager.EvaluatePath(boss05Part.currentPath, boss05Part.currentPathProgression);
						if (!boss05Part.switchStat)
						{
							pathPosition += this.boss.switchoffset;
						}
						trsf.localPosition = pathPosition;
						// The vector points backward, so trsf.up faces away from travel. Moving
						// from (0,0) to (0,0.1) sets up to (0,-0.1).
						Vector3 pathVector = boss05Part.previousPosition - pathPosition;
						trsf.up = pathVector;
						boss05Part.previousPosition = pathPosition;
						boss05Part.pathVector = pathVector;
					}
				}
			}
		}
	}

	public void Phase1()
	{
		if (this.phase1Done)
		{
			return;
		}
		float progressionStep = Time.fixedDeltaTime * this.boss.phase1PathSpeed;
		for (int i = 0; i < this.totalPartsCount; i++)
		{
			Boss05Part boss05Part = this.parts[i];
			if (boss05Part.isActive || boss05Part.dying)
			{
				Transform trsf = boss05Part.trsf;
				boss05Part.bossWeaponManager.StopShoot();
				if (boss05Part.detached)
				{
					boss05Part.MoveDetached();
				}
				else
				{
					boss05Part.currentPathProgression += progressionStep;
					// Phase 1 ends only when the head finishes a path with at most one part alive.
					// Followers always take over the path of the part ahead.
					if (boss05Part.currentPathProgression > 1f)
					{
						if (i > 0)
						{
							this.GetPathFromPrevious(i, 0f);
						}
						else if (this.currentPartAlive <= 1)
						{
							this.phase1Done = true;
						}
						else
						{
							this.ResetPath1(boss05Part.currentPath.endingNode.neighbour);
						}
					}
					else
					{
						Vector3 pathPosition = Boss05PathManager.EvaluatePath(boss05Part.currentPath, boss05Part.currentPathProgression);
						if (!boss05Part.switchStat)
						{
							pathPosition += this.boss.switchoffset;
						}
						trsf.localPosition = pathPosition;
						Vector3 pathVector = boss05Part.previousPosition - pathPosition;
						trsf.up = pathVector;
						boss05Part.pathVector = pathVector;
						boss05Part.previousPosition = pathPosition;
					}
					if (i == 0)
					{
						// A lone remaining head fires weapon 3 on every update.
						if (this.currentPartCount == 1)
						{
							boss05Part.bossWeaponManager.Shoot(3);
						}
						if (boss05Part.currentPathProgression > this.boss.phase1HeadShootStart && boss05Part.currentPathProgression < this.boss.phase1HeadShootEnd)
						{
							boss05Part.bossWeaponManager.Shoot(0);
						}
					}
					else if (this.currentPartCount <= this.phase1RemainingPartCountBeforeShoot && GameManager.instance.playersSwitchManager.CheckIfAnyPlayerInSwitchStat(boss05Part.switchStat) && boss05Part.currentPathProgression > this.boss.phase1PartShootStart && boss05Part.currentPathProgression < this.boss.phase1PartShootEnd)
					{
						boss05Part.bossWeaponManager.LookTowardPlayer(boss05Part.switchStat);
						boss05Part.bossWeaponManager.Shoot(5);
					}
					// Whichever part is vulnerable also fires weapon 4 inside the tail window.
					if (boss05Part.vulnerable)
					{
						if (boss05Part.currentPathProgression > this.boss.phase1TailShootStart && boss05Part.currentPathProgression < this.boss.phase1TailShootEnd)
						{
							boss05Part.bossWeaponManager.Shoot(4);
						}
					}
				}
			}
		}
	}

	public void Phase2()
	{
		if (this.phase2Done)
		{
			return;
		}
		// Phase 2 ends once the head is neither active nor dying.
		if (!this.head.isActive && !this.head.dying)
		{
			this.phase2Done = true;
			return;
		}
		Transform trsf = this.head.trsf;
		if (!this.head.detached)
		{
			// Speed comes from a curve sampled at the current progression, so the head changes
			// speed along each path.
			this.head.currentPathProgression += Time.fixedDeltaTime * this.boss.phase2PathSpeedCurve.Evaluate(this.head.currentPathProgression);
			this.head.bossWeaponManager.StopShoot();
			this.head.StopLaser();
			// A new path may start from any pooled side except bottom. The alternation flips, and
			// the head does not move on this update.
			if (this.head.currentPathProgression > 1f)
			{
				this.head.StopLaserImmediate();
				Boss05PathNode pathNode = this.boss.pathManager.PickRandomPathNodeExcludeSide(Boss05PathNode.PathNodeSide.bottom);
				this.phase2ShootAlternation = !this.phase2ShootAlternation;
				this.ResetPath2(pathNode);
				return;
			}
			Vector3 pathPosition = Boss05PathManager.EvaluatePath(this.head.currentPath, this.head.currentPathProgression);
			if (!this.head.switchStat)
			{
				pathPosition += this.boss.switchoffset;
			}
			trsf.localPosition = pathPosition;
			Vector3 pathVector = this.head.previousPosition - pathPosition;
			trsf.up = pathVector;
			this.head.pathVector = pathVector;
			this.head.previousPosition = pathPosition;
			if (this.head.currentPathProgression > this.boss.phase2LaserShootStart && this.head.currentPathProgression < this.boss.phase2LaserShootEnd)
			{
				this.head.ShootLaser();
			}
			if (this.head.GetCurrentLife() < this.phase2HeadLifeThresholdBeforeShoot && this.head.currentPathProgression > this.boss.phase2ShootStart && this.head.currentPathProgression < this.boss.phase2ShootEnd)
			{
				if (this.phase2ShootAlternation)
				{
					this.head.bossWeaponManager.Shoot(1);
				}
				else
				{
					this.head.bossWeaponManager.Shoot(2);
				}
			}
			// Weapon 3 fires on every update while the head follows a path.
			this.head.bossWeaponManager.Shoot(3);
			return;
		}
		this.head.MoveDetached();
	}

	private void GetPathFromPrevious(int index, float progression)
	{
		// The path object is shared, not copied, and switchStat is toggled once for each new path.
		this.parts[index].currentPathProgression = progression;
		this.parts[index].Switch();
		this.parts[index].currentPath = this.parts[index - 1].currentPath;
	}

	private void ResetPath0(Boss05PathNode startingNode)
	{
		this.PlayNewPathSound();
		StackableShake.instance.Shake(this.newPath1Shake);
		this.parts[0].currentPathProgression = 0f;
		this.parts[0].Switch();
		this.parts[0].currentPath = Boss05PathManager.CreatePath0(startingNode, this.boss.phase0RandomMiddle);
	}

	private void ResetPath1(Boss05PathNode startingNode)
	{
		this.PlayNewPathSound();
		StackableShake.instance.Shake(this.newPath2Shake);
		this.parts[0].currentPathProgression = 0f;
		this.parts[0].Switch();
		this.parts[0].currentPath = Boss05PathManager.CreatePath1(startingNode, this.boss.phase1RandomMiddle);
	}

	private void ResetPath2(Boss05PathNode startingNode)
	{
		this.PlayNewPathSound();
		StackableShake.instance.Shake(this.newPath3Shake);
		this.parts[0].currentPathProgression = 0f;
		this.parts[0].Switch();
		this.parts[0].currentPath = Boss05PathManager.CreatePath2(startingNode, this.boss.phase2RandomMiddle);
	}

	private void PlayNewPathSound()
	{
		// Integer Random.Range excludes its maximum, so any index of a non-empty array can be
		// picked.
		int randomIndex = UnityEngine.Random.Range(0, this.newPathSounds.Length);
		SoundPlayer.instance.PlaySound(this.newPathSounds[randomIndex]);
	}

	[SerializeField]
	private Boss05Head head;

	[SerializeField]
	private Boss05Part tail;

	[SerializeField]
	private Boss05Part partPrefab;

	[SerializeField]
	private int basePartsCount;

	[SerializeField]
	private int addPartsWithDifficulty;

	[SerializeField]
	private int sortingOrderBase;

	[SerializeField]
	private SoundData[] newPathSounds;

	[SerializeField]
	private StackableShakeData newPath1Shake;

	[SerializeField]
	private StackableShakeData newPath2Shake;

	[SerializeField]
	private StackableShakeData newPath3Shake;

	private Boss05Part[] parts;

	private Boss05 boss;

	private int partsCount;

	private int totalPartsCount;

	/// <summary>
	/// Lowered when a part detaches; phase 1 compares it with its shooting threshold and with 1.
	/// </summary>
	private int currentPartCount;

	/// <summary>
	/// Lowered when a part dies; phase 1 ends once it reaches 1 or less.
	/// </summary>
	private int currentPartAlive;

	private int phase0TailLifeThresholdBeforeShoot;

	private int phase1RemainingPartCountBeforeShoot;

	private int phase2HeadLifeThresholdBeforeShoot;

	private bool phase2ShootAlternation;

	[HideInInspector]
	public bool phase0Done;

	[HideInInspector]
	public bool phase1Done;

	[HideInInspector]
	public bool phase2Done;
}
