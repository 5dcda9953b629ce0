/*
 * Records or replays a ship's move points. With PlayMoves off, each move start appends the moving
 * point's position, the active ability id and the ship's health as one line to a text file named
 * after the parent object. With PlayMoves on, the same format is loaded from Resources under
 * InitScene/. Each move stop then advances CurrentPoint, and Play restores the health, places the
 * moving point and activates the ability. Start hooks these to MoveEventTriger, and OnDestroy
 * unhooks them and closes the writer. When AutoPlay is false, another class must call Play itself.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveController : MonoBehaviour
{
    /// <summary>
    /// Moves and Health are parallel lists, and CurrentPoint indexes both.
    /// </summary>
    List<Vector3> Moves = new List<Vector3>();
    List<float> Health = new List<float>();
    [SerializeField] bool PlayMoves;
    public bool AutoPlay = true;
    Transform MovingPoint;
    Dictionary<byte, IModule> ShipModules = new Dictionary<byte, IModule>();
    ModuleManager Modules;
    ShipScript ThisShip;
    int CurrentPoint;
    StreamWriter writer;
    const string root_folder = "InitScene/";

    /// <summary>
    /// Each line is "x,y,z,health"; z holds the ability id or -1. Numbers use the invariant culture,
    /// and an empty trailing line throws and stops parsing.
    /// </summary>
    void ParseMoveData(string[] data)
    {
        foreach (string s in data)
        {
            // For example, "3.5,-2,1,80" adds Moves (3.5, -2, 1) and Health 80. Lines before a bad
            // one stay in the lists.
            string[] d = s.Split(',');
            Moves.Add(new Vector3(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture)));
            Health.Add(float.Parse(d[3], CultureInfo.InvariantCulture));
        }
    }

    void Start()
    {
        // The moving point and the module manager are found among the siblings under the ship's
        // parent object.
        MovingPoint = transform.parent.GetComponentInChildren<DragAndDrop>().transform;
        Modules = transform.parent.GetComponentInChildren<ModuleManager>();
        if (PlayMoves)
        {
            try
            {
                // A missing asset leaves txt null. The exception is caught and logged, Moves stays
                // empty, and Play then does nothing.
                TextAsset txt = (TextAsset)Resources.Load(root_folder + transform.parent.name);
                ParseMoveData(txt.text.Split('\n'));
            }
            catch (Exception e)
            {
                Debug.LogError("Exception: " + transform.parent.name);
                Debug.LogException(e);
            }

            // A replaying ship that isn't the player hides and disables its moving point and curve
            // and loses direct control.
            if (transform.parent.tag != "Player")
            {
                MovingPoint.GetComponent<SpriteRenderer>().enabled = false;
                MovingPoint.GetComponent<DragAndDrop>().enabled = false;
                MovingPoint.GetComponent<CircleCollider2D>().enabled = false;
                transform.parent.GetComponentInChildren<Curve>().hide = true;
                transform.parent.GetComponent<ShipScript>().DirectControl = false;
            }
        }
        else
        {
            // In record mode, the file path is relative to the working directory, and lines are
            // appended to any earlier run's data.
            writer = File.AppendText(transform.parent.name + ".txt");
            MovingPoint.GetComponent<SpriteRenderer>().enabled = true;
            MovingPoint.GetComponent<DragAndDrop>().enabled = true;
            MovingPoint.GetComponent<CircleCollider2D>().enabled = true;
            transform.parent.GetComponentInChildren<Curve>().hide = false;
            transform.parent.GetComponent<ShipScript>().DirectControl = true;
        }

        ThisShip = transform.parent.GetComponent<ShipScript>();
        MoveEventTriger t = FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
        // A replaying ship advances on each move stop, while a recording ship writes on each move
        // start.
        if (t != null)
        {
            if (PlayMoves)
            {
                t.onStoptMove.AddListener(StopMove);
            }
            else
            {
                t.onStartMove.AddListener(StartMove);
            }
        }

        // Abilities are keyed by their byte Id, so CoSetMove can find the one a recorded z names.
        // If two abilities share an Id, the last one wins.
        List<IModule> abs = Modules.FindModules((IModule module) => { return module.GetIsAbility(); });
        foreach (IModule ab in abs)
        {
            ShipModules[ab.Id] = ab;
        }

        if (AutoPlay && PlayMoves)
        {
            Play();
        }
    }

    void OnDestroy()
    {
        EventSystem EvSys = FindObjectOfType<EventSystem>();
        if (EvSys != null)
        {
            MoveEventTriger t = EvSys.GetComponent<MoveEventTriger>();
            if (t != null)
            {
                if (PlayMoves)
                {
                    t.onStoptMove.RemoveListener(StopMove);
                }
                else
                {
                    t.onStartMove.RemoveListener(StartMove);
                }
            }
        }

        if (writer != null)
        {
            writer.Close();
        }
    }

    void StartMove()
    {
        var vec = MovingPoint.position;

        // Only the first activated ability is recorded, and -1 means none.
        List<IModule> ability = Modules.FindModules((IModule module) => { return module.IsAbilityActivated(); });
        if (ability.Count != 0)
        {
            vec.z = ability[0].Id;
        }
        else
        {
            vec.z = -1;
        }

        // The invariant culture keeps '.' as the decimal separator, matching ParseMoveData.
        // Flushing each line keeps it on disk even if the writer is never closed.
        writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", vec.x, vec.y, vec.z, ThisShip.health));
        writer.Flush();
    }

    public Vector3 GetCurrentMove()
    {
        // This indexes without a check, so callers test IsPointAvailable first.
        return Moves[CurrentPoint];
    }

    public float GetCurrentHealth()
    {
        return Health[CurrentPoint];
    }

    public int GetCurrentPointIdx()
    {
        return CurrentPoint;
    }

    public bool IsPointAvailable()
    {
        return CurrentPoint < Moves.Count &&
               CurrentPoint >= 0;
    }

    public int GetMovesCount()
    {
        return Moves.Count;
    }

    void StopMove()
    {
        // The index may move past the last move. IsPointAvailable then turns false and Play
        // returns without acting.
        ++CurrentPoint;

        if (AutoPlay)
        {
            Play();
        }
    }

    public void Play()
    {
        if (!IsPointAvailable())
        {
            return;
        }

        // The recorded health is restored before the move, so the replay starts from the state it
        // was recorded in.
        ThisShip.health = GetCurrentHealth();
        StartCoroutine(CoSetMove());
    }

    IEnumerator CoSetMove()
    {
        // Placement waits until the ship is no longer colliding.
        yield return new WaitWhile(() => ThisShip.IsCollided());
        
        Vector3 move_data = GetCurrentMove();
        // Casting to Vector2 drops z, so the ability id never becomes the point's depth, and z is
        // set to 0.
        MovingPoint.position = (Vector2)move_data;
        // A value of -1 means no ability, and ids with no matching module are skipped.
        if (move_data.z != -1 && ShipModules.ContainsKey((byte)move_data.z))
        {
            ShipModules[(byte)move_data.z].ActivateAbility();
        }
    }
}
