/*
 * One placeable chunk of level content. Initialize is called once at load. It gives the block's
 * checkpoint its phase and block index, initializes child level components, keeps the triggers
 * that accept initialization sorted by height, and hides the block. Each time LevelManager places
 * the block, Enable sets the horizontal positions of the two layers and enables components and
 * triggers. While the block is active, FixedUpdate steps its triggers from lowest to highest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class LevelBlock : MonoBehaviour
{
    [HideInInspector]
    public Transform trsf;

    public Transform layer1;
    public Transform layer2;

    [SerializeField]
    private bool randomizeLayersPositions;

    private List<Trigger> triggers = new List<Trigger>();
    private LevelComponent[] levelComponents;
    private int levelComponentLength;
    private int triggersCount;

    public void Initialize(int phaseIndex, int phaseStatIndex)
    {
        CheckPoint checkPoint = GetComponentInChildren<CheckPoint>();
        if (checkPoint != null)
        {
            // Lets a checkpoint restart the level at this exact phase and block.
            checkPoint.phase = phaseIndex;
            checkPoint.phaseStat = phaseStatIndex;
        }

        // Cached once here, so Enable later works on the same set of components.
        levelComponents = GetComponentsInChildren<LevelComponent>();
        levelComponentLength = levelComponents.Length;
        for (int i = 0; i < levelComponentLength; i++)
        {
            levelComponents[i].Initialize();
        }

        Trigger[] componentsInChildren = GetComponentsInChildren<Trigger>();
        triggersCount = componentsInChildren.Length;

        for (int i = 0; i < triggersCount; i++)
        {
            // Triggers whose Initialize returns false are dropped and never enabled or updated.
            if (componentsInChildren[i].Initialize())
            {
                triggers.Add(componentsInChildren[i]);
            }
        }
        // The count is reset from the filtered list, because the earlier value counted every
        // trigger found.
        triggersCount = triggers.Count;
        triggers.Sort(new SortTrigger());

        trsf = transform;
        // Kept hidden until LevelManager.SetNewBlock places and activates it.
        gameObject.SetActive(false);
    }

    public void Enable()
    {
        if (randomizeLayersPositions)
        {
            // Roughly half the time the two layers swap horizontal slots; only x changes, and y
            // and z are kept.
            if (Random.value > 0.5f)
            {
                layer1.position = new Vector3(LevelManager.layer1Position.x, layer1.position.y, layer1.position.z);
                layer2.position = new Vector3(LevelManager.layer2Position.x, layer2.position.y, layer2.position.z);
            }
            else
            {
                layer2.position = new Vector3(LevelManager.layer1Position.x, layer2.position.y, layer2.position.z);
                layer1.position = new Vector3(LevelManager.layer2Position.x, layer1.position.y, layer1.position.z);
            }
        }
        else
        {
            layer1.position = new Vector3(LevelManager.layer1Position.x, layer1.position.y, layer1.position.z);
            layer2.position = new Vector3(LevelManager.layer2Position.x, layer2.position.y, layer2.position.z);
        }

        for (int i = 0; i < levelComponentLength; i++)
        {
            levelComponents[i].Enable();
        }
        for (int i = 0; i < triggersCount; i++)
        {
            triggers[i].Enable();
        }
    }

    private void FixedUpdate()
    {
        // Walks triggers in the sorted order, so lower triggers are updated first.
        for (int i = 0; i < triggersCount; i++)
        {
            triggers[i].DoFixedUpdate();
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Editor boxes: blue at 12 by 16 and grey at 8.4 by 15, centered on each layer.
        Gizmos.DrawWireCube(layer1.transform.position, new Vector3(12f, 16f, 0f));
        Gizmos.DrawWireCube(layer2.transform.position, new Vector3(12f, 16f, 0f));

        Gizmos.color = Color.grey;
        Gizmos.DrawWireCube(layer1.transform.position, new Vector3(8.4f, 15f, 0f));
        Gizmos.DrawWireCube(layer2.transform.position, new Vector3(8.4f, 15f, 0f));
    }

    private class SortTrigger : IComparer<Trigger>
    {
        int IComparer<Trigger>.Compare(Trigger a, Trigger b)
        {
            // Heights are truncated to whole units, so triggers at y 2.3 and 2.9 compare equal.
            // List.Sort is not stable, so their relative order is not fixed.
            int positionA = (int)a.trsf.position.y;
            int positionB = (int)b.trsf.position.y;

            return positionA > positionB ? 1 : positionA < positionB ? -1 : 0;
        }
    }
}
