using System.Collections;

// A whale: a harmless swimmer that keeps circling round the place it started.
public class Whale_Creature : SwimCreature
{
    public override void Initialize()
    {
        base.Initialize();
        CurrentState = SwimBehaviour.Idle;
    }

    public IEnumerator Idle_EnterState()
    {
        AdjustedSpeed = MinSpeed;
        SetCircleWaypoint(BoundsCenter);
        yield break;
    }

    public void Idle_Update()
    {
        UPDATE_MOVEMENT();
        if (DistanceToWaypoint < WaypointArrivalDist)
        {
            SetCircleWaypoint(BoundsCenter);
        }
    }
}
