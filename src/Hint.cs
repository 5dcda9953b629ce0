/*
 * Base for tutorial hint components: controller, hint window and which panels to show.
 */
using UnityEngine;

public abstract class Hint : MonoBehaviour
{
    public HintController controller;
    public HintWndMainScript HintWnd;
    public abstract void ShowHint();

    public bool showLowPanel = true;
    public bool showHighPanel = true;
    public bool showSquadPanel = true;
}
