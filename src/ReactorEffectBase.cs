/*
 * Base for reactor effects, where every virtual method does nothing, so a subclass overrides only
 * what it uses. SetLayer moves the listed objects onto the layer that GameManager.playerLayers
 * holds for the given player index.
 */
using UnityEngine;

public class ReactorEffectBase : MonoBehaviour
{
    [SerializeField]
    private GameObject[]            playerLayerSpecificObjects = null;

    public virtual void Initialize() { }

    public void SetLayer(int playerIndex)
    {
        int playerLayer = GameManager.playerLayers[playerIndex];

        for (int i = 0; i < playerLayerSpecificObjects.Length; i++)
        {
            playerLayerSpecificObjects[i].layer = playerLayer;
        }
    }
    public virtual void Initialize(float RefVelocity) { }
    public virtual void UpdateReactor(Vector2 speed) { }
    public virtual void Play() { }
    public virtual void Stop() { }
    public virtual void ChangeHue(float hue) { }
    public virtual void ChangeAlpha(float alpha) { }
}
