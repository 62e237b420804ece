/*
 * When triggered with skipBoss set, ends the boss at once. Otherwise it can set a phase first,
 * makes sure the manager's object is active, and then starts the boss.
 */
using UnityEngine;

public class BossTrigger : Trigger
{
	[SerializeField]
	private BossManagerBase bossManager;
	[SerializeField]
	private bool skipBoss;
	[SerializeField]
	private bool setPhase;
	[SerializeField]
	private int phase;
	public override void Activate()
	{
		base.Activate();
		if (skipBoss)
		{
			bossManager.EndBoss(skipBoss);
			return;
		}
		if (setPhase)
		{
			bossManager.SetPhase(phase);
		}
		if (!bossManager.gameObject.activeSelf)
		{
			bossManager.gameObject.SetActive(value: true);
		}
		bossManager.StartBoss();
	}
}
