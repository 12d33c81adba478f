/*
 * Copies a texture's top mip level into a new RGBA texture, making pixels outside a centred circle
 * transparent.
 */
using UnityEngine;

public static class TextureTools
{
	public static Texture2D CircularCutoutTexture(Texture2D texture)
	{
		if (texture == null)
		{
			return null;
		}
		
		Color[] pixels = texture.GetPixels(0);
		Texture2D cutout = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
		// Side length comes from the pixel count, so a square texture is assumed; 64x64 gives 4096
		// pixels and a side of 64.
		int size = (int)Mathf.Sqrt(pixels.Length);
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				float x = j - size / 2;
				float y = i - size / 2;
				float outside = Mathf.Sqrt(x * x + y * y) - size / 2;
				if (outside >= 0f)
				{
					// Alpha falls off over one pixel past the radius: 0.5 beyond it gives alpha
					// 0.5, and 1 or more gives 0.
					pixels[j + i * size].a = Mathf.Max(1f - outside, 0f);
				}
			}
		}
		cutout.SetPixels(pixels, 0);
		cutout.Apply();
		
		return cutout;
	}
}
