/*
 * Each time it is enabled with Steam running, it requests the global unlock percentages for
 * achievements. When the result arrives it logs each achievement's display name and global
 * percentage. The CallResult is kept in a field and bound to the request handle so that
 * OnGlobalAchievementPercentagesReady fires for that request.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievementStats : MonoBehaviour
{
    private CallResult<GlobalAchievementPercentagesReady_t> OnGlobalAchievementPercentagesReadyCallResult;

    void OnEnable()
    {
        if (!SteamManager.Initialized) { return; }


        OnGlobalAchievementPercentagesReadyCallResult = CallResult<GlobalAchievementPercentagesReady_t>.Create(OnGlobalAchievementPercentagesReady);
        SteamAPICall_t handle = SteamUserStats.RequestGlobalAchievementPercentages();
        OnGlobalAchievementPercentagesReadyCallResult.Set(handle);


    }

    void OnGlobalAchievementPercentagesReady(GlobalAchievementPercentagesReady_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + GlobalAchievementPercentagesReady_t.k_iCallback + " - GlobalAchievementPercentagesReady] - " + pCallback.m_nGameID.ToString() + " -- " + pCallback.m_eResult.ToString());

        // Iterates every member of AchievementsNames, passing the member's name as the API name.
        foreach(SteamAchievement.AchievementsNames apiName in System.Enum.GetValues(typeof(SteamAchievement.AchievementsNames)))
        {
            float percent;
            SteamUserStats.GetAchievementAchievedPercent(apiName.ToString(), out percent);

            Debug.Log(SteamUserStats.GetAchievementDisplayAttribute(apiName.ToString(), "name") + " " + percent.ToString());
        }
    }
}
