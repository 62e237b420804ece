/*
 * Keeps a capsule collider on the player's position that stretches back along the ship's velocity,
 * covering the path travelled in the last physics step. Hits it receives are forwarded to
 * PlayerManager, and then the collider is switched off for coolDown seconds.
 */
using System.Collections;
using UnityEngine;

public class PlayerMovingCollider : MonoBehaviour, IDamageable,
    IFixedUpdatable
{
    //------ Attributes
    #region Attributes
    [SerializeField] float coolDown = 0;
    #endregion


    //------ Parameters/Datas
    #region Parameters/Datas
    #endregion


    //------ Referencies
    #region Referencies
    Transform trsf;
    Rigidbody2D playerRigidBody;
    CapsuleCollider2D coll;

    float playerColliderSize;

    PlayerManager playerManager;
    #endregion


    //------ Actions
    #region Actions

    #endregion


    //------ Functions
    #region MonoBehaviour Functions
    Transform transformToFollow;
    public void Initialize(Rigidbody2D rgdBody, float colliderSize, PlayerManager _playerManager, Transform follow)
    {
        playerManager = _playerManager;

        playerRigidBody = rgdBody;

        trsf = transform;

        coll = GetComponent<CapsuleCollider2D>();

        // The capsule width is the player circle's diameter.
        playerColliderSize = colliderSize * 2;

        waitCoolDown = new WaitForSeconds(coolDown);

        transformToFollow = follow;
        // Sharing the followed transform's parent makes copying localPosition in DoFixedUpdate
        // place both at the same spot.
        trsf.parent = transformToFollow.parent;
    }

    public void Hit(int damages, HitType hitType, Owner owner)
    {
        playerManager.Hit(damages, hitType, owner);

        // Switching the collider off also stops DoFixedUpdate from moving or resizing it until the
        // cooldown ends.
        StartCoroutine(CoolDownCoroutine());
    }

    
    public void DoFixedUpdate()
    {
        if (!coll.enabled) return;

        trsf.localPosition = transformToFollow.localPosition;

        // Distance covered in one step, e.g. speed 10 and step 0.02 give 0.2. With radius 0.5 the
        // size is (1, 1.2) and the offset 0.1.
        float distance = playerRigidBody.velocity.magnitude * Time.fixedDeltaTime;
        coll.size = new Vector2(playerColliderSize, distance + playerColliderSize);
        coll.offset = new Vector2(0, distance * .5f);

        // Local up points opposite the velocity, so the positive offset extends the capsule behind
        // the ship.
        trsf.up = -playerRigidBody.velocity.normalized;
    }

    WaitForSeconds waitCoolDown;
    IEnumerator CoolDownCoroutine()
    {
        coll.enabled = false;

        yield return waitCoolDown;

        coll.enabled = true;
    }
    #endregion
}
