/*
 * Deactivates its game object whenever any player dies, subscribing only while enabled.
 */
using UnityEngine;

public class DisableOnPlayerDeath : MonoBehaviour
{
	private void OnEnable()
	{
		PlayersManager.OnDeath += this.OnPlayerDeath;
	}

	private void OnDisable()
	{
		PlayersManager.OnDeath -= this.OnPlayerDeath;
	}

	public void OnPlayerDeath()
	{
		base.gameObject.SetActive(false);
	}
}
