/*
 * Static per-player data that persists across level loads: weapon, score, kills, deaths, shield
 * life and the checkpoint death flag. CreatePlayersDatas builds it from the chosen ships.
 * SetDatasAtLevelEnd either carries the player's progress into the next level in infinite mode or
 * resets it, keeping only the weapon.
 */
using UnityEngine;

public static class PlayersDatas 
{
	public struct PlayerData
    {
		public int currentWeaponIndex;
		public int startingWeaponIndex;
        public long score;
		public int kills;
		public int death;
        public int shieldLife;
        public bool deadSinceLastCheckpoint;
    }

	/// <summary>
	/// One entry per player, indexed the same as PlayersManager.players and read by
	/// PlayerManager.Enable.
	/// </summary>
	public static PlayerData[] playerDatas;

	public static float infiniteModeWeaponDropFactor;

	public static void CreatePlayersDatas(int[] shipsIndex)
	{
		// The array length equals the number of chosen ships, so each ship index becomes one
		// player's weapon.
		playerDatas = new PlayerData[shipsIndex.Length];

        //---- Default init
        for (int i = 0; i < playerDatas.Length; i++)
		{
            playerDatas[i].currentWeaponIndex = shipsIndex[i];
            playerDatas[i].startingWeaponIndex = shipsIndex[i];
            playerDatas[i].score = 0;
            playerDatas[i].kills = 0;
            playerDatas[i].death = 0;
            playerDatas[i].shieldLife = Shield.GetDefaultStartLife();
            playerDatas[i].deadSinceLastCheckpoint = false;
        }

        // Reset to this value every time the data is created.
        infiniteModeWeaponDropFactor = 75f;

    }

	public static void SetDatasAtLevelEnd()
	{
        // Infinite mode carries weapon, shield life, the checkpoint death flag, score, kills and
        // deaths into the next level.
        if (MainManager.instance.infiniteModeEnabled)
        {
            ScoreManager scoreManager = GameManager.instance.scoreManager;

            for (int i = 0; i < playerDatas.Length; i++)
            {
                PlayerManager player = GameManager.instance.playersManager.players[i];

                //---- Current weapon index
                playerDatas[i].currentWeaponIndex = player.currentWeaponIndex;

                //---- Shield
                playerDatas[i].shieldLife = player.shield.GetCurrentLife();

                //---- dead since last checkpoint
                playerDatas[i].deadSinceLastCheckpoint = player.deadSinceLastCheckPoint;

                playerDatas[i].score = scoreManager.scores[i];
                playerDatas[i].kills = scoreManager.kills[i];
                playerDatas[i].death = scoreManager.deaths[i];
            }
        }
        else
        {
            // Otherwise only the weapon survives; everything else returns to the defaults used by
            // CreatePlayersDatas.
            for (int i = 0; i < playerDatas.Length; i++)
            {
                PlayerManager player = GameManager.instance.playersManager.players[i];

                //---- Current weapon index
                playerDatas[i].currentWeaponIndex = player.currentWeaponIndex;

                //---- Reset datas
                playerDatas[i].startingWeaponIndex = player.currentWeaponIndex;
                playerDatas[i].shieldLife = Shield.GetDefaultStartLife();
                playerDatas[i].deadSinceLastCheckpoint = false;
                playerDatas[i].score = 0;
                playerDatas[i].kills = 0;
                playerDatas[i].death = 0;
            }
        }
    }
}
