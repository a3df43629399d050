/*
 * ZoneObjects is a FullInspector component that holds designer settings for placing objects in a
 * zone. It covers procedural or manual mode, the candidate objects with their rarity, rotation and
 * snapping choices, spawn chance and density, height, slope and soil ranges, count limits and
 * position offsets. The inspector shows or hides fields depending on whether generation is
 * procedural. No generation logic runs in this file.
 */
using UnityEngine;
using System;
using FullInspector;
using Random = UnityEngine.Random;

public class ZoneObjects : BaseBehavior
{
    [InspectorMargin(6)]
	[InspectorHeader("GENERATION TYPE")]
	public ZoneGenerationType generationType = ZoneGenerationType.Procedural;
	/// <summary>
	/// Only stored here. Whatever reads it decides what occupying a generation point means.
	/// </summary>
	public bool occupyPoint = false;
    
    [InspectorMargin(6)]
	[InspectorHeader("OBJECTS")]
	public ZoneObject[] objects;

	[InspectorName("Random Rotation")]
	public bool randomFullRotation;

	[InspectorName("Random Y Rotation")]
	public bool randomRotation;

	[InspectorName("Snap to Terrain")]
	public bool terrainSnap;

    /// <summary>
    /// Shown only while terrainSnap is set, within the range 0 to 1.
    /// </summary>
    [InspectorShowIf("terrainSnap")]
    [InspectorRange(0,1)]
    public float TerrainSnapBias = 1.0f;

	[InspectorMargin(6)]
	[InspectorHeader("TOOLS")]
    [InspectorRange(0, 100)]
	public int spawnChance;

    /// <summary>
    /// The string names CheckGenerationIsProcedural, so renaming that method breaks the show and
    /// hide rules in the inspector.
    /// </summary>
    [InspectorShowIf("CheckGenerationIsProcedural")]
    [InspectorRange(0, 64)]
    [InspectorName("Density")]
	public int detailAmountFactor;

	[InspectorShowIf("CheckGenerationIsProcedural")]
	[InspectorMargin(6)]
    [InspectorRange(-200.0f, 15.0f)]
	[InspectorName("World Min Height")]
	[InspectorHeader("HEIGHTMAP")]
	public float minHeight;

	[InspectorShowIf("CheckGenerationIsProcedural")]
    [InspectorRange(-200.0f, 15.0f)]
	[InspectorName("World Max Height")]
	public float maxHeight;

	[InspectorShowIf("CheckGenerationIsProcedural")]
    [InspectorRange(1, 90)]
	[InspectorMargin(6)]
	[InspectorHeader("SLOPEMAP")]
	public float maxSteepness;

	[InspectorShowIf("CheckGenerationIsProcedural")]
    [InspectorRange(0, 90)]
	public float minSteepness;

	[InspectorMargin(6)]
	[InspectorHeader("SOILMAP")]
	[InspectorName("Soilmap Min Strength")]
	public float minStrength = 0;

	[InspectorName("Soilmap Max Strength")]
	public float maxStrength = 1;

	/// <summary>
	/// Shown only in non-procedural mode, where it stands in for the procedural count fields.
	/// </summary>
	[InspectorMargin(6)] [InspectorHeader("LIMIT")] [InspectorHideIf("CheckGenerationIsProcedural")]
	[InspectorRange(0, 1000)]
	public int spawnAmount = 0;
	[InspectorShowIf("CheckGenerationIsProcedural")]
	[UnityEngine.HideInInspector]
	public int minObjectCount;

	[InspectorShowIf("CheckGenerationIsProcedural")]
	public int maxObjectCount;

	[InspectorShowIf("CheckGenerationIsProcedural")]
	[InspectorMargin(6)]
	public bool raycastSnap;

	[InspectorHideIf("CheckGenerationIsProcedural")]
	public Vector3 manualPosition;

	[InspectorShowIf("CheckGenerationIsProcedural")]
	public Vector3 offsetPosition;

	/// <summary>
	/// These offsets have no show or hide rule, so they appear in both generation modes.
	/// </summary>
	public Vector3 minPositionOffset;
	public Vector3 maxPositionOffset;

	/// <summary>
	/// Read by the inspector attributes through its name.
	/// </summary>
	bool CheckGenerationIsProcedural()
	{
		return generationType == ZoneGenerationType.Procedural;
	}

	/// <summary>
	/// Serializable entry that pairs a generation object with a Rarity weight, which defaults to
	/// 50.
	/// </summary>
	[System.Serializable]
	public class ZoneObject
	{
		public IGenerationObject Obj;
        public float Rarity = 50;
	}
}
