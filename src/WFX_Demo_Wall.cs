using UnityEngine;

public class WFX_Demo_Wall : MonoBehaviour
{
	public WFX_Demo_New demo;

	//On mouse down
	void OnMouseDown()
	{
		RaycastHit hit = new RaycastHit();

		//This if is just for safety, we wont let unity raycast endlessly
		if (GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay (Input.mousePosition), out hit, 9999f))
		{
			//Spawn bullet hole
			GameObject GO = (GameObject)demo.spawnParticle();
			GO.transform.position = hit.point;
			// Turns the particle's forward axis onto the surface normal so it faces out of the
			// wall.
			GO.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
		}
	}
}
