/*
 * Makes a light flicker by toggling it every time seconds, counting down per frame in a coroutine.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour
{
	float timer;
	public float time = 0.05f;
	
	void Start () 
	{
		timer = time;
		StartCoroutine("Flicker");
	}
	
	//Main flicker loop
	IEnumerator Flicker () 
	{
		while(true)
		{
			//Turn light on/off
			GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
			//Waiting...
            do {
                timer -= Time.deltaTime;
                yield return null;
			}while(timer > 0);
			// Any overshoot below zero is dropped; the countdown restarts at the full interval.
			timer = time;
		}
	}
}
