/*
 * Checks persistence through SaveManager and text lookup through LocalizationManager. Most tests
 * change live data, save, and then boot again on the same Launch so the values come back from
 * disk. SaveAndWait subscribes to OnSave, calls Save, steps the host until an event passes true,
 * and unsubscribes; the |= keeps done true once any event has reported finishing. Other tests
 * write or break files in the Launch folders directly, to load a single-file save or to make a
 * write fail.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Example;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveAndLocalizationTests
    {
        static void SaveAndWait(GameHost host)
        {
            bool done = false;
            SaveManager.SaveEvent onSave = finish => done |= finish;
            SaveManager.OnSave += onSave;
            SaveManager.instance.Save();
            // The RunUntil result is ignored, so a save that never reports finishing simply
            // returns after five seconds, and the caller's asserts are what catch it.
            host.RunUntil(() => done, 5f);
            SaveManager.OnSave -= onSave;
        }

        [Fact]
        public void SaveThenLoadRoundTripsTheThreeFiles()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            SaveManager.instance.preferences.musicVolume = 0.25f;
            SaveManager.instance.progression.levels[1] = 2;
            SaveManager.instance.savedScore.storyModeScores1P[0] = new ScoreData(1234, 5, 1, 2, 1);
            // One value is changed in each of preferences, progression and saved score, so a
            // reload that drops any of the three fails.
            SaveAndWait(host);

            host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.Equal(0.25f, SaveManager.instance.preferences.musicVolume);
            Assert.Equal(2, SaveManager.instance.progression.levels[1]);
            Assert.Equal(1234, SaveManager.instance.savedScore.storyModeScores1P[0].score);
        }

        [Fact]
        public void AnOldSaveIsTakenOverWhenNoneExists()
        {
            using var launch = new Launch();
            Directory.CreateDirectory(launch.Folder);
            // The single-file save is a GameDatas serialized with BinaryFormatter into save.inch.
            // It is written before any boot, so no per-part files exist yet.
            var old = new GameDatas(new Preferences { firstGameLaunch = false, language = 2 }, new Progression { infiniteModeUnlocked = true }, new SavedScore());
#pragma warning disable SYSLIB0011
            using (FileStream file = File.Create(Path.Combine(launch.Folder, "save.inch"))) new BinaryFormatter().Serialize(file, old);
#pragma warning restore SYSLIB0011

            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(SaveManager.instance.progression.infiniteModeUnlocked);
            Assert.Equal(2, SaveManager.instance.preferences.language);
            // Besides loading the old values, the boot writes progression.inch under the Cloud
            // subfolder, so the taken-over data is persisted in the per-file layout.
            Assert.True(File.Exists(Path.Combine(launch.SteamFolder, "Cloud", "progression.inch")));
        }

        [Fact]
        public void UnlockAllAndResetSaveRewriteTheFiles()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            // UnlockAll persists without an explicit Save. The half-second run lets that write
            // finish before the reboot reads it.
            SaveManager.instance.UnlockAll();
            host.RunSeconds(0.5f);
            host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(SaveManager.instance.progression.infiniteModeUnlocked);
            // After unlocking, every entry in levels reads 5.
            Assert.All(SaveManager.instance.progression.levels, level => Assert.Equal(5, level));

            // ResetSave persists as well. The next boot then treats the save as a first launch and
            // opens the intro's language menu.
            SaveManager.instance.ResetSave();
            host.RunSeconds(0.5f);
            host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.Contains(host.Events, e => e == "menu opened: intro: language");
            Assert.False(SaveManager.instance.progression.infiniteModeUnlocked);
        }

        [Fact]
        public void AFailedWriteDoesNotBlockLaterSaves()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            string preferences = Path.Combine(launch.SteamFolder, "preferences.inch");
            // Replacing the preferences file with a directory of the same name makes its write
            // throw. The exception is expected here, so this test has no final empty-exceptions
            // check.
            File.Delete(preferences);
            Directory.CreateDirectory(preferences);
            SaveManager.instance.Save();
            host.RunSeconds(0.2f);
            Assert.NotEmpty(Engine.Exceptions);

            // With the directory removed, the next save must finish and write the file again.
            Directory.Delete(preferences);
            SaveAndWait(host);
            Assert.True(File.Exists(preferences));
        }

        [Fact]
        public void SwitchingLanguageRewritesTheTexts()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            // Wiring builds a bare TextMeshProUGUI, and the handler's fields are set by name
            // through Set before activation. Activating the object fills the label from the
            // current language.
            var text = Wiring.Make<TextMeshProUGUI>("Label");
            text.gameObject.Add<LocalizedTextHandler>().Set("localizedTextKey", "controls").Set("localizedTextType", LocalizedTextType.UI).Set("textMeshProUGUI", text);
            text.gameObject.SetActive(true);
            Assert.Equal("Controls", text.text);

            // Loading language 1 rewrites the label that is already active, without activating it
            // again.
            LocalizationManager.instance.LoadLocalizedText(1);
            Assert.Equal("Commandes", text.text);
            Assert.Equal("Difficile", LocalizationManager.instance.GetLocalizedText("Hard", LocalizedTextType.Generic));
            // A missing key returns null; it neither throws nor echoes the key.
            Assert.Null(LocalizationManager.instance.GetLocalizedText("no such key", LocalizedTextType.UI));
        }
    }
}
