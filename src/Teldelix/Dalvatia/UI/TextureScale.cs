using UnityEngine;

namespace Teldelix.Dalvatia.UI
{
	/// <summary>
	/// Resizes a texture in place by nearest-pixel sampling.
	/// </summary>
	public class TextureScale
	{
		public void Point(Texture2D texture, int width, int height)
		{
			int oldWidth = texture.width;
			int oldHeight = texture.height;
			Color32[] source = texture.GetPixels32();
			Color32[] result = new Color32[width * height];

			for (int y = 0; y < height; y++)
			{
				int row = y * oldHeight / height * oldWidth;
				for (int x = 0; x < width; x++)
				{
					result[y * width + x] = source[row + x * oldWidth / width];
				}
			}

			texture.Resize(width, height);
			texture.SetPixels32(result);
			texture.Apply();
		}
	}
}
