/*
 * Plays the end-of-level exit: a charging hyperdrive sound, a pause, then each ship in turn is
 * sent upward with a hyperdrive effect. CinematicEndCoroutine starts the sound coroutine and runs
 * alongside it, then starts one GoAwayCoroutine per ship, indexed the same way in rigidBodys,
 * players and endingPositions. With N ships, ship i starts after waitAtPositionDuration plus (i+1)
 * times waitbetweenShipsGoAway. The coroutine ends goAwayDuration after the last ship starts,
 * which is about when that ship's climb finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class EndLevelCinematicStandard : EndLevelCinematicBase
{
    [SerializeField]
    private float waitAtPositionDuration;
    [SerializeField]
    private AnimationCurve goAwayCurve;
    [SerializeField]
    private float goAwayDuration;
    [SerializeField]
    private float waitbetweenShipsGoAway;
    [SerializeField]
    private GameObject hyperDriveFX;
    [SerializeField]
    private SoundData hyperDriveLoadSound;
    [SerializeField]
    private AnimationCurve hyperDriveLoadSoundPitchCurve;
    [SerializeField]
    private AnimationCurve hyperDriveLoadSoundVolumeCurve;
    [SerializeField]
    private float hyperDriveLoadSoundDuration;

    protected override IEnumerator CinematicEndCoroutine()
    {
        // With no rigid bodies there is nothing to move, so the cinematic ends at once and no
        // sound plays.
        if (rigidBodys.Count <= 0) yield break;

        // Started rather than yielded, so the sound runs in parallel with the waits below.
        StartCoroutine(HyperDriveLoadSoundCoroutine());

        yield return new WaitForSeconds(waitAtPositionDuration);

        // One cached wait is reused for every ship instead of allocating one per loop pass.
        WaitForSeconds wait = new WaitForSeconds(waitbetweenShipsGoAway);
        for (int i = 0; i < rigidBodys.Count; i++)
        {
            yield return wait;
            StartCoroutine(GoAwayCoroutine(i));
        }

        yield return new WaitForSeconds(goAwayDuration);
    }

    private IEnumerator GoAwayCoroutine(int index)
    {
        // The effect is parented to the player's transform, so it moves with the ship.
        GameObject clone = Instantiate(hyperDriveFX, players[index].trsf);

        // The ship index is cast to Owner, so index 0 maps to the first Owner value, and so on.
        clone.GetComponent<ParticlesMultiplayerColor>().SetOwner((Owner)index);
        clone.SetActive(true);
        float value = 0f;

        while (value <= 1f)
        {
            // The curve's output is scaled to 16 world units of vertical travel above the ending
            // position.
            float y = goAwayCurve.Evaluate(value) * 16f;
            rigidBodys[index].MovePosition(new Vector2(endingPositions[index].x, endingPositions[index].y + y));
            yield return waitFixedUpdate;
            // Progress is normalized: with goAwayDuration 2 and a fixed step of 0.02, the loop
            // runs about 100 physics steps; because the test is <= 1, the curve's end value is
            // also applied.
            value += Time.fixedDeltaTime / goAwayDuration;
        }
    }

    private IEnumerator HyperDriveLoadSoundCoroutine()
    {
        int audioSourceIndex = SoundPlayer.instance.PlaySound(hyperDriveLoadSound);
        // Both curves are evaluated in seconds since the sound started, not on a 0 to 1 scale, so
        // their time axes must span hyperDriveLoadSoundDuration.
        for (float time = 0f; time < hyperDriveLoadSoundDuration; time += Time.deltaTime)
        {
            float pitch = hyperDriveLoadSoundPitchCurve.Evaluate(time);
            float volume = hyperDriveLoadSoundVolumeCurve.Evaluate(time);

            SoundPlayer.instance.SetAudioVolumeAndPitch(audioSourceIndex, volume, pitch);
            yield return null;
        }
        SoundPlayer.instance.StopSound(ref audioSourceIndex);
    }
}
