/// <summary>
/// How a continue was paid for: a life, crystals, or a reward ad. Only Paid raises the price.
/// </summary>
public enum ContinueSource {
    Free,
    Paid,
    AdReward
}
