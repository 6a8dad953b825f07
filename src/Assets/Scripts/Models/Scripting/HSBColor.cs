using UnityEngine;

public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float delta = max - min;

		h = 0f;
		if (delta > 0f) {
			if (max == color.r) {
				h = (color.g - color.b) / delta;
			} else if (max == color.g) {
				h = (color.b - color.r) / delta + 2f;
			} else {
				h = (color.r - color.g) / delta + 4f;
			}
			h /= 6f;
			if (h < 0f) {
				h += 1f;
			}
		}
		s = max > 0f ? delta / max : 0f;
		b = max;
		a = color.a;
	}

	public Color ToColor()
	{
		float hue = h - Mathf.Floor(h);
		float saturation = Mathf.Clamp01(s);
		float brightness = Mathf.Clamp01(b);

		float sector = hue * 6f;
		int index = (int)Mathf.Floor(sector) % 6;
		float fraction = sector - Mathf.Floor(sector);
		float p = brightness * (1f - saturation);
		float q = brightness * (1f - saturation * fraction);
		float t = brightness * (1f - saturation * (1f - fraction));

		switch (index) {
			case 0:
				return new Color(brightness, t, p, a);
			case 1:
				return new Color(q, brightness, p, a);
			case 2:
				return new Color(p, brightness, t, a);
			case 3:
				return new Color(p, q, brightness, a);
			case 4:
				return new Color(t, p, brightness, a);
			default:
				return new Color(brightness, p, q, a);
		}
	}
}
