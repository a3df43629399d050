/*
 * Spawner for one creature. Once initialized, it polls every 5 seconds: while the player is
 * farther away on the horizontal plane than the spawn distance, a creature is made once the
 * respawn counter exceeds _respawnHours, and an existing creature is shown within range and hidden
 * outside it. Hour ticks advance the counter, and Save and Load carry position, counter and spawn
 * distance.
 */
using Prinelix;
using Prinelix.Serialization.Json;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class PiscusManager : SaveablePrefab
{
	[SerializeField]
	private GameObject _visualProxy;

	[SerializeField]
	private float _spawnDistance = 60.0f;
	/// <summary>
	/// Set in Initialize to spawn distance minus 15: 60 gives 45, and the 150 set by PiscusFollower
	/// gives 135.
	/// </summary>
	private float _territoryRadius = 40.0f;
	private Piscus_Creature _piscusChild;

	[SerializeField]
	private GameObject _piscusCreature;

	[SerializeField]
	private int _respawnHours;
	private int _respawnHoursCounter;

	[SerializeField]
	private bool _canRespawn = false;

	private Transform _playerTrans;

    public float SpawnDistance
    {
        get
        {
            return _spawnDistance;
        }

        set
        {
            _spawnDistance = value;
        }
    }

    private IEnumerator Start()
	{
		if (_visualProxy)
		{
			Destroy(_visualProxy);
		}

		Singleton<GameTime>.Instance.HourTick += GameTime_HourTick;

		transform.position = new Vector3(transform.position.x, -1.0f, transform.position.z);

		// A spawner made while a level loads waits for the load to end; one restored from the
		// save has been set up by Load by then.
		while (LevelLoader.IsLoading)
		{
			yield return null;
		}
		// _playerTrans is set only by Initialize, so it marks a spawner that has already been
		// initialized.
		if (_playerTrans)
		{
			yield break;
		}

        // Starting above _respawnHours lets the first poll create a creature without waiting for
        // hour ticks.
        _respawnHoursCounter = _respawnHours + 1;

		Initialize();
	}

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();
        _respawnHoursCounter = _respawnHours + 1;
        Initialize();
    }

    private void OnDestroy()
	{
		if(Singleton<GameTime>.Instance != null)
		{
			Singleton<GameTime>.Instance.HourTick -= GameTime_HourTick;
		}

		if (_piscusChild)
		{
			Destroy(_piscusChild.gameObject);
		}
	}

	private void Initialize()
	{
		CheckInsideTerrain();

		_playerTrans = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
		this._territoryRadius = _spawnDistance - 15.0f;
		var pollRateSeconds = 5.0f;
		this.InvokeRepeating("PollActivation", 0.0f, pollRateSeconds);
	}

	private void CheckInsideTerrain()
	{
		// Removes the spawner when terrain lies within 2 units of it or below it: the ray starts 5
		// above and runs 7 down, so at y = -1 it covers 4 down to -3.
		if (Physics.CheckSphere(
			transform.position,

			// High value to make sure they are actually inside the mountain and not just mildly poking into it
			2.0f,

			1 << Layers.TERRAIN) ||

		// Check underneath
		Physics.Raycast(
			transform.position + (Vector3.up * 5.0f),
			-Vector3.up,
			7,
			1 << Layers.TERRAIN))
			{
				Debug.Log("Manager :: Piscus Manager Destroyed due to collision with terrain");
				Destroy(this.gameObject);
			}
	}

	private void PollActivation()
	{
			SPAWN();
	}

	private void GameTime_HourTick()
	{
		// With _canRespawn false the counter stays 0 after a spawn, so a lost creature is not
		// replaced while _respawnHours is 0 or more.
		if (this._canRespawn && this._piscusChild == null)
		{
			this._respawnHoursCounter++;
		}
	}

	
	/// <summary>
	/// Spawns Pisucs.
	/// </summary>
	private void SPAWN()
	{
		var distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(_playerTrans.position.x, _playerTrans.position.z));

		var shouldActivate = distance < this._spawnDistance;

		if (this._piscusChild != null)
		{			
			this.Activate_Child(shouldActivate);
		}
		else
		{
			// A creature is made only while the player is out of range; the SPAWN call below then
			// finds it and hides it, so it appears only when the player comes within range.
			if (!shouldActivate)
			{
				if(_respawnHoursCounter > _respawnHours)
				{
					_respawnHoursCounter = 0;
				
					var child = Instantiate(this._piscusCreature, transform.position, Quaternion.identity);
					child.transform.parent = PiscusInspectionManager.Instance.transform;

					this._piscusChild = child.GetComponent<Piscus_Creature>();
					this._piscusChild.BiomeSize = this._territoryRadius;
					this._piscusChild.EngagePlayerDistance = this._piscusChild.BiomeSize * 0.5f;
					this._piscusChild.Manager = this;

					SPAWN();
				}
			}
		}
	}

	private void Activate_Child(bool activate)
	{
		// Returns when the state already matches, so Explore is set only on the change to active.
		if (this._piscusChild.gameObject.activeSelf == activate) { return; }
		this._piscusChild.gameObject.SetActive(activate);

		if (activate)
		{
			this._piscusChild.CurrentState = Piscus_Creature.PiscusBehaviour.Explore;
		}
	}

	public override JObject Save()
	{
		var data = base.Save();

		var transform_data = Prinelix.Serialization.Json.JSerializer.Serialize(this.transform);
		data.AddField(this.transform.GetType().Name, transform_data);

		var savedCounter = _respawnHoursCounter;
		if(this._piscusChild != null)
		{
			// With a living creature the counter is saved as 500, so once loaded, a spawner
			// without a creature makes one at its first out-of-range poll while _respawnHours is
			// below 500.
			savedCounter = 500;
		}

		data.AddField("respawnCounter", Prinelix.Serialization.Json.JSerializer.Serialize(savedCounter));
		data.AddField("spawnDistance", Prinelix.Serialization.Json.JSerializer.Serialize(_spawnDistance));

		return data;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		if(data != null && !data.IsNull())
		{

			var transform_data = data.GetField(typeof(Transform).Name);
			Prinelix.Serialization.Json.JSerializer.DeserializeInto(transform_data, this.transform);

			var respawnCounter = data.GetField("respawnCounter").GetValue<int>();
			_respawnHoursCounter = respawnCounter;
			var distance = data.GetField("spawnDistance").GetValue<float>();
			_spawnDistance = distance;
		
		}
		Initialize();
	}
}
