using UnityEngine.UI.ProceduralImage;

/// This is an example modifier. It is not used itself (by default), but offers
/// 4 additional radii parameters, for non-round controls, or setups with individual radii per corner
/// Note: for this to work, an actual (round) sprite must be used. (E.g. not the default ui sprite)
[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier
{
	[UnityEngine.SerializeField]
	private UnityEngine.Vector4 radius;
	public UnityEngine.Vector4 Radius
	{
		get { return radius; }
		set
		{
			// Setting through the property marks vertices dirty so the change redraws; writing the
			// field directly does not.
			radius = value;
			_Graphic.SetVerticesDirty();
		}
	}

	/// <summary>
	/// Returns the four radii unchanged and ignores the image size.
	/// </summary>
	public override UnityEngine.Vector4 CalculateRadius(UnityEngine.Rect imageRect)
	{
		return radius;
	}

	/// <summary>
	/// Editor-only clamp keeps each corner radius at zero or above; values set through Radius are
	/// not clamped.
	/// </summary>
	protected void OnValidate()
	{
		radius.x = UnityEngine.Mathf.Max(0, radius.x);
		radius.y = UnityEngine.Mathf.Max(0, radius.y);
		radius.z = UnityEngine.Mathf.Max(0, radius.z);
		radius.w = UnityEngine.Mathf.Max(0, radius.w);
	}
}
