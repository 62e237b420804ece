/*
 * The core's back section, which is the target in phase 1. It adds a reactor effect that is
 * stopped on initialize, reset and death, and started once spawning ends.
 */
using System.Collections;
using UnityEngine;

public class Boss03CoreBack : BossPartBase
{
	public ReactorEffectSprite reactor;

	public override int Initialize(BossBase parentPoss)
	{
		reactor.Initialize();
		reactor.Stop();
		return base.Initialize(parentPoss);
	}

	public override void ResetBossPart()
	{
		base.ResetBossPart();
		reactor.Stop();
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		reactor.Stop();
	}
	
	/// <summary>
	/// Waits until spawning clears, then plays the reactor. Boss03's phase 1 starts this.
	/// </summary>
	public IEnumerator StartReactorCoroutine()
	{
		while(spawning)
			yield return null;
		
		reactor.Play();
	}
}
