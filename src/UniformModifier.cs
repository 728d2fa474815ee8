using UnityEngine.UI.ProceduralImage;

/// Rounds the all corners of an image with the same radius.
/// Note: for this to work, an actual (round) sprite must be used. (E.g. not the default ui sprite)
[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{
	[UnityEngine.SerializeField]
	private float radius;
	public float Radius
	{
		get { return radius; }
		set
		{
			radius = value;
			_Graphic.SetVerticesDirty();
		}
	}

	public override UnityEngine.Vector4 CalculateRadius(UnityEngine.Rect imageRect)
	{
		// The same radius is used for all four corners, whatever the image size.
		float r = radius;
		return new UnityEngine.Vector4(r, r, r, r);
	}
}
