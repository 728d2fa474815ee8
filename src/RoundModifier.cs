using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// Rounds the calculates the radius so all corners are completely round.
/// Note: for this to work, an actual (round) sprite must be used. (E.g. not the default ui sprite)
[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
	public override Vector4 CalculateRadius(Rect imageRect)
	{
		// Half the shorter side makes the short ends full semicircles, for example 200x50 gives
		// radius 25.
		float radius = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
		return new Vector4(radius, radius, radius, radius);
	}
}
