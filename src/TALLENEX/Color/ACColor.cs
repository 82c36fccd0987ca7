/*
 * Shared color presets, plus helpers that copy a color's RGB with a new alpha. The alias inside
 * the namespace makes Color mean UnityEngine.Color rather than the TALLENEX.Color namespace.
 */
using UnityEngine;

namespace TALLENEX.Color
{
	using Color = UnityEngine.Color;

	public static class ACColor
	{
		/// <summary>
		/// These are public static fields, not readonly, so reassigning one changes it for every
		/// caller.
		/// </summary>
		public static Color transparent = new Color(1f, 1f, 1f, 0f);
		public static Color halfTransparent = new Color(1f, 1f, 1f, 0.5f);
		public static Color hotPink = new Color(1f, 0.4117647f, 0.7058824f, 1f);
		public static Color deepSkyBlue = new Color(0f, 0.7490196f, 1f, 1f);

		/// <summary>
		/// 白から透明へ指定割合で補完して取得
		/// </summary>
		/// <param name="rate">0f～1f</param>
		/// <returns></returns>
		public static Color LerpAlphaWhiteToTransparent( float rate )
		{
			// Color.Lerp clamps rate: 0 gives opaque white, 0.5 gives white at alpha 0.5, and 1
			// gives transparent.
			return Color.Lerp( Color.white, transparent, rate );
		}

		/// <summary>
		/// 同じRGBで透明色取得
		/// </summary>
		public static Color GetTransparent( this Color color )
		{
			return new Color( color.r, color.g, color.b, 0f );
		}

		/// <summary>
		/// 同じRGBで不透明色取得
		/// </summary>
		public static Color GetOpacity( Color color )
		{
			// Has no this modifier, so it is called as ACColor.GetOpacity(color), not as an
			// extension.
			return new Color( color.r, color.g, color.b, 1f );
		}

		/// <summary>
		/// 同じRGBで半透明色取得
		/// </summary>
		public static Color GetHalfTransparent( this Color color )
		{
			return new Color( color.r, color.g, color.b, 0.5f );
		}

		/// <summary>
		/// 同じRGBで好きな不透明度を指定した色取得
		/// </summary>
		public static Color GetSelfColor( this Color color, float alpha )
		{
			return new Color( color.r, color.g, color.b, alpha );
		}
	}
}
