/*
 * Runs the training as an ordered array of ITransition steps, with progress kept in the user
 * manager's saved step index. Start locks the map header, control panel, controls, moving point
 * and camera. A coroutine then waits out the start delay and moves the saved index back by one,
 * because GoNextTrainingStep always increments before acting. Each step receives this script, the
 * controls and the hint window before Performe runs, and the new index is saved afterwards.
 * Reaching the array length marks the initial scene finished instead.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One training step; its public references are assigned by the scene script just before Performe
/// is called.
/// </summary>
public abstract class ITransition : MonoBehaviour
{
    public InititalSceneScript SceneScript;
    public Controls GameControls;
    public HintWndMainScript HintWnd;

    public abstract void Performe();
}

public class InititalSceneScript : MonoBehaviour {
	
	private GameObject mainCamera;

	private Controls GameControls;
	public HintWndMainScript HintWnd;

	public ITransition[] TrainingSteps;

	public float TrainingStartDelay = 2f;
	// Use this for initialization
	void Start () 
	{
		mainCamera = Camera.main.gameObject;
		
		GameControls = GameObject.FindGameObjectWithTag("Controls").GetComponent<Controls>();
		GameControls.SetMapHeaderEnabled(false);
		GameControls.SetControlPanelEnabled(false, false, false);
		GameControls.SetContolsEnabled(false, false);
		GameControls.SetPlayerMovingPointEnabled(false, false);
		Camera.main.GetComponent<CameraMove>().is_moving = false;

		StartCoroutine(CoTrainingStart());
	}

	private IEnumerator CoTrainingStart()
	{
		// Skips one frame before counting down the delay.
		yield return null;

		while(TrainingStartDelay > 0f)
		{
			TrainingStartDelay -= Time.deltaTime;
			yield return null;
		}
		// For example, a saved step of 2 becomes 1, and GoNextTrainingStep then advances to 2 and
		// performs that step again.
		UserManager.GetInstance().UpdateTrainingStep(UserManager.GetInstance().GetTrainingStep() - 1);
		GoNextTrainingStep();
	}

	public void GoNextTrainingStep()
	{
		var step = UserManager.GetInstance().GetTrainingStep();
		Debug.Log("GoNextTrainingStep: current_step: " + step);
		step++;
		if(step == TrainingSteps.Length)
		{
			Debug.Log("GoNextTrainingStep: InitSceneFinished");

			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Training");

			UserManager.GetInstance().InitSceneFinished();
		}
		else
		{
			if(step == 0)
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Training", step);
			else
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Undefined, "Training", step);

			TrainingSteps[step].SceneScript = this;
			TrainingSteps[step].GameControls = GameControls;
			TrainingSteps[step].HintWnd = HintWnd;
			// The step index is saved only after Performe returns, so a step that calls back into
			// this method synchronously still reads the previous index.
			TrainingSteps[step].Performe();

			UserManager.GetInstance().UpdateTrainingStep(step);
		}
	}
}
