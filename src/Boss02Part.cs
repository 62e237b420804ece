/*
 * A boss part held out from the core on an arm. Enable plays a spawn sequence: the link fades in,
 * the part extends from partDistances.x to partDistances.y, and then its motion ramps up. While
 * active, DoFixedUpdate spins rootTransform and can vary the distance with a sine. When links are
 * used, it also damages players swept by the link and damageables along it. Hits feed the boss
 * life gauge and regularly fire boss projectiles. At zero life, a destruction sequence fades the
 * link, hides the part and reports to its Boss02PartsPattern.
 */
using UnityEngine;
using System.Collections;

public class Boss02Part : MonoBehaviour, IDamageable
{
	[SerializeField] private int life;
	[SerializeField] private float accelerationDuration;
	[SerializeField] private Vector3 rotationVector;
	[SerializeField] private Vector2 partDistances;
	[SerializeField] private Vector3 sinusVector;
	[SerializeField] private Transform rootTransform;
	[SerializeField] private SpriteRenderer spriteRenderer;
	[SerializeField] private Transform linkTransform;
	[SerializeField] private Renderer linkRenderer;
	[SerializeField] private CollectableDropData collectableDropData;
	[SerializeField] private BossDestructionData[] bossDestructionDatas;
	[SerializeField] private bool useLinks;
	[SerializeField] private bool useSinus;

	private int startLife;
	private int currentLife;
	private int overClockBonus;
	private float move;
	private bool dying;
	private bool active;
	private int hitCount;
	private Transform trsf;
	private Vector3 startRotation;
	private Boss02 boss;
	private Boss02Core core;
	private Boss02PartsPattern pattern;
	private BoxCollider2D boxCollider2D;
	private PlayerManager[] players;
	private RaycastHit2D[] rayCastHit2Ds;
	private int playersCount;
	private Coroutine hitCoroutine;
	private static int ActiveShaderID; // cached id of the _Active shader property

	public int Initialize(Boss02 parentBoss, Boss02Core parentCore, Boss02PartsPattern parentPattern)
	{
		boss = parentBoss;
		core = parentCore;
		pattern = parentPattern;
		trsf = this.transform;
		ActiveShaderID = Shader.PropertyToID("_Active");
		startRotation = rootTransform.localRotation.eulerAngles;
		boxCollider2D = GetComponent<BoxCollider2D>();
		startLife = (int)(startLife * ((boxCollider2D.size.x + boxCollider2D.size.y) / 2.0));
		// The bonus uses the unscaled life. startLife is then replaced by the difficulty-scaled
		// value, which is returned.
		overClockBonus = boss.GetOverClockBonus(life);
		startLife = boss.SetLifeAccordingToDifficulty(life, true);
		// Difficulty speeds up the spin and the sine frequency (y) but leaves the sine amplitude
		// (x) and phase (z) unchanged.
		rotationVector *= GameManager.instance.difficultyFactor1;
		sinusVector = new Vector3(sinusVector.x, sinusVector.y * GameManager.instance.difficultyFactor1, sinusVector.z);
		Mesh mesh = linkTransform.GetComponent<MeshFilter>().mesh;
		Color[] colors = mesh.colors;
		// One random green value is shared by every link vertex color.
		float random = Random.value;
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = new Color(colors[i].r, random, colors[i].b, colors[i].a);
		}
		mesh.colors = colors;
		players = GameManager.instance.playersManager.players;
		playersCount = players.Length;
		rayCastHit2Ds = new RaycastHit2D[playersCount];
		for (int i = 0; i < bossDestructionDatas.Length; i++)
		{
			bossDestructionDatas[i].Setup();
		}
		return startLife;
	}

	public void Enable()
	{
		currentLife = startLife;
		dying = false;
		// The part stays inactive, with no collider, until SpawnCoroutine has extended it.
		active = false;
		boxCollider2D.enabled = false;
		move = 0;
		hitCount = 0;
		rootTransform.localRotation = Quaternion.Euler(startRotation);
		rootTransform.gameObject.SetActive(true);
		StartCoroutine(SpawnCoroutine());
	}

	public void DoFixedUpdate()
	{
		if (active)
		{
			// move goes from 0 to 1 after spawn, so the spin and sine ease in. rotation.z is this
			// step's sweep in degrees.
			Vector3 rotation = rotationVector * move * Time.fixedDeltaTime;
			rootTransform.Rotate(rotation, Space.Self);
			if (useSinus)
			{
				// sinusVector is read as amplitude x, frequency y and phase z. The offset is added
				// to the resting distance partDistances.y and applied to both the part position
				// and the link length.
				float offsetY = Mathf.Sin(Time.time * sinusVector.y + sinusVector.z) * sinusVector.x * move;
				trsf.localPosition = new Vector3(0, partDistances.y + offsetY, 0);
				linkTransform.localScale = new Vector3(1, partDistances.y + offsetY, 1);
			}
			if (useLinks)
			{
				bool samePlayerSwitch = false;
				for (int i = 0; i < playersCount; i++)
				{
					if (players[i].isReady && core.switchStat == players[i].switchStat)
					{
						samePlayerSwitch = true;
						Vector3 dir = players[i].trsf.localPosition - core.trsf.localPosition;
						// The range is the part's current distance from its root, so the link
						// reaches only players closer to the core than the part.
						if (dir.sqrMagnitude < trsf.localPosition.y * trsf.localPosition.y)
						{
							// is the target in the laser ray?
							float angleShot = Vector3.SignedAngle(dir, trsf.up, new Vector3(0, 0, 1));
							// Same swept-wedge test as the laser: the player must lie between the
							// link's previous and current angle, so zero spin hits no one here.
							if (rotation.z > 0)
							{
								if (angleShot > 0 && angleShot < rotation.z)
								{
									players[i].Hit(1, HitType.Shot, Owner.none);
								}
							}
							else
							{
								if (angleShot < 0 && angleShot > rotation.z)
								{
									players[i].Hit(1, HitType.Shot, Owner.none);
								}
							}
						}
					}
				}
				if (samePlayerSwitch)
				{
					// Casts from the core along the arm, as far as the current distance, and only
					// when a ready player shares the core's switchStat.
					int count = Physics2D.RaycastNonAlloc(core.trsf.localPosition, rootTransform.up, rayCastHit2Ds, trsf.localPosition.y, boss.raysHitLayer, -1f, 1f);
					for (int c = 0; c < count; c++)
					{
						IDamageable damageableObject = rayCastHit2Ds[c].collider.GetComponent<IDamageable>();
						if (damageableObject != null)
						{
							damageableObject.Hit(1, HitType.Shot, Owner.none);
						}
					}
				}
			}
		}
	}

	public void Hit(int damages, HitType hitType, Owner owner)
	{
		// Parts take damage without any vulnerability check.
		currentLife -= damages;
		if (currentLife <= 0)
		{
			// Caps the reported damage at the life left, as the core does.
			damages += currentLife;
			currentLife = 0;
			if (!dying)
			{
				// Stops the spawn and flash coroutines so they cannot reactivate or recolor the
				// part during destruction.
				StopAllCoroutines();
				StartCoroutine(DestroyCoroutine(owner));
			}
		}
		else
		{
			if (hitCoroutine != null)
			{
				StopCoroutine(hitCoroutine);
			}
			hitCoroutine = StartCoroutine(HitCouroutine());
		}

		boss.UpdateBossLifeGauge(damages);
		hitCount++;
		// Fires a projectile from this part every 5 - difficulty hits; for example, difficulty 2
		// fires on every third hit.
		if (hitCount >= 5 - (int)MainManager.instance.difficulty)
		{
			boss.projectileParts_01.Shoot(1, trsf);
			hitCount = 0;
		}
	}

	private IEnumerator SpawnCoroutine()
	{
		// The part starts black, with the link invisible at the short distance.
		spriteRenderer.color = new Color(0, 0, 0, 1);
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		linkRenderer.GetPropertyBlock(mpb);
		mpb.SetFloat(ActiveShaderID, 0);
		linkRenderer.SetPropertyBlock(mpb);
		trsf.localPosition = new Vector3(0, partDistances.x, 0);
		linkTransform.localScale = new Vector3(1, partDistances.x, 1);
		linkTransform.gameObject.SetActive(true);
		float value = 0;
		while (value < 1)
		{
			// The link fades in over about half a second of frames. Then the boss shakes and the
			// part waits half a second.
			value += Time.deltaTime * 2;
			mpb.SetFloat(ActiveShaderID, value);
			linkRenderer.SetPropertyBlock(mpb);
			yield return null;
		}
		mpb.SetFloat(ActiveShaderID, 1);
		linkRenderer.SetPropertyBlock(mpb);
		boss.GrabPartsShake();
		yield return new WaitForSeconds(0.5f);
		value = 0;
		while (value < 1)
		{
			// Extends from partDistances.x to partDistances.y over about half a second of fixed
			// steps, eased by smoothCurve.
			value += Time.fixedDeltaTime * 2f;
			float offsetY = Mathf.Lerp(partDistances.x, partDistances.y, boss.smoothCurve.Evaluate(value));
			trsf.localPosition = new Vector3(0, offsetY, 0);
			linkTransform.localScale = new Vector3(1, offsetY, 1);
			yield return boss.waitFixedUpdate;
		}
		trsf.localPosition = new Vector3(0, partDistances.y, 0);
		linkTransform.localScale = new Vector3(1, partDistances.y, 1);
		if (!useLinks)
		{
			linkTransform.gameObject.SetActive(false);
		}
		// The collider turns on only once the part is fully extended, and the part becomes active
		// 0.25 seconds later.
		boxCollider2D.enabled = true;
		yield return new WaitForSeconds(0.25f);
		active = true;
		value = 0;
		while (value < 1)
		{
			// move ramps up over accelerationDuration seconds, which must be positive for the loop
			// to end.
			value += Time.fixedDeltaTime / accelerationDuration;
			move = boss.smoothCurve.Evaluate(value);
			yield return boss.waitFixedUpdate;
		}
	}

	private IEnumerator HitCouroutine()
	{
		spriteRenderer.color = new Color(1, spriteRenderer.color.g, spriteRenderer.color.b, 1);

		yield return boss.waitHit;

		spriteRenderer.color = new Color(0, spriteRenderer.color.g, spriteRenderer.color.b, 1);
	}

	private IEnumerator DestroyCoroutine(Owner owner)
	{
		dying = true;
		active = false;
		boxCollider2D.enabled = false;
		GameManager.instance.dropManager.SpawnCollectables(trsf.position, collectableDropData);
		SpriteRenderer[] spriteRenderers = new SpriteRenderer[] { spriteRenderer };
		// The destruction effects run alongside the link fade and are not awaited.
		StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, trsf, spriteRenderers, overClockBonus, owner, true));
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		linkRenderer.GetPropertyBlock(mpb);
		float value = 1;
		while (value > 0)
		{
			mpb.SetFloat(ActiveShaderID, value);
			linkRenderer.SetPropertyBlock(mpb);
			// The link fades from 1 to 0 over half a second.
			value -= Time.deltaTime / 0.5f;
			yield return null;
		}
		mpb.SetFloat(ActiveShaderID, 0);
		linkRenderer.SetPropertyBlock(mpb);
		rootTransform.gameObject.SetActive(false);
		// Reports this part's end to the pattern only after the fade.
		pattern.UpdatePattern();
	}
}
