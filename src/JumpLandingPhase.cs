/// <summary>
/// Start is the touchdown on the pogo; End is the launch once the pogo has bounced back.
/// </summary>
public enum JumpLandingPhase {
    Start,
    End
}
