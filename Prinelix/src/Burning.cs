/*
 * Tracks a fuel reserve, counted in game hours, that drains while the object burns. StartBurning
 * runs a coroutine that calls Burn once per frame until StopBurning clears the flag. Save and Load
 * persist the remaining fuel under the key "fuelPoints". Awake registers this component on its
 * InteractiveObject.
 */
using Prinelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Burning : MonoBehaviour
{
    [SerializeField] private float _fuelHours;

    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Prinelix.InteractiveObject _interactiveObject;

    private bool _burning;

    public float FuelHours { get { return _fuelHours; } }

    public Prinelix.InteractiveObject InteractiveObject { get { return _interactiveObject; } }


    public virtual void Awake()
    {
        _interactiveObject.Burning = this;
    }

    public void StartBurning(float heat)
    {
        StartCoroutine(Burning_Sequence(heat));
    }

    public void StopBurning()
    {
        _burning = false;
    }

    /// <summary>
    /// The loop ends on the frame after StopBurning. Calling StartBurning again while already
    /// burning runs a second loop, which drains fuel twice as fast until both are stopped.
    /// </summary>
    protected virtual IEnumerator Burning_Sequence(float heat)
    {
        _burning = true;

        while (_burning)
        {
            Burn(heat);

            yield return null;
        }
    }

    public virtual void Burn(float heat)
    {
        // Fuel drops by heat times the game hours passed this frame. For example, heat 2 over 0.5
        // game hours removes 1 fuel hour.
        if (_fuelHours > 0.0f)
        {
            _fuelHours -= heat * GameTime.DeltaTimeHour;
        }
    }

    public Prinelix.Serialization.Json.JObject Save()
    {
        var json = new Prinelix.Serialization.Json.JObject();

        json.AddField("fuelPoints", Prinelix.Serialization.Json.JSerializer.Serialize(_fuelHours));

        return json;
    }

    public void Load(Prinelix.Serialization.Json.JObject data)
    {
        var fuelPoints = data.GetField("fuelPoints").GetValue<float>();
        _fuelHours = fuelPoints;
    }
}
