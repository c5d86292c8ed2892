namespace Cydalor.Core.Ads
{
	/// <summary>
	/// The kinds of ad the game asks for; the names are the ad type keys the providers use.
	/// </summary>
	public enum AdType
	{
		Boot,
		View,
		Reward
	}
}
