// Stand-in for the PolyNav 2D navigation package's agent: it walks its own transform to a
// destination in a straight line at maxSpeed, one step per Update. Paths around holes in the map
// are not computed, so there are no intermediate points.
using System;
using UnityEngine;

public class PolyNavAgent : MonoBehaviour
{
    /// <summary>
    /// Walking speed in world units per second.
    /// </summary>
    public float maxSpeed = 3.5f;

    /// <summary>
    /// Raised by SetDestination when the agent has to move.
    /// </summary>
    public event Action OnNavigationStarted;

    /// <summary>
    /// Raised on reaching an intermediate point of a path; a straight walk has none, so the
    /// stand-in never raises it.
    /// </summary>
    public event Action<Vector2> OnNavigationPointReached;

    /// <summary>
    /// Raised in Update on arrival, also when the destination was where the agent stood.
    /// </summary>
    public event Action OnDestinationReached;

    // Below this distance the agent counts as standing at the goal.
    private const float ArriveDistance = 0.0001f;

    private bool _moving;
    private bool _arrivalPending;

    /// <summary>
    /// Paths are found at once, so a path is never pending.
    /// </summary>
    public bool pathPending { get; private set; }

    /// <summary>
    /// The destination last set.
    /// </summary>
    public Vector2 primeGoal { get; private set; }

    /// <summary>
    /// The point the agent walks to next, which on a straight walk is the destination.
    /// </summary>
    public Vector2 nextPoint => primeGoal;

    public void SetDestination(Vector2 goal)
    {
        primeGoal = goal;
        var position = transform.position;
        if (Distance(position.x, position.y, goal) <= ArriveDistance)
        {
            // Already there: arrives in the next Update, so the caller finishes its own setup
            // before the arrival handlers run.
            _moving = false;
            _arrivalPending = true;
            return;
        }

        _arrivalPending = false;
        _moving = true;
        OnNavigationStarted?.Invoke();
    }

    /// <summary>
    /// Stops where the agent stands without raising any event.
    /// </summary>
    public void Stop()
    {
        _moving = false;
        _arrivalPending = false;
    }

    private void Update()
    {
        if (_arrivalPending)
        {
            _arrivalPending = false;
            OnDestinationReached?.Invoke();
            return;
        }

        if (!_moving)
            return;

        var position = transform.position;
        var goal = primeGoal;
        var distance = Distance(position.x, position.y, goal);
        var step = maxSpeed * Time.deltaTime;
        if (distance <= step || distance <= ArriveDistance)
        {
            transform.position = new Vector3(goal.x, goal.y, position.z);
            _moving = false;
            OnDestinationReached?.Invoke();
            return;
        }

        var t = step / distance;
        transform.position = new Vector3(position.x + (goal.x - position.x) * t,
            position.y + (goal.y - position.y) * t, position.z);
    }

    private static float Distance(float x, float y, Vector2 goal)
    {
        var dx = goal.x - x;
        var dy = goal.y - y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }
}
