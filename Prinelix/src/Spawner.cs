/*
 * On Start, instantiates the prefab once at every listed position with no rotation, then destroys
 * its own GameObject so the spawning runs a single time.
 */
using Prinelix.Utilities;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    [SerializeField]
    private GameObject _prefab;

    [SerializeField]
    private Transform[] _positions;

    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < _positions.Length; i++)
        {
            Instantiate(_prefab, _positions[i].position, Quaternion.identity);
        }

        BravaNia.Destroy(this.gameObject);
    }
}
