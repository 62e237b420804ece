/*
 * On-screen cursor for one player, shown only while that player's input has a mouse. Initialize
 * hides it, puts it on the player's layer, reads the sensitivity and subscribes to controller
 * changes, and OnChangeController shows or hides it to match. While shown, it is parented to the
 * level manager and kept inside the bounds of the layer chosen by the player's switch stat. While
 * hidden, it sits at the player's origin.
 */
using UnityEngine;

public class PlayerCursor : MonoBehaviour {
    
    public float cursorSensitivity;

    private Vector2 position;
    private Transform trsf;
    
    private PlayerManager playerManager;

    private Vector2 cursorBoundsX;
    private Vector2 cursorBoundsY;

    public void Initialize(PlayerManager _playerManager) {

        playerManager = _playerManager;
        trsf = transform;

        gameObject.SetActive(false);

        int index = _playerManager.playerIndex;

        gameObject.layer = GameManager.playerLayers[index];

        if (RewiredManager.instance != null) {
            cursorSensitivity = RewiredManager.instance.GetInGameMouseSensitivity(index);
        }

        // The event is static, so OnDestroy removes the handler; otherwise the event would keep
        // calling a destroyed cursor.
        RewiredManager.OnChangeController += OnChangeController;
    }

    private void OnDestroy() {

        RewiredManager.OnChangeController -= OnChangeController;
    }

    private void OnChangeController() {
        
        if (!playerManager.isReady) return;

        if (playerManager.playerInput.HasMouse()) {
            
            if (!gameObject.activeSelf) {
                
                Enable(true);
            }

        } else {

            if (gameObject.activeSelf) {

                Enable(false);
            }
        }
    }

    public void Enable(bool enable) {
        
        if (enable) {

            trsf.SetParent(GameManager.instance.levelManager.transform);

            trsf.localPosition = playerManager.trsf.localPosition;

            position = trsf.localPosition;

            SetCursorBounds();

        } else {
            
            trsf.SetParent(playerManager.trsf);

            trsf.localPosition = new Vector3(0f, 0f, 0f);
        }

        gameObject.SetActive(enable);
    }

    public Vector2 GetPosition() {

        return position;
    }

    /// <summary>
    /// Shifts the cursor by the offset and recomputes the bounds for the new layer without
    /// clamping; CursorUpdate clamps it on its next call.
    /// </summary>
    public void OnSwitch(Vector2 offset) {

        if (!playerManager.playerInput.HasMouse()) return;

        SetCursorBounds();

        position += offset;

        trsf.localPosition = position;
    }

    private void SetCursorBounds() {

        // Bounds reach 2 units past the layer horizontally and 1 vertically: a layer spanning x -8
        // to 8 gives a cursor x range of -10 to 10.
        Vector2 playerOffset = new Vector2(-2f, 2f);
        Vector2 cameraOffset = new Vector2(-1f, 1f);

        if (playerManager.switchStat) {

            cursorBoundsX = new Vector2(LevelManager.layer1Bounds.min.x, LevelManager.layer1Bounds.max.x);
            cursorBoundsX += playerOffset;

            cursorBoundsY = new Vector2(LevelManager.layer1Bounds.min.y, LevelManager.layer1Bounds.max.y);
            cursorBoundsY += cameraOffset;

        } else {
            
            cursorBoundsX = new Vector2(LevelManager.layer2Bounds.min.x, LevelManager.layer2Bounds.max.x);
            cursorBoundsX += playerOffset;

            cursorBoundsY = new Vector2(LevelManager.layer2Bounds.min.y, LevelManager.layer2Bounds.max.y);
            cursorBoundsY += cameraOffset;
        }
    }

    public void CursorUpdate() {

        // Reads the transform back first so that moves made elsewhere, such as by OnSwitch, are
        // kept. The move input times sensitivity is then added and each axis is clamped.
        position = trsf.localPosition;

        position += playerManager.playerInput.move * cursorSensitivity;

        position.x = Mathf.Clamp(position.x, cursorBoundsX.x, cursorBoundsX.y);
        position.y = Mathf.Clamp(position.y, cursorBoundsY.x, cursorBoundsY.y);

        trsf.localPosition = position;
    }
}
