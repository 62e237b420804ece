/*
 * Drives one sound from how fast the players' ships move. Each frame it takes the fastest ready
 * ship's speed relative to the first player's maximum speed, smooths it, and maps it to volume and
 * pitch. The sound starts when any player is ready and is stopped through StopSoundFadeOut when
 * none is. Initialize must run first; before that, playersCount is 0 and Update does nothing.
 */
using UnityEngine;

public class PlayersShipsSound : MonoBehaviour
{
    [SerializeField] private SoundData playersShipsSound;
    [SerializeField] private float velocityFactorSmoothing;
    [SerializeField] private float minVolume = 0.3f;
    [SerializeField] private float maxVolume = 1.3f;
    [SerializeField] private float minPitch = 1.0f;
    [SerializeField] private float maxPitch = 1.5f;

    private PlayerManager[] playerManagers;
    private Rigidbody2D[] playersRigidBodies;
    private int playersCount;
    private float maxSpeed;
    private bool playerReady;

    private float currentVelocityFactor;
    private float previousVelocityFactor;

    /// <summary>
    /// -1 means no sound is playing, and the ref parameter below lets StopSoundFadeOut change it.
    /// </summary>
    private int playersShipsSoundID = -1;


    public void Initialize()
    {
        playerManagers = GameManager.instance.playersManager.players;
        playersCount = playerManagers.Length;
        playersRigidBodies = new Rigidbody2D[playersCount];
        for(int i = 0; i < playersCount; ++i)
        {
            playersRigidBodies[i] = playerManagers[i].playerShipController.rgdBody2D;
        }
        // Speed is normalized by the first player's maximum only, so this needs at least one
        // player.
        maxSpeed = playerManagers[0].playerShipController.GetMaxSpeed();
        previousVelocityFactor = 0.0f;
        currentVelocityFactor = 0.0f;
        playerReady = false;
    }

    private void Update()
    {
        ComputeVelocityFactor();
        if(playerReady)
        {
            if(playersShipsSoundID < 0)
            {
                // On the first ready frame the sound starts at minPitch, and volume and pitch
                // follow from the next frame.
                playersShipsSoundID = SoundPlayer.instance.PlaySoundAndOverridePitch(playersShipsSound, minPitch);
            }
            else
            {
                float volume = Mathf.Lerp(minVolume, maxVolume, currentVelocityFactor);
                float pitch = Mathf.Lerp(minPitch, maxPitch, currentVelocityFactor);
                SoundPlayer.instance.SetAudioVolumeAndPitch(playersShipsSoundID, volume, pitch);
            }
        }
        else if(playersShipsSoundID >= 0)
        {
            SoundPlayer.instance.StopSoundFadeOut(ref playersShipsSoundID, 2.0f);
        }
    }

    private void ComputeVelocityFactor()
    {
        float maxSquaredSpeed = 0.0f;
        playerReady = false;
        for(int i = 0; i < playersCount; ++i)
        {
            if(playerManagers[i].isReady)
            {
                playerReady = true;
                float squaredSpeed = playersRigidBodies[i].velocity.sqrMagnitude;
                if(squaredSpeed > maxSquaredSpeed)
                {
                    maxSquaredSpeed = squaredSpeed;
                }
            }
        }
        if(playerReady)
        {
            // Eases toward the fastest speed over maxSpeed with weight deltaTime times
            // velocityFactorSmoothing. For example, a target of 0.5, smoothing 5 and a 0.02 s
            // frame move the factor from 0 to 0.05, giving volume 0.35 and pitch 1.025 with the
            // defaults. A factor above 1 is capped later because Mathf.Lerp clamps t.
            currentVelocityFactor = Mathf.Lerp(previousVelocityFactor, Mathf.Sqrt(maxSquaredSpeed) / maxSpeed, Time.deltaTime * velocityFactorSmoothing);
            previousVelocityFactor = currentVelocityFactor;
        }
        else
        {
            // With nobody ready the factor resets, so the next start eases up from 0.
            previousVelocityFactor = 0.0f;
            currentVelocityFactor = 0.0f;
        }
    }
}
