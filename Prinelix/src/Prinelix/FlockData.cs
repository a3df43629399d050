/*
 * Inspector configuration for one flock species: prefab, population, percentage (0–100), active
 * hour window (0–24) and audio clip. It also carries runtime state that other code fills in:
 * Active, Migrating, Waypoint, Audio, Container and the list of spawned children. Only the species
 * settings are serialized. The runtime properties are hidden from the inspector.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Prinelix
{
	[System.Serializable]
	public class FlockData
	{
		[InspectorHeader("Species")]
		[SerializeField] private FlockSpecies _species;
		[SerializeField] private FlockChild _prefab;

		[InspectorMargin(6)]
		[SerializeField] private int _population = 0;

		[InspectorRange(0, 100)]
		[Range(0, 100)]
		[SerializeField] private int _percentage = 0;

		[InspectorRange(0f, 24f)]
		[Range(0, 24)]
		[SerializeField] private float _startTime;

		[InspectorRange(0f, 24f)]
		[Range(0, 24)]
		[SerializeField] private float _endTime;
		[SerializeField] private AudioClip _flockAudioClip;


		private bool _active;
		
		public FlockSpecies Species => _species;

		public FlockChild Prefab => _prefab;

		public int Population => _population;

		public int Percentage => _percentage;

		public float StartTime => _startTime;

		public float EndTime => _endTime;

		public AudioClip FlockAudioClip => _flockAudioClip;

		public bool Active { get { return _active; } set { _active = value; } }

		[HideInInspector] public bool Migrating { get; set; }

		/// <summary>
		/// Returns the live list itself, so callers that add or remove children change this flock's
		/// membership directly.
		/// </summary>
		public IList<FlockChild> Children => _children;

		[HideInInspector] public Vector3 Waypoint { get; set; }

		[HideInInspector] public FlockAudio Audio { get; set; }

		[HideInInspector] public GameObject Container { get; set; }

		private List<FlockChild> _children = new List<FlockChild>();
	}
}
