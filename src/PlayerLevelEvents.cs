/*
 * Event types carrying a new level, or a brains change with its total.
 */
using Cydalor.Core.Event;

public class LeveledUpEvent : EventHelper<LeveledUpEvent> {
  public int NewLevel;
}

public class BrainsLevelIncremented : EventHelper<BrainsLevelIncremented> {
  public int Delta;
  public int Total;
}
