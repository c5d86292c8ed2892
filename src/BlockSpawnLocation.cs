/// <summary>
/// Which end of a panner's block chain a new block is added to.
/// </summary>
public enum BlockSpawnLocation {
    Beginning,
    End
}
