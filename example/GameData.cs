using System.Linq;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    /// <summary>The data assets the editor's MainManager holds: the levels and the player ships.</summary>
    public partial class GameHost
    {
        public static readonly string[] LevelScenes = { "Level0", "Level1", "Level2", "Level3", "Level4", "Level5", "Level6" };
        public const int ShipsCount = 8;

        /// <summary>A blank placeholder sprite.</summary>
        public static Sprite Blank(string name) => new Sprite { name = name };

        void MakeGameData(MainManager main)
        {
            main.levelsData = Asset<LevelsData>("LevelsData");
            main.levelsData.levelsNames = LevelScenes.Select((s, i) => "Level " + i).ToArray();
            main.levelsData.scenesNames = LevelScenes.ToArray();
            main.playerWeaponDatas = Enumerable.Range(0, ShipsCount).Select(MakeShipData).ToArray();
        }

        PlayerWeaponData MakeShipData(int index)
        {
            var ship = Asset<PlayerWeaponData>("Ship" + index);
            ship.weaponName = "Ship " + index;
            ship.sprite = Blank("Ship" + index);
            ship.collectableSprite = Blank("ShipCollectable" + index);
            ship.material = new Material(Shader.Find("Ship"));
            ship.uiMaterial = new Material(Shader.Find("UI/Ship"));
            ship.soundData = Sound("ship " + index);
            MakeShipPrefabs(ship, index);
            return ship;
        }

        /// <summary>The ship's skin, weapon and overclock weapon prefabs (made by the ship's own part).</summary>
        partial void MakeShipPrefabs(PlayerWeaponData ship, int index);
    }
}
