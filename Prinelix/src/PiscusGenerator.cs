/*
 * On Start, instantiates each configured prefab as a sibling under this object's parent, places it
 * at its local position, then destroys itself, so it runs once.
 */
using UnityEngine;

public class PiscusGenerator : MonoBehaviour, IGenerationObject
{
    [SerializeField]
    spawnPoints[] points;

    GameObject IGenerationObject.gameObject
    {
        get { return this.gameObject; }
    }

    // Use this for initialization
    void Start()
    {
		Initialize();
    }

	void Initialize()
	{
		foreach (var p in points)
		{
			var gameObject = Instantiate(p.objectToSpawn, p.localPosition, Quaternion.identity);
			gameObject.transform.parent = this.transform.parent;
			// Set again after parenting because Instantiate took the value as a world position.
			gameObject.transform.localPosition = p.localPosition;
		}

		Destroy(this.gameObject);
	}

    [System.Serializable]
    class spawnPoints
    {
        public GameObject objectToSpawn;
        public Vector3 localPosition;
    }
}
