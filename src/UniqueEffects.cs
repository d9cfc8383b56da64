/*
 * Serializable record of an effect object, a sound and a spawn point, with a one-way flag that
 * marks it as played.
 */
using UnityEngine;

[System.Serializable]
public class uniqueEffects {
	
	private bool hasPlayed;
	public Transform effectTransform;
	public GameObject playEffect;
	public AudioSource playSound;

	public bool getPlayedStatus(){
		return hasPlayed;
	}

	public void setPlayedStatus(){
		hasPlayed = true;
	}

}
