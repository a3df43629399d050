/*
 * Starting at once and repeating every TimeDelayToReactivate seconds, switches this object and
 * each active descendant off and straight back on in the same frame, so their enable-time behavior
 * runs again.
 */
using UnityEngine;

public class DemoReactivator : MonoBehaviour
{
    public float TimeDelayToReactivate = 3f;

    private void Start()
    {
        InvokeRepeating("Reactivate", 0f, TimeDelayToReactivate);
    }

    private void Reactivate()
    {
        Transform[] componentsInChildren = GetComponentsInChildren<Transform>();
        foreach (Transform transform in componentsInChildren)
        {
            transform.gameObject.SetActive(value: false);
            transform.gameObject.SetActive(value: true);
        }
    }
}
