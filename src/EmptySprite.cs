using UnityEngine;

/// Provides an singleton instance of a minimal/empty sprite to be used as the sprite of any
/// Image, which only serves to trigger modifiers which don't rely on the image itself.
public static class EmptySprite
{
	private static Sprite instance;

	/// Gets the empty sprite instance. (Singleton/lazy)
	public static Sprite Get()
	{
		// Unity's null check also treats a destroyed sprite as null, so it gets reloaded; if the
		// resource is absent, Get returns null.
		if (instance == null)
		{
			instance = Resources.Load<Sprite>("procedural_ui_image_default_sprite");
		}
		return instance;
	}

	/// Returns true, if the given sprite is the empty sprite instance.
	public static bool IsEmptySprite(Sprite s)
	{
		// Comparison is by reference to the cached instance, so a separate copy of the same
		// texture does not count.
		if (Get() == s)
		{
			return true;
		}
		return false;
	}
}
