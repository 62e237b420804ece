/*
 * Draws the ship through a pair of renderers, the player one and the other one, either sprites or
 * meshes. In multiplayer each camera's precull event shows the player renderer only to the camera
 * whose index matches this player and the other renderer to the rest. Color and alpha go through
 * MaterialPropertyBlocks on both renderers. It also gates the reactor effect and toggles
 * visibility for blinking.
 */
using UnityEngine;

public class PlayerSkin : MonoBehaviour
{

    //------ Attributes
    #region Attributes
    #endregion


    //------ Parameters/Datas
    #region Parameters/Datas
    public ReactorEffectBase reactorEffect;

    #endregion


    //------ Referencies
    #region Referencies
    [SerializeField] GameObject playerGameObject = null;
    [SerializeField] GameObject otherGameObject = null;
    [SerializeField] SpriteRenderer playerSpriteRenderer = null;
    [SerializeField] SpriteRenderer otherSpriteRenderer = null;
    [SerializeField] MeshRenderer playerMeshRenderer = null;
    [SerializeField] MeshRenderer otherMeshRenderer = null;

    /// <summary>
    /// Shader property ID for _Color, written into both property blocks.
    /// </summary>
    int colorID = Shader.PropertyToID("_Color");
    [SerializeField] Material multiPlayerMaterial = null;
    [SerializeField] Material multiPlayerMeshMaterial = null;

    /// <summary>
    /// Chooses between the mesh and sprite renderer pairs when initializing.
    /// </summary>
    [SerializeField] bool useMesh=default;

    [Space]

    public Vector3 fxPosition;
    public Vector3 shieldScale;

    Renderer playerRenderer;
    Renderer otherRenderer;

    MaterialPropertyBlock playerPropertyBlock;
    MaterialPropertyBlock otherPropertyBlock;

    /// <summary>
    /// Gate that lets PlayReactorEffect and StopReactorEffect act only after EnableReactorEffect.
    /// </summary>
    bool enableReactorEffect;

    /// <summary>
    /// Null until SetColor runs; SetAlpha reads it.
    /// </summary>
    Color? assignedColor;

    #endregion


    //------ Actions
    #region Actions

    #endregion


    //------ Functions
    #region MonoBehaviour Functions

    int playerIndex;
    int playersCount;
    public void Initialize(int _playerIndex)
    {
        reactorEffect.Initialize();

        EnableMeshMode(useMesh);

        playersCount = MainManager.instance.playersCount;
        enableReactorEffect = false;

        if (playersCount > 1)
        {
            playerIndex = _playerIndex;

            playerSpriteRenderer.material = multiPlayerMaterial;
            playerMeshRenderer.material = multiPlayerMeshMaterial;

            reactorEffect.SetLayer(playerIndex);

            // Renderers stay disabled from EnableMeshMode until the first precull event picks
            // which one each camera sees.
            CameraPrecull.OnPrecullEvent += OnPrecullEvent;
        }
        else
        {
            otherGameObject.SetActive(false);
            // With one player only the player renderer is drawn and the other object is turned
            // off.
            playerRenderer.enabled = true;
        }
    }

    public void InitializeForCinematic(int _playerIndex)
    {
        // playersCount is left at its default, so Enable and InverseEnable touch only the player
        // object, and OnDestroy does not unsubscribe.
        EnableMeshMode(useMesh);
        playerRenderer.enabled = true;

        reactorEffect.Initialize();
        otherGameObject.SetActive(false);

        SetColor(MainManager.instance.playersColors.colors[_playerIndex]);
        reactorEffect.ChangeHue(MainManager.instance.playersColors.hues[_playerIndex]);

        // The cinematic skin starts inactive and fully transparent.
        gameObject.SetActive(false);
        SetAlpha(0f);
    }

    private void OnDestroy()
    {
        // Unsubscribes under the same condition as Initialize subscribed.
        if (playersCount > 1)
            CameraPrecull.OnPrecullEvent -= OnPrecullEvent;
    }
    #endregion

    public void SetColor(Color color)
    {
        // Remembered so SetAlpha can change the alpha of this color.
        assignedColor = color;
        playerPropertyBlock.SetColor(colorID, color);
        playerRenderer.SetPropertyBlock(playerPropertyBlock);
        otherPropertyBlock.SetColor(colorID, color);
        otherRenderer.SetPropertyBlock(otherPropertyBlock);
    }

    public void SetAlpha(float alpha)
    {
        // The alpha goes onto the color last set by SetColor, else the sprite renderer's color, even in mesh mode.
        Color color = assignedColor ?? playerSpriteRenderer.color;
        color.a = alpha;
        playerPropertyBlock.SetColor(colorID, color);
        playerRenderer.SetPropertyBlock(playerPropertyBlock);
        otherPropertyBlock.SetColor(colorID, color);
        otherRenderer.SetPropertyBlock(otherPropertyBlock);
    }

    public void Enable(bool enable)
    {
        playerGameObject.SetActive(enable);

        if (playersCount > 1)
            otherGameObject.SetActive(enable);
    }

    #region Reactor Behaviour
    public void EnableReactorEffect()
    {
        enableReactorEffect = true;
        reactorEffect.Play();
    }

    public void DisableReactorEffect()
    {
        enableReactorEffect = false;
        reactorEffect.Stop();
    }

    public void PlayReactorEffect()
    {
        // PlayerShipController calls Play and Stop every physics step, so the gate keeps it from
        // restarting a reactor turned off by DisableReactorEffect.
        if (enableReactorEffect) reactorEffect.Play();
    }

    public void StopReactorEffect()
    {
        if (enableReactorEffect) reactorEffect.Stop();
    }

    #endregion

    public void InverseEnable()
    {
        // Flipping active state each call makes InvulnerableCoroutine's blink.
        playerGameObject.SetActive(!playerGameObject.activeSelf);

        if (playersCount > 1)
            otherGameObject.SetActive(!otherGameObject.activeSelf);
    }

    #region MeshMode

    public void EnableMeshMode(bool enableMeshMode)
    {
        // All four renderers start disabled; visibility is decided afterwards by Initialize or
        // OnPrecullEvent.
        playerMeshRenderer.enabled = false;
        otherMeshRenderer.enabled = false;
        playerSpriteRenderer.enabled = false;
        otherSpriteRenderer.enabled= false;

        if (enableMeshMode)
        {
            playerRenderer = playerMeshRenderer;
            otherRenderer = otherMeshRenderer;
        }
        else
        {
            playerRenderer = playerSpriteRenderer;
            otherRenderer = otherSpriteRenderer;
        }

        CreateProperyBlocks();
    }

    void CreateProperyBlocks()
    {
        if (playerPropertyBlock == null)
            playerPropertyBlock = new MaterialPropertyBlock();

        if (otherPropertyBlock == null)
            otherPropertyBlock = new MaterialPropertyBlock();

        // Loads each renderer's current block values into the reused blocks before colors are
        // written.
        playerRenderer.GetPropertyBlock(playerPropertyBlock);
        otherRenderer.GetPropertyBlock(otherPropertyBlock);
    }

    void OnPrecullEvent(int index)
    {
        // The camera index decides which renderer is drawn for that camera.
        if(index==playerIndex)
        {
            playerRenderer.enabled = true;
            otherRenderer.enabled = false;
        }
        else
        {
            playerRenderer.enabled = false;
            otherRenderer.enabled = true;
        }
    }
    #endregion
}
