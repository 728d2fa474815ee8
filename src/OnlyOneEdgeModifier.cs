using UnityEngine.UI.ProceduralImage;

/// Rounds only one side of an image.
/// Note: for this to work, an actual (round) sprite must be used. (E.g. not the default ui sprite)
[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{
	[UnityEngine.SerializeField]
	private float radius;
	[UnityEngine.SerializeField]
	private ProceduralImageEdge side;

	public float Radius
	{
		get { return radius; }
		set
		{
			radius = value;
			_Graphic.SetVerticesDirty();
		}
	}

	public ProceduralImageEdge Side
	{
		get { return side; }
		set
		{
			side = value;
			_Graphic.SetVerticesDirty();
		}
	}

	public override UnityEngine.Vector4 CalculateRadius(UnityEngine.Rect imageRect)
	{
		// Every case leaves the corners off the rounded side at zero.
		switch (side)
		{
			case ProceduralImageEdge.Top:
				return new UnityEngine.Vector4(radius, radius, 0, 0);
			case ProceduralImageEdge.Right:
				return new UnityEngine.Vector4(0, radius, radius, 0);
			case ProceduralImageEdge.Bottom:
				return new UnityEngine.Vector4(0, 0, radius, radius);
			case ProceduralImageEdge.Left:
				return new UnityEngine.Vector4(radius, 0, 0, radius);
			default:
				return new UnityEngine.Vector4(0, 0, 0, 0);
		}
	}

	public enum ProceduralImageEdge
	{
		Top,
		Bottom,
		Left,
		Right
	}
}
