/*
 * Keeps three zones topped up with pooled fish. Each frame, every zone under its cap gets one fish
 * at a random point in its collider's bounds, redrawn until it is at least
 * _minDistanceBetweenFishes from every fish in that zone's list. Type and temperature tags are
 * drawn uniformly from the zone's arrays. Fish leave a list when the hook raises OnFishCatched or
 * OnFishLost.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishSpawner : MonoBehaviour
{
    [Header("Spawn Settings")]
    [SerializeField] float _minDistanceBetweenFishes;
    [SerializeField] HookController _hookC;

    [Header("Easy Zone")]
    [SerializeField] Collider2D _easyZone;
    [SerializeField] List<GameObject> _fishesOnEasyZone;
    [SerializeField] int _maxFishOnEasyZone;
    [SerializeField] string[] _easyZoneFishChance;
    [SerializeField] string[] _easyZoneTempChance;
    [SerializeField] string _easyZoneTag;

    [Header("Medium Zone")]
    [SerializeField] Collider2D _mediumZone;
    [SerializeField] List<GameObject> _fishesOnMediumZone;
    [SerializeField] int _maxFishOnMediumZone;
    [SerializeField] string[] _mediumZoneFishChance;
    [SerializeField] string[] _mediumZoneTempChance;
    [SerializeField] string _mediumZoneTag;

    [Header("Hard Zone")]
    [SerializeField] Collider2D _hardZone;
    [SerializeField] List<GameObject> _fishesOnHardZone;
    [SerializeField] int _maxFishOnHardZone;
    [SerializeField] string[] _hardZoneFishChance;
    [SerializeField] string[] _hardZoneTempChance;
    [SerializeField] string _hardZoneTag;


    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled spawner gets no hook events.
    /// </summary>
    private void OnEnable()
    {
        _hookC.OnFishCatched += RemoveFish;
        _hookC.OnFishLost += RemoveFish;
    }

    void Update()
    {
        // At most one fish per zone per frame, so a zone that lost several fish refills over
        // several frames.
        if (_fishesOnEasyZone.Count < _maxFishOnEasyZone)
        {
            SpawnFishOnZone(_fishesOnEasyZone, _easyZone, _easyZoneFishChance, _easyZoneTempChance, _easyZoneTag);
        }

        if (_fishesOnMediumZone.Count < _maxFishOnMediumZone)
        {
            SpawnFishOnZone(_fishesOnMediumZone, _mediumZone, _mediumZoneFishChance, _mediumZoneTempChance, _mediumZoneTag);
        }
        if (_fishesOnHardZone.Count < _maxFishOnHardZone)
        {
            SpawnFishOnZone(_fishesOnHardZone, _hardZone, _hardZoneFishChance, _hardZoneTempChance, _hardZoneTag);
        }
    }

    private void OnDisable()
    {
        _hookC.OnFishCatched -= RemoveFish;
        _hookC.OnFishLost -= RemoveFish;
    }

    private void SpawnFishOnZone(List<GameObject> zoneList, Collider2D zoneCollider, string[] fishChanceByZone, string[] tempChanceByZone, string zoneTag)
    {
        Vector3 spawnPos = GetRandomPosition(zoneCollider);
        float minDist = GetClosestDistanceToAnyFish(spawnPos, zoneList);

        // With an empty list the distance stays 9999 and no redraw happens; otherwise positions
        // are redrawn until one passes.
        if (zoneList.Count != 0)
        {
            while (minDist < _minDistanceBetweenFishes)
            {
                spawnPos = GetRandomPosition(zoneCollider);
                minDist = GetClosestDistanceToAnyFish(spawnPos, zoneList);
            }
        }

        // A uniform pick over the array: with entries a, a, b, tag a has a 2/3 chance, so
        // repeating a tag raises its weight.
        int randomIndex = Random.Range(0, fishChanceByZone.Length);
        string fishTag = fishChanceByZone[randomIndex];

        randomIndex = Random.Range(0, tempChanceByZone.Length);
        string tempTag = tempChanceByZone[randomIndex];

        // The pool has already activated the fish when the tags are set. ZoneTag is what
        // RemoveFish matches later.
        GameObject fish = FishPooler.instance.SpawnFromPool(fishTag, spawnPos);
        fish.GetComponent<Fish>().FishTag = fishTag;
        fish.GetComponent<Fish>().TempTag = tempTag;
        fish.GetComponent<Fish>().ZoneTag = zoneTag;

        zoneList.Add(fish);
    }

    private Vector3 GetRandomPosition(Collider2D zone)
    {
        // Uses the collider's axis-aligned bounds; z is fixed at 0.
        float yRand = Random.Range(zone.bounds.min.y, zone.bounds.max.y);
        float xRand = Random.Range(zone.bounds.min.x, zone.bounds.max.x);
        Vector3 zoneRand = new Vector3(xRand, yRand, 0f);
        return zoneRand;
    }

    private float GetClosestDistanceToAnyFish(Vector3 pos, List<GameObject> zoneList)
    {
        // Returned unchanged for an empty list.
        float minDist = 9999;

        for (int i = 0; i < zoneList.Count; i++)
        {
            float dist = Vector3.Distance(pos, zoneList[i].transform.position);

            if (dist < minDist)
            {
                minDist = dist;
            }
        }

        return minDist;
    }

    /// <summary>
    /// Matches by zone tag and checks easy first, then medium, then hard. List.Remove does nothing
    /// if the fish is not in that list.
    /// </summary>
    private void RemoveFish(Fish fish)
    {
        if (fish.ZoneTag == _easyZoneTag)
        {
            _fishesOnEasyZone.Remove(fish.gameObject);
        }
        else if (fish.ZoneTag == _mediumZoneTag)
        {
            _fishesOnMediumZone.Remove(fish.gameObject);
        }
        else if (fish.ZoneTag == _hardZoneTag)
        {
            _fishesOnHardZone.Remove(fish.gameObject);
        }
    }
}
