/*
 * One row of cargos in phase 0. Initialize drops the whole group with -1 when the current
 * difficulty is below the group's. Otherwise it sets up each cargo with the mobToSpawn entry at
 * the same index and returns their combined life. Boss03 calls SetGroupStat to make one random
 * live cargo vulnerable and the rest active. It reads isFinished, which cargos refresh through
 * CheckIfFinished as they die.
 */
using UnityEngine;
using System.Collections.Generic;

public class Boss03CargoGroup : MonoBehaviour
{
    [SerializeField]
    private Boss03Cargo[] cargos;
    [SerializeField]
    private Boss03CargoMobToSpawn[] mobToSpawn;
    [SerializeField]
    private PooledObjectData cargoVulnerableFeedBack;
    [SerializeField]
    private Difficulty difficulty;

    [HideInInspector]
    public ObjectPool cargoVulnerableFeedBackPool;
    [HideInInspector]
    public bool isFinished;
    private Transform trsf;

    public int Initialize(Boss03 parentBoss)
    {
        if (MainManager.instance.difficulty < difficulty)
            return -1;

        cargoVulnerableFeedBackPool = GameManager.instance.poolManager.GetPool(cargoVulnerableFeedBack, Owner.none);
        trsf = transform;

        int _lifeCount = 0;
        for (int i = 0; i < cargos.Length; i++)
        {
            _lifeCount += cargos[i].Initialize(parentBoss);
            cargos[i].SetSpecialReferencies(this);
            // mobToSpawn needs at least as many entries as cargos, matched by index.
            cargos[i].SetMobToSpawn(mobToSpawn[i]);
        }
        return _lifeCount;
    }

    public void Enable()
    {
        gameObject.SetActive(true);
        isFinished = false;

        for (int i = 0; i < cargos.Length; i++)
            cargos[i].Enable(true);
    }

    public void Reset()
    {
        for (int i = 0; i < cargos.Length; i++)
            cargos[i].ResetBossPart();
    }

    public void SetPosition(float p)
    {
        trsf.localPosition = new Vector3(0, p, 0);
    }

    public void SetGroupStat()
    {
        List<int> _cargoActive = new List<int>();
        for (int i = 0; i < cargos.Length; i++)
        {
            if (cargos[i].isActive)
                _cargoActive.Add(i);
        }

        // A lone survivor is always the vulnerable one.
        if (_cargoActive.Count == 1)
        {
            cargos[_cargoActive[0]].SetStat(CargoStat.vulnerable, true);
            return;
        }

        // The upper bound is exclusive, so 3 live cargos give 0, 1 or 2. With no live cargos the
        // loop does nothing.
        int _vulnerableCargoInList = Random.Range(0, _cargoActive.Count);
        for (int i = 0; i < _cargoActive.Count; i++)
        {
            if (i == _vulnerableCargoInList)
                cargos[_cargoActive[i]].SetStat(CargoStat.vulnerable, true);
            else
                cargos[_cargoActive[i]].SetStat(CargoStat.active, true);
        }
    }

    public void CheckIfFinished()
    {
        // Finished only when no cargo reports isActive.
        isFinished = true;
        for (int i = 0; i < cargos.Length; i++)
        {
            if (cargos[i].isActive)
            {
                isFinished = false;
                return;
            }
        }
    }

    public bool CheckPosition()
    {
        // World height 7.5 is where Boss03 stops catch-up scrolling for this group.
        if(trsf.position.y <= 7.5f)
            return true;

        return false;
    }
}
