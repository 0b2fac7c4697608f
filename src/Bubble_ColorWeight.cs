using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// Color weight.
	/// </summary>
	public struct ColorWeight
	{
		/// <summary>
		/// Pairs a color with a relative weight used by ColorRandomizer's weighted pick; weights
		/// need not sum to 1.
		/// </summary>
		public BubbleColorMask color;
		public float weight;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuameVio.BubbleShooter.ColorWeight"/> struct.
		/// </summary>
		/// <param name="color">Color.</param>
		/// <param name="weight">Random weight per color.</param>
		public ColorWeight(BubbleColorMask color, float weight)
		{
			this.color = color;
			this.weight = weight;
		}
	}
}
