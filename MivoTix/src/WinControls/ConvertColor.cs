using System;
using System.Drawing;

namespace MivoTix.WinControls
{
	public class ConvertColor
	{
        /// <summary>
        /// In these formulas HUE_MAX is the scale for hue, saturation and lightness alike (0 to
        /// 360). SATURATION_MAX serves as the RGB channel maximum (255).
        /// </summary>
        private const float HUE_MAX = 360.0f;          
        private const float SATURATION_MAX = 255.0f;
        private const float LUMINNANCE_MAX = 240.0f;          

		/// <summary>
		/// Converst a value in the HLS color model into a equivalent color in the RGB color model
		/// </summary>
		public static void HSLToRGB(float hue, float sat, float lum,
			ref float r, ref float g, ref float b)
			{
			float magic1, magic2;


			// A grey colour has every channel at lum * 255 / 360, so lum 180 gives 127.5.
			if (sat == 0)
			{
				r = g = b = (float)(lum * SATURATION_MAX/HUE_MAX);
				return;
			} //if

			if (lum <= HUE_MAX / 2)
				magic2 = (lum * (HUE_MAX + sat) + HUE_MAX / 2) / HUE_MAX;
			else
				magic2 = lum + sat - (lum * sat + HUE_MAX / 2) / HUE_MAX;

			// magic2 and magic1 are the upper and lower channel levels that _GetRGBComponent
			// interpolates between.
			magic1 = (float)(2 * lum - magic2);

			// Red is sampled at hue + 120 and blue at hue - 120. _GetRGBComponent wraps these back
			// into 0 to 360.
			r = (float)((_GetRGBComponent(magic1, magic2, hue + HUE_MAX / 3) * SATURATION_MAX + HUE_MAX / 2) / HUE_MAX);
			g = (float)((_GetRGBComponent(magic1, magic2, hue) * SATURATION_MAX + HUE_MAX / 2) / HUE_MAX);
			b = (float)((_GetRGBComponent(magic1, magic2, hue - HUE_MAX / 3) * SATURATION_MAX + HUE_MAX / 2) / HUE_MAX); 
		} //HLSToRGB


		/// <summary>
		/// This is a piecewise curve over 0 to 360. It rises from magic1 to magic2 over 0 to 60,
		/// stays at magic2 up to 180, falls back between 180 and 240, and is magic1 after that.
		/// </summary>
		private static float _GetRGBComponent(float magic1, float magic2, float hue)
		{
			// Range check: for hue for which the equation would tend to -ve
			if (hue < 0)
				hue += HUE_MAX;
			if (hue > HUE_MAX)
				hue -= HUE_MAX;

			if (hue < (HUE_MAX / 6))
				return magic1 + ((magic2 - magic1) * hue + (HUE_MAX / 12)) / (HUE_MAX / 6);
			if (hue < (HUE_MAX / 2))
				return magic2;
			if (hue < HUE_MAX - HUE_MAX / 3)  // 2/3
				return magic1 + ((magic2 - magic1) * (HUE_MAX * 2 / 3 - hue) + (HUE_MAX/12)) / (HUE_MAX / 6);
			return magic1;
		} //GetRGBComponent


		/// <summary>
		/// Takes channels in 0 to 255 and returns h, s and l on a 0 to 360 scale. Pure red (255, 0,
		/// 0) gives h 0, s about 360.5 and l about 180.5.
		/// </summary>
		public static void RGBToHSL(int r, int g, int b, ref float h, ref float s, ref float l) 
		{
			float cMax,cMin;        /* max and min RGB values */
			float  Rdelta,Gdelta,Bdelta; /* intermediate value: % of spread from max     */

			cMax = System.Math.Max(r, System.Math.Max(g, b));
			cMin = System.Math.Min(r, System.Math.Min(g, b));

			l = ((cMax + cMin) * HUE_MAX + 255) / (255 + 255);    /* calculate lightness */

			// For a grey, the hue is undefined, so it is fixed at 240 with saturation 0.
			if (cMax == cMin)
			{     /* r=g=b -->> Hue is undefined */
				s = 0;
				h = HUE_MAX * 2 / 3;  /* Saturation = 0 */
				return;
			} //if

			/* saturation */
			if (l <= HUE_MAX / 2) 
				s = (((cMax - cMin) * HUE_MAX) + ((cMax + cMin) / 2)) / (cMax + cMin);
			else 
				s = (((cMax - cMin) * HUE_MAX) + ((255 + 255 - cMax - cMin) / 2))/ (255 + 255 - cMax - cMin);

			/* hue */
			Rdelta = (((cMax - r) * (HUE_MAX / 6)) + ((cMax - cMin)/2))/(cMax-cMin);   /* calculate proportional distance between red/green/blue and max */
			Gdelta = (((cMax - g) * (HUE_MAX / 6)) + ((cMax - cMin)/2))/(cMax-cMin);
			Bdelta = (((cMax - b) * (HUE_MAX / 6)) + ((cMax - cMin)/2))/(cMax-cMin);

			if (r == cMax) 
				h = Bdelta - Gdelta;
			else if (g == cMax) 
				h = (float)(HUE_MAX / 3) + Rdelta - Bdelta;
			else   
				h = HUE_MAX * 2 / 3 + Gdelta - Rdelta;
			if (h<0)
				h = h + HUE_MAX;
			if (h>HUE_MAX)
				h = h - HUE_MAX;
		}


		/// <summary>
		/// Lightens a color by factor.
		/// </summary>
		public static Color LightenColor(Color color, float factor)
		{
			float a, r, g, b;
			a = color.A;//alpha
			r = color.R;
			g = color.G;
			b = color.B;
			// A factor outside (0, 1] returns the colour unchanged.
			if (factor > 0 && factor <=1f)
			{
				float H=0, S=0, L=0;
				ConvertColor.RGBToHSL(color.R, color.G, color.B, ref H, ref S, ref L);
				L += factor * (HUE_MAX - L);
				ConvertColor.HSLToRGB(H, S, L, ref r, ref g, ref b);
			}
			// Alpha is carried over untouched, and the int casts truncate the channels toward
			// zero.
			return Color.FromArgb((int)a, (int)r, (int)g, (int)b);
		}

		/// <summary>
		/// Darkens a color by a factor.
		/// </summary>
		public static Color DarkenColor(Color color, float factor)
		{
			float a, r, g, b;
			a = color.A;//alpha
			r = color.R;
			g = color.G;
			b = color.B;
			if (factor > 0 && factor <=1f)
			{
				float H=0, S=0, L=0;
				ConvertColor.RGBToHSL(color.R, color.G, color.B, ref H, ref S, ref L);
				L -= factor * L;
				ConvertColor.HSLToRGB(H, S, L, ref r, ref g, ref b);
			}
			return Color.FromArgb((int)a, (int)r, (int)g, (int)b);
		}
    }
}
