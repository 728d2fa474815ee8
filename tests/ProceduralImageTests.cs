/*
 * Checks how each corner modifier sets the radius that a ProceduralImage reports in Info. Every
 * test builds one image through Image<T>, changes the modifier or the size, and reads Info back.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
using Xunit;

/// <summary>
/// The corner modifiers' rules, as the bomb-progress bar's ProceduralImage takes them.
/// </summary>
public class ProceduralImageTests : System.IDisposable
{
    /// <summary>
    /// xUnit creates and disposes one instance per test, so EngineLoop is reset after every test.
    /// </summary>
    public void Dispose() => EngineLoop.Reset();

    static (ProceduralImage, T) Image<T>(float width, float height) where T : ProceduralImageModifier
    {
        GameObject obj = new GameObject("Image", typeof(RectTransform));
        ((RectTransform)obj.transform).sizeDelta = new Vector2(width, height);
        ProceduralImage image = obj.AddComponent<ProceduralImage>();
        T modifier = obj.AddComponent<T>();
        // Runs after both components are added, so the dirty mark comes once the modifier exists.
        image.SetVerticesDirty();
        return (image, modifier);
    }

    [Fact]
    public void RoundIsHalfTheShorterSideAndFollowsTheSize()
    {
        (ProceduralImage image, _) = Image<RoundModifier>(200, 50);
        // At 200 by 50, half of the shorter side gives 50 / 2 = 25 for each corner.
        Assert.Equal(new Vector4(25, 25, 25, 25), image.Info.radius);
        Assert.Equal(200, image.Info.width);

        ((RectTransform)image.transform).sizeDelta = new Vector2(60, 80);
        // At 60 by 80 the shorter side is 60, so the radius becomes 30 with no new image.
        Assert.Equal(new Vector4(30, 30, 30, 30), image.Info.radius);
    }

    [Fact]
    public void UniformIsTheSameEverywhereAndFreePassesTheFourRadii()
    {
        (ProceduralImage uniform, UniformModifier uniformModifier) = Image<UniformModifier>(200, 50);
        uniformModifier.Radius = 7;
        Assert.Equal(new Vector4(7, 7, 7, 7), uniform.Info.radius);

        (ProceduralImage free, FreeModifier freeModifier) = Image<FreeModifier>(200, 50);
        freeModifier.Radius = new Vector4(1, 2, 3, 40);
        Assert.Equal(new Vector4(1, 2, 3, 40), free.Info.radius);
    }

    /// <summary>
    /// Each row gives the two Vector4 components that the side rounds; the other two stay 0.
    /// </summary>
    [Theory]
    [InlineData(OnlyOneEdgeModifier.ProceduralImageEdge.Top, 5, 5, 0, 0)]
    [InlineData(OnlyOneEdgeModifier.ProceduralImageEdge.Right, 0, 5, 5, 0)]
    [InlineData(OnlyOneEdgeModifier.ProceduralImageEdge.Bottom, 0, 0, 5, 5)]
    [InlineData(OnlyOneEdgeModifier.ProceduralImageEdge.Left, 5, 0, 0, 5)]
    public void OneEdgeRoundsOnlyItsSide(OnlyOneEdgeModifier.ProceduralImageEdge side, float x, float y, float z, float w)
    {
        (ProceduralImage image, OnlyOneEdgeModifier modifier) = Image<OnlyOneEdgeModifier>(200, 50);
        modifier.Side = side;
        modifier.Radius = 5;
        Assert.Equal(new Vector4(x, y, z, w), image.Info.radius);
    }

    [Fact]
    public void AnImageWithNoSpriteTakesTheEmptySprite()
    {
        (ProceduralImage image, _) = Image<RoundModifier>(10, 10);
        // No sprite is ever assigned here, yet the getter returns a sprite.
        Assert.NotNull(image.sprite);
        Assert.True(EmptySprite.IsEmptySprite(image.sprite));
    }
}
