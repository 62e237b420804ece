/*
 * Groups everything tied to one player weapon: its name, its sprites and materials for game and
 * UI, its skin, its normal and overclock weapon prefabs, and its sound.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerWeaponData", menuName = "ScriptableObjects/Weapons/PlayerWeapon", order = 0)]
public class PlayerWeaponData : ScriptableObject
{
    public string weaponName;
    public Sprite sprite;
    public Material material;
    public Material uiMaterial;
    public Sprite collectableSprite;
    public GameObject skin;
    public GameObject weapon;
    public GameObject overClockWeapon;
    public SoundData soundData;
}
