using UnityEngine;

namespace Assets.TK2DEasyBinding.Extensions
{
	public static class SpriteExtensions
	{
		/// <summary>
		/// The current sprite's untrimmed size in source pixels.
		/// </summary>
		public static Vector2 GetSourcePixelSize(this tk2dBaseSprite sprite)
		{
			return sprite.CurrentSprite.untrimmedBoundsData[1];
		}

		/// <summary>
		/// Scales the sprite so its larger side is side pixels, e.g. 140x70 with side 70 gives 0.5.
		/// </summary>
		public static void AdjustSizeToSquare(this tk2dBaseSprite sprite, int side)
		{
			var size = sprite.GetSourcePixelSize();
			var scale = side / Mathf.Max(size.x, size.y);
			sprite.scale = new Vector3(scale, scale, 1f);
		}
	}
}
