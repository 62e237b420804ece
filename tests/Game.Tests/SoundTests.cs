/*
 * Exercises SoundPlayer's pool of voices, SoundManager's music changes and mixer volumes, and two
 * tool scripts. Each test starts from the main menu, where BootToMenu has stopped all sounds so
 * that voice use starts from empty. host.Playing, host.Music and host.MixerValue read the live
 * state as sound names, tracks labelled with their volumes, and mixer floats. Time moves only
 * through RunSeconds and Engine.Step, so each wait has to cover the clip or fade it waits on.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoundTests
    {
        static GameHost BootToMenu(Launch launch)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            SoundPlayer.instance.StopAllSounds();
            return host;
        }

        [Fact]
        public void SoundsPlayWithinTheirVoicesThenEndAndFreeThem()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            SoundData blip = host.Sound("blip");
            // The first two plays get different voice indices. The third returns the first play's
            // index while only two blips are listed, so with both voices busy it restarts the
            // first one.
            int first = SoundPlayer.instance.PlaySound(blip), second = SoundPlayer.instance.PlaySound(blip);
            Assert.NotEqual(first, second);
            Assert.Equal(first, SoundPlayer.instance.PlaySound(blip));
            Assert.Equal(new[] { "blip", "blip" }, host.Playing());
            // After 1.1 s nothing is playing, both voices are free, and a new sound takes the
            // first index again.
            host.RunSeconds(1.1f);
            Assert.Empty(host.Playing());
            Assert.Equal(first, SoundPlayer.instance.PlaySound(host.Sound("other")));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AMusicChangeFadesTheOldTrackOutThenCrossfadesItsLayers()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // Four seconds let the menu music reach full volume. Music() lists each track with its
            // volume in parentheses.
            host.RunSeconds(4f);
            Assert.Equal("menu music (1.00)", host.Music());
            SoundManager sound = MainManager.instance.soundManager;
            // The call passes two 60 s layers and two 1 s durations. At 0.5 s the menu track is
            // still fading out; by 2.2 s the new pair plays with only the first layer audible.
            sound.ChangeMusic(Wiring.Clip("calm", 60f), Wiring.Clip("action", 60f), 1f, 1f);
            host.RunSeconds(0.5f);
            Assert.InRange(host.MusicSources[0].volume, 0.1f, 0.9f);
            Assert.Equal("menu music", host.MusicSources[0].clip.name);
            host.RunSeconds(1.7f);
            Assert.Equal("calm (1.00) + action (0.00)", host.Music());
            // CrossFade(1f, 1) moves the volume from layer 0 to layer 1, and the switch is
            // complete after 1.1 s.
            sound.dynamicMusicPlayer.CrossFade(1f, 1);
            host.RunSeconds(1.1f);
            Assert.Equal("calm (0.00) + action (1.00)", host.Music());
        }

        [Fact]
        public void TheVolumesReachTheMixerAndMenuModeSilencesOnlyTheGameSounds()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            SaveManager.instance.preferences.mainVolume = 0.5f;
            SaveManager.instance.preferences.musicVolume = 0.25f;
            // SetVolumes writes the main and music preferences to the mixer in decibels.
            // SoundVolume still reads -144 until EnterMenu(false); after that, both the sound and
            // UI sound groups take the sound preference.
            MainManager.instance.soundManager.SetVolumes();
            Assert.Equal(MathUtilities.LinearToDecibel(0.5f), host.MixerValue("MainVolume"));
            Assert.Equal(MathUtilities.LinearToDecibel(0.25f), host.MixerValue("MusicVolume"));
            Assert.Equal(-144f, host.MixerValue("SoundVolume"));
            MainManager.instance.EnterMenu(false);
            host.RunSeconds(0.6f);
            Assert.Equal(MathUtilities.LinearToDecibel(SaveManager.instance.preferences.soundVolume), host.MixerValue("SoundVolume"));
            Assert.Equal(MathUtilities.LinearToDecibel(SaveManager.instance.preferences.soundVolume), host.MixerValue("UISoundVolume"));
        }

        [Fact]
        public void TheSecretSongAndTheUISoundsAnswerTheirUser()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // The secret song must switch the music to the cheese track and set the Secret1
            // achievement.
            Assert.True(host.RunTool("SecretSong"));
            Assert.Contains("cheese music", host.Music());
            Assert.True(Steamworks.SteamUserStats.GetAchievement("Secret1", out bool unlocked) && unlocked);
            Assert.True(host.RunTool("UISounds"));
            Assert.Empty(Engine.Exceptions);
        }

        // The overlay's main-volume fade used the sound-volume fade's handle, so each cancelled the other.
        [Fact]
        public void TheOverlaysMainVolumeFadeLeavesTheMenuSoundFadeRunning()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            SoundManager sound = MainManager.instance.soundManager;
            // Leaving menu mode and then entering it again one step later starts the sound-volume
            // fade toward -144. The main-volume fade started right after must leave it running, so
            // after one second both groups reach their own targets.
            sound.EnterMenu(false);
            host.RunSeconds(0.6f);
            sound.EnterMenu(true);
            Engine.Step(1);
            sound.SetMainVolume(0.5f, 0.5f);
            host.RunSeconds(1f);
            Assert.Equal(-144f, host.MixerValue("SoundVolume"));
            Assert.Equal(MathUtilities.LinearToDecibel(0.5f), host.MixerValue("MainVolume"));
        }

        // A free voice kept the fade-in of its last sound, which went on writing the new sound's volume.
        [Fact]
        public void AVoiceReusedAfterAFadeInPlaysTheNewSoundAtItsOwnVolume()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            SoundData shortSound = host.Sound("short");
            // The 0.2 s clip ends long before its 2 s fade-in would, so at 0.3 s its voice is free
            // in mid-fade and the next sound takes it.
            shortSound.clip = Wiring.Clip("short", 0.2f);
            int faded = SoundPlayer.instance.PlaySoundFadeIn(shortSound, 2f);
            host.RunSeconds(0.3f);
            Assert.Equal(faded, SoundPlayer.instance.PlaySound(host.Sound("next")));
            host.RunSeconds(0.3f);
            AudioSource voice = SoundPlayer.instance.GetComponents<AudioSource>()[faded];
            // Full volume on the reused voice shows that the old fade no longer writes to it.
            Assert.Equal(1f, voice.volume);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
