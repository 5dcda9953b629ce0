/*
 * Resets the game after RestartTime seconds while UserManager reports the lock-screen timeout as
 * enabled. The OnLockScreenTimeoutVal event restarts the countdown from full when enabled and
 * stops it when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LockScreen : MonoBehaviour
{
	public float RestartTime;
	float timeLeft;
	bool isEnabled = true;

	void Start() 
	{
		timeLeft = RestartTime;
		UserManager.GetInstance().OnLockScreenTimeoutVal += LockScreen_OnLockScreenTimeoutVal;

		if (UserManager.GetInstance().isLockScreenTimeout)
		{
			StartCoroutine(CoTimeout());
		}
		else
		{
			isEnabled = false;
		}

	}

	void OnDestroy() 
	{
		UserManager.GetInstance().OnLockScreenTimeoutVal -= LockScreen_OnLockScreenTimeoutVal;
	}

	void LockScreen_OnLockScreenTimeoutVal(bool enabled)
	{
		// A repeated value is ignored, so an enabled countdown is not restarted by a duplicate
		// notification.
		if(enabled == isEnabled)
		{
			return;
		}

		if(enabled)
		{
			isEnabled = true;
			timeLeft = RestartTime;
			StopAllCoroutines();
			StartCoroutine(CoTimeout());
		}
		else
		{
			isEnabled = false;
		}
	}

	IEnumerator CoTimeout()
	{
		while(timeLeft > 0f && isEnabled)
		{
			timeLeft -= Time.deltaTime;
			yield return null;
		}
		// The loop also ends when disabled, so the reset runs only if time ran out while still
		// enabled.
		if(timeLeft <= 0f && isEnabled)
		{
			UserManager.ResetLockScreenCount();
			Core.ResetGame(resetAudio: true);
		}
	}
}
