/// <summary>
/// The causes a run can crash from, such as a hole or an obstacle.
/// </summary>
public enum CrashReason {
    FallDownHole,
    CollideWithObstacle,
    ObstacleExplosion,
    TrialEnded,
    ForcedCrash
}
