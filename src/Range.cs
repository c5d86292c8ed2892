/// <summary>
/// A closed interval from min to max.
/// </summary>
[System.Serializable]
public class Range {
    public float min;
    public float max;

    public Range(float min, float max) {
        this.min = min;
        this.max = max;
    }
}
