/*
 * On each press of the configured key, saves a PNG screen capture under the next numbered file
 * name that does not already exist.
 */
using UnityEngine;
using System.IO;
 
/******************************************
 * This script manages the screenshots    *    
 * for levels design                      *    
 *****************************************/
public class Screenshot : MonoBehaviour
{

	private int screenshotCount;
    public KeyCode screenShotKey = KeyCode.F12;
    public string fileName = "screenshot";

 
	void Update ()
	{
		if (Input.GetKeyDown (screenShotKey)) {
			string name;
			// The count rises before each check, so numbering starts at 1 and skips over any files
			// that already exist.
			do {
				screenshotCount++;

                name = fileName + screenshotCount + ".png";

			} while (File.Exists(name));

			{
                ScreenCapture.CaptureScreenshot (name);
			}
		}
 
	}
}
