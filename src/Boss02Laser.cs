/*
 * A sweeping laser belonging to a Boss02Core. The core enables and disables it, which fades a
 * shader _Active value, and calls DoFixedUpdate each fixed step with the core's rotation for that
 * step. Only after a full fade-in does it damage players inside the swept angle and damageable
 * colliders along its ray.
 */
using UnityEngine;
using System.Collections;

public class Boss02Laser : MonoBehaviour
{
	[SerializeField] private Renderer rdr;

	private bool doDamages;
	private Boss02 boss;
	private Boss02Core core;
	private Transform trsf;
	private PlayerManager[] players;
	private RaycastHit2D[] rayCastHit2Ds;
	private int playersCount;
	private float laserLength;
	private static int ActiveShaderID; // cached id of the _Active shader property

	public void Initialize(Boss02 parentBoss, Boss02Core parentCore)
	{
		boss = parentBoss;
		core = parentCore;
		trsf = this.transform;
		ActiveShaderID = Shader.PropertyToID("_Active");
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Color[] colors = mesh.colors;
		// One random green value is shared by all this laser's vertex colors; the other channels
		// are kept.
		float random = Random.value;
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = new Color(colors[i].r, random, colors[i].b, colors[i].a);
		}
		mesh.colors = colors;
		players = GameManager.instance.playersManager.players;
		playersCount = players.Length;
		rayCastHit2Ds = new RaycastHit2D[playersCount];
		// The laser's reach, taken from its y scale. It is used both as the hit radius and as the
		// ray length.
		laserLength = trsf.localScale.y;
	}

	public void Enable()
	{
		gameObject.SetActive(true);
		doDamages = false;
		// Cancels any fade still running, so Enable and Disable can interrupt each other.
		StopAllCoroutines();
		StartCoroutine(EnableCoroutine(true));
	}

	public void Disable()
	{
		// An inactive object cannot run the fade-out, so an already hidden laser is left as it is.
		if (gameObject.activeSelf)
		{
			doDamages = false;
			StopAllCoroutines();
			StartCoroutine(EnableCoroutine(false));
		}
	}

	public void DoFixedUpdate(float rotation)
	{
		if (!doDamages) return;

		bool samePlayerSwitch = false;
		for (int i = 0; i < playersCount; i++)
		{
			if (players[i].isReady && core.switchStat == players[i].switchStat)
			{
				samePlayerSwitch = true;
				Vector3 dir = players[i].trsf.localPosition - core.trsf.localPosition;
				if (dir.sqrMagnitude < laserLength * laserLength)
				{
					// is the target in the laser ray?
					float angleShot = Vector3.SignedAngle(dir, trsf.up, new Vector3(0, 0, 1));
					// A player is hit when it lies in the wedge the laser swept this step. With
					// rotation 3, angleShot 2 hits and angleShot 4 does not; rotation 0 hits
					// nobody here.
					if (rotation > 0)
					{
						if (angleShot > 0 && angleShot < rotation)
						{
							players[i].Hit(1, HitType.Shot, Owner.none);
						}
					}
					else
					{
						if (angleShot < 0 && angleShot > rotation)
						{
							players[i].Hit(1, HitType.Shot, Owner.none);
						}
					}
				}
			}
		}

		if (samePlayerSwitch)
		{
			// Runs only when a ready player shares the core's switchStat. The buffer holds one hit
			// per player.
			int count = Physics2D.RaycastNonAlloc(trsf.position, trsf.up, rayCastHit2Ds, laserLength, boss.raysHitLayer, -1f, 1f);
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

	private IEnumerator EnableCoroutine(bool enable)
	{
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		rdr.GetPropertyBlock(mpb);
		if (enable)
		{
			mpb.SetFloat(ActiveShaderID, 0);
		}
		else
		{
			mpb.SetFloat(ActiveShaderID, 1);
		}
		rdr.SetPropertyBlock(mpb);
		float value = 0;
		while (value < 1)
		{
			// The fade takes about half a second of frames. Damage turns on only when a fade-in
			// ends, and a finished fade-out deactivates the laser.
			value += Time.deltaTime * 2;
			if (enable)
			{
				mpb.SetFloat(ActiveShaderID, value);
			}
			else
			{
				mpb.SetFloat(ActiveShaderID, 1 - value);
			}
			rdr.SetPropertyBlock(mpb);
			yield return null;
		}
		if (enable)
		{
			mpb.SetFloat(ActiveShaderID, 1);
		}
		else
		{
			mpb.SetFloat(ActiveShaderID, 0);
		}
		rdr.SetPropertyBlock(mpb);
		if (enable)
		{
			doDamages = true;
		}
		else
		{
			//end of disable
			gameObject.SetActive(false);
		}
	}
}
