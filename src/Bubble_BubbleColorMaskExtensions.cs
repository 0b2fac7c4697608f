using System.Collections.Generic;
using UnityEngine;
using System;

namespace QuameVio.BubbleShooter
{
	public static class BubbleColorMaskExtensions
	{
		/// <summary>
		/// Filled once with every BubbleColorMask value, including none.
		/// </summary>
		public static List<BubbleColorMask> BubbleColorMaskList
		{
			get
			{
				if (m_BubbleColorMaskList.Count == 0)
				{
					var colorMaskValues = Enum.GetValues(typeof(BubbleColorMask));
					foreach (BubbleColorMask mask in colorMaskValues)
					{
						m_BubbleColorMaskList.Add(mask);
					}
				}

				return m_BubbleColorMaskList;
			}
		}

		static List<BubbleColorMask> m_BubbleColorMaskList = new List<BubbleColorMask>();

		/// <summary>
		/// True when every bit of color is set in thisMask; when color is none, this is always
		/// true.
		/// </summary>
		public static bool IsColor(this BubbleColorMask thisMask, BubbleColorMask color)
		{
			return (thisMask & color) == color;
		}

		public static bool HasColor(this BubbleColorMask thisMask)
		{
			return thisMask != BubbleColorMask.none;	
		}

		/// <summary>
		/// Returns true if the current color mask (flag variable) contains more than one color
		/// </summary>
		/// <param name="thisMask"></param>
		/// <returns></returns>
		public static bool HasMultipleColors(this BubbleColorMask thisMask)
		{
			// More than one bit set; for example, 0b0101 has two colors and returns true.
			return thisMask != BubbleColorMask.none && !IsPowerOfTwo(thisMask);
		}

		public static bool IsEverything(this BubbleColorMask thisMask)
		{
			// ORs every declared value; including none adds no bits.
			BubbleColorMask everything = BubbleColorMask.none;
			for (int i = 0; i < BubbleColorMaskList.Count; i++)
				everything = everything | BubbleColorMaskList[i];
			return thisMask == everything;
		}

		/// <summary>
		/// Returns true if the color mask (flag variable) only contains a single color
		/// </summary>
		/// <param name="thisMask"></param>
		/// <returns></returns>
		public static bool IsPowerOfTwo(this BubbleColorMask thisMask)
		{
			// x & (x - 1) clears the lowest set bit: 0b0100 & 0b0011 = 0 gives a single color,
			// while 0b0110 & 0b0101 = 0b0100 does not.
			return thisMask != BubbleColorMask.none && (thisMask & (thisMask - 1)) == BubbleColorMask.none;
		}
	}
}
