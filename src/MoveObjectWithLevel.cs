/*
 * Scrolls this object downward every frame at levelManager.speed units per second.
 */
using UnityEngine;

public class MoveObjectWithLevel : MonoBehaviour
{
    static readonly Vector3 down = new Vector3(0.0f, -1.0f, 0.0f);

    LevelManager levelManager;
    Transform trsf;

    void Awake()
    {
        // GameManager.instance must already exist at Awake, because its level manager is cached
        // here.
        levelManager = GameManager.instance.levelManager;
        trsf = transform;
    }

    void Update()
    {
        trsf.localPosition += down * levelManager.speed * Time.deltaTime;
    }
}
