/*
 * Serializable per-vehicle record that links a vehicle's scene objects, camera anchors and trailer
 * and siren parts to the requirements for unlocking it.
 */
using System;
using UnityEngine;

[Serializable]
public class VehicleData {
		
	public string BikeName;
	public GameObject Container;
	public GameObject TrailerContainer;
	public TrailerController TrailerControl;
	public VehicleHandler CarScript;
	public SirenHandler Siren;
	public Rigidbody SelfRigidbody;
	public Transform Camera3rdPersonTransform;
	public Transform Camera1stPersonTransform;
	public Transform HoseConnectionPoint;
	public float WaterCapacity = 1f;
	public float MilageNeededToUse;
	public int JobsNeededToUse;
	public bool ProNeededToUse;
	public VehicleManager.SirenTypes ActiveSirenType;
	public Transform ExitTransform;
	public Transform linkTransform;

	/// <summary>
	/// Mileage and IsUnlocked are plain auto-properties, so Unity's serializer does not store them;
	/// they start at 0 and false unless other code sets them.
	/// </summary>
	public float Mileage { get; set;}
	public bool IsUnlocked { get; set; }
	
}
