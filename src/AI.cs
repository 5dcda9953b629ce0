using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Steers an AI ship: before each move it puts the ship's moving point where, inside its moving
/// area, the ship gets nearest to its weapon's range from the nearest enemy (or back toward the
/// map's centre while its autopilot is off), and now and then uses a ready ability. Online only the
/// AI host's client steers; the others get the AI's moves from the server.
/// </summary>
public class AI : MonoBehaviour
{
    public PlayerBattleInfo PlayerInfo;

    /// <summary>
    /// Chance to use a ready ability when an enemy is in range.
    /// </summary>
    public float AbilityChance = 0.3f;
    /// <summary>
    /// Candidate points per side of the grid laid over the moving area.
    /// </summary>
    public int GridSize = 7;

    ShipScript ship;
    PolygonCollider2D movingArea;
    Transform movingPoint;
    ModuleManager modules;
    MoveEventTriger moveEvents;

    void Start()
    {
        ship = GetComponent<ShipScript>();
        Transform area = transform.Find("MovingArea");
        if (area != null)
        {
            movingArea = area.GetComponent<PolygonCollider2D>();
        }
        movingPoint = transform.Find("MovingArea/End_C");
        modules = GetComponentInChildren<ModuleManager>();

        EventSystem event_system = FindObjectOfType<EventSystem>();
        if (event_system != null)
        {
            moveEvents = event_system.GetComponent<MoveEventTriger>();
            if (moveEvents != null)
            {
                moveEvents.onStoptMove.AddListener(PlanMove);
            }
        }

        PlanMove();
    }

    void OnDestroy()
    {
        if (moveEvents != null)
        {
            moveEvents.onStoptMove.RemoveListener(PlanMove);
        }
    }

    bool IsSteeredHere()
    {
        if (!enabled || ship == null || this == null)
        {
            return false;
        }
        Battle battle = UserManager.GetInstance() != null ? UserManager.GetInstance().GetBattleData() : null;
        return battle == null || battle.IsAIHost();
    }

    /// <summary>
    /// Chooses the next move's moving point and ability.
    /// </summary>
    public void PlanMove()
    {
        if (!IsSteeredHere() || movingPoint == null || ship.health <= 0f)
        {
            return;
        }

        BaseActor enemy = FindNearestEnemy();
        Vector3 goal;
        float keep_distance;
        if (!ship.Autopilot || enemy == null)
        {
            goal = Vector3.zero;
            keep_distance = 0f;
        }
        else
        {
            goal = enemy.transform.position;
            keep_distance = ship.WeaponRange * 0.6f;
        }

        Vector3 best = movingPoint.position;
        float best_score = float.MaxValue;
        foreach (Vector3 candidate in GetCandidates())
        {
            Vector3 offset = goal - candidate;
            offset.z = 0f;
            float score = Mathf.Abs(offset.magnitude - keep_distance);
            if (score < best_score)
            {
                best_score = score;
                best = candidate;
            }
        }
        movingPoint.position = new Vector3(best.x, best.y, movingPoint.position.z);

        if (enemy != null && modules != null && Random.Range(0f, 1f) < AbilityChance)
        {
            Vector3 to_enemy = enemy.transform.position - transform.position;
            to_enemy.z = 0f;
            if (to_enemy.magnitude <= ship.WeaponRange * 1.5f)
            {
                List<IModule> ready = modules.FindModules((IModule m) => m.GetIsAbility() && m.IsEnabled() && !m.IsAbilityActivated() && m.AbilityReloadTurnsLeft <= 0);
                if (ready.Count != 0)
                {
                    ready[Random.Range(0, ready.Count)].ActivateAbility();
                }
            }
        }
    }

    BaseActor FindNearestEnemy()
    {
        BaseActor nearest = null;
        float nearest_distance = float.MaxValue;
        foreach (ShipScript other in FindObjectsOfType<ShipScript>())
        {
            if (other == ship || other.TeamId == ship.TeamId || other.health <= 0f)
            {
                continue;
            }
            Vector3 offset = other.transform.position - transform.position;
            offset.z = 0f;
            if (offset.magnitude < nearest_distance)
            {
                nearest_distance = offset.magnitude;
                nearest = other;
            }
        }
        return nearest;
    }

    /// <summary>
    /// World points of a grid over the moving area that lie inside it; the area's own corners too.
    /// </summary>
    List<Vector3> GetCandidates()
    {
        List<Vector3> result = new List<Vector3>();
        if (movingArea == null)
        {
            result.Add(movingPoint.position);
            return result;
        }

        Vector2[] path = movingArea.GetPath(0);
        if (path == null || path.Length < 3)
        {
            result.Add(movingPoint.position);
            return result;
        }

        Vector2 min = path[0];
        Vector2 max = path[0];
        foreach (Vector2 p in path)
        {
            min.x = Mathf.Min(min.x, p.x);
            min.y = Mathf.Min(min.y, p.y);
            max.x = Mathf.Max(max.x, p.x);
            max.y = Mathf.Max(max.y, p.y);
        }

        int size = Mathf.Max(GridSize, 2);
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                Vector2 local = new Vector2(
                    min.x + (max.x - min.x) * i / (size - 1),
                    min.y + (max.y - min.y) * j / (size - 1));
                if (IsInside(path, local))
                {
                    result.Add(movingArea.transform.TransformPoint(local));
                }
            }
        }

        if (result.Count == 0)
        {
            result.Add(movingPoint.position);
        }
        return result;
    }

    /// <summary>
    /// Even-odd test of a point against the area's outline, in the area's own space.
    /// </summary>
    static bool IsInside(Vector2[] path, Vector2 point)
    {
        bool inside = false;
        for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
        {
            if ((path[i].y > point.y) != (path[j].y > point.y) &&
                point.x < (path[j].x - path[i].x) * (point.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
            {
                inside = !inside;
            }
        }
        return inside;
    }
}
