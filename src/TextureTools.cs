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
		Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
		// assumes a square image, e.g. 4096 pixels give a side of 64.
		int num = (int)Mathf.Sqrt((float)pixels.Length);
		for (int i = 0; i < num; i++)
		{
			for (int j = 0; j < num; j++)
			{
				float x = (float)(j - num / 2);
				float y = (float)(i - num / 2);
				// distance past the radius; alpha fades over one pixel, e.g. 0.3 past gives 0.7.
				float num2 = Mathf.Sqrt(x * x + y * y) - (float)(num / 2);
				if (num2 >= 0f)
				{
					pixels[j + i * num].a = Mathf.Max(1f - num2, 0f);
				}
			}
		}
		texture2D.SetPixels(pixels, 0);
		texture2D.Apply();
		
		return texture2D;
	}
}
