/*
 * Shows brain progress toward the next unlock as a "current/required" label, a clipped fill bar
 * and an end cap moved to the edge of the fill.
 */
using UnityEngine;

public class ScoreBar : MonoBehaviour
{
	public tk2dTextMesh nextUnlockText;
	public tk2dClippedSprite brainsLevelSprite;
	public tk2dSprite brainsLevelSpriteEndCap;

	public void SetBrainsRequirements(float brainsAmountRequired, float currentBrains)
	{
		// Current is capped at required, so 200 of 150 shows "150/150" and a full bar.
		if (currentBrains > brainsAmountRequired)
		{
			currentBrains = brainsAmountRequired;
		}
		this.nextUnlockText.text = string.Format("{0}/{1}", Mathf.FloorToInt(currentBrains), Mathf.FloorToInt(brainsAmountRequired));
		float fillFraction = currentBrains / brainsAmountRequired;
		Rect clipRect = this.brainsLevelSprite.ClipRect;
		clipRect.width = Mathf.Clamp01(fillFraction);
		this.brainsLevelSprite.ClipRect = clipRect;
		if (this.brainsLevelSpriteEndCap != null)
		{
			Vector3 position = this.brainsLevelSpriteEndCap.transform.position;
			Bounds bounds = this.brainsLevelSprite.GetBounds();
			// The cap sits at the bar's left edge (its centre minus half its width) plus width
			// times fill; for example, width 4 centred at x 0 with fill 0.25 places it at -1.
			position.x = this.brainsLevelSprite.transform.position.x - bounds.size.x / 2f + bounds.size.x * fillFraction;
			Debug.Log(bounds);
			this.brainsLevelSpriteEndCap.transform.position = position;
		}
	}
}
