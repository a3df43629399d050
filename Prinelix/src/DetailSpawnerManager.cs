/*
 * Creates a FollowSpawn child under this object once level loading ends, hands it the local
 * player, and passes on StrandedWorld's world-generated signal; if there is no StrandedWorld
 * instance, the world counts as generated at once.
 */
using Prinelix;
using SharpNeatLib.Maths;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Zone;

public class DetailSpawnerManager : MonoBehaviour
{
    [SerializeField]
    FollowSpawn _fsPrefab;
    bool _worldGenerated = false;

    FollowSpawn _fs;

    IEnumerator Start()
    {
        if (StrandedWorld.Instance != null)
            StrandedWorld.Instance.WorldGenerated += WorldGenerated;
        else
            _worldGenerated = true;

        while (LevelLoader.IsLoading)
            yield return null;

        var player = PlayerRegistry.LocalPlayer;
        _fs = Instantiate(_fsPrefab);
        _fs.transform.SetParent(transform, false);
        _fs.transform.localPosition = Vector3.zero;
        _fs.transform.localRotation = Quaternion.identity;
        // The flag is copied here because the event may have fired before _fs existed, and then
        // WorldGenerated could not reach it.
        _fs.WorldGenerated = _worldGenerated;
        _fs.Initialize(player);
    }

    public void WorldGenerated()
    {
        _worldGenerated = true;
        if (_fs != null)
            _fs.WorldGenerated = _worldGenerated;
    }

    void OnDestroy()
    {
        if (StrandedWorld.Instance != null)
            StrandedWorld.Instance.WorldGenerated -= WorldGenerated;
    }
}
