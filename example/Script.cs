using System;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>The example's script: what a player does with the menus, from the options' choices.</summary>
    public partial class GameHost
    {
        /// <summary>The named menu, once it is open and ready for input.</summary>
        public MenuBase OpenMenu(string name) => UnityEngine.Object.FindObjectsOfType<MenuBase>().FirstOrDefault(m => m.name == name && m.isOpen && !m.isOpening);

        public bool IsOpen(string name) => OpenMenu(name) != null;

        /// <summary>Boots through the logos and, on a first launch, the intro's four steps; true once the main menu is open.</summary>
        public bool BootToMainMenu(float maxSeconds = 120f)
        {
            if (!RunUntil(() => IsOpen("IntroMenuLanguage") || IsOpen("HomeMenu") || IsOpen("ConnectionFailMenu"), maxSeconds)) return false;
            if (IsOpen("ConnectionFailMenu")) return false;
            if (IsOpen("IntroMenuLanguage"))
            {
                Choose(new[] { "English", "French", "German", "Spanish" }[options.Language]);
                RunUntil(() => IsOpen("IntroMenuController"), 10f);
                Choose(new[] { "Keyboard", "Mouse", "Gamepad" }[options.Controller]);
                RunUntil(() => IsOpen("IntroMenuDifficulty"), 10f);
                Choose(Enum.GetName(typeof(Difficulty), options.Difficulty));
                RunUntil(() => IsOpen("IntroMenuReady"), 10f);
                Choose("Ready");
            }
            return RunUntil(() => IsOpen("HomeMenu"), maxSeconds);
        }
    }
}
