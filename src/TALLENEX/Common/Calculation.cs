/*
 * Classifies a screen size as the nearest of three aspect ratios, 4:3, 16:9 or 2:1, whatever the
 * orientation.
 */
using UnityEngine;

namespace TALLENEX.Common
{
	public enum ResolutionType
	{
		NONE = 0,
		STANDERD,
		VISTA,
		SCOPE,
	}

	public class Calculation
	{
		/// <summary>
		/// 解像度を元に、アスペクトのタイプを取得する
		/// </summary>
		public static ResolutionType GetResolutionType(int width, int height)
		{
			//横持ち縦持ち判定
			if (width < height)
			{
				// Portrait sizes are swapped so the ratio is at least 1: 1080 by 1920 is handled
				// as 1920 by 1080.
				return GetResolutionType(height, width);
			}

			ResolutionType type = ResolutionType.NONE;
			float[] resolutionType = { 4f / 3f, 16f / 9f, 2 };
			float resultType = 0;

			float resultDifference = 10f;
			// Example: 2436 by 1125 gives about 2.17, nearest to 2, so SCOPE; the strict
			// comparison keeps the earlier ratio on an exact tie.
			for (int i = 0; i < resolutionType.Length; i++)
			{
				float res = Mathf.Abs(resolutionType[i] - (float)width / (float)height);
				//これまでの最小値よりも、今回演算値が低ければ演算結果を保存
				if (resultDifference > res)
				{
					resultDifference = res;
					resultType = resolutionType[i];
				}
			}

			//保存された値から、解像度判定
			if (resultType == resolutionType[0])
			{
				type = ResolutionType.STANDERD;
			}
			else if (resultType == resolutionType[1])
			{
				type = ResolutionType.VISTA;
			}
			else if (resultType == resolutionType[2])
			{
				type = ResolutionType.SCOPE;
			}

			return type;
		}
	}
}
