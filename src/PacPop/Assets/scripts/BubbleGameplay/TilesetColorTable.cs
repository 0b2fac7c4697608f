/*
 * Holds four bubble colors, R1 to R4, which default to red, blue, green and yellow and can only be
 * changed by the constructors and RandomizeColors. RandomizeColors puts the given super color in
 * R1 and fills R2 to R4 with three other colors drawn at random from a fixed set of six.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;

using QuameVio.BubbleShooter;

public class TilesetColorTable
{
	private BubbleColorMask m_R1_Color = BubbleColorMask.red;
	private BubbleColorMask m_R2_Color = BubbleColorMask.blue;
	private BubbleColorMask m_R3_Color = BubbleColorMask.green;
	private BubbleColorMask m_R4_Color = BubbleColorMask.yellow;

	public TilesetColorTable ()
	{

	}

	public TilesetColorTable (TilesetColorTable myClone) : this (myClone.R1_Color, myClone.R2_Color, myClone.R3_Color, myClone.R4_Color)
	{
	}

	public TilesetColorTable (BubbleColorMask r1, BubbleColorMask r2, BubbleColorMask r3, BubbleColorMask r4)
	{
		R1_Color = r1;
		R2_Color = r2;
		R3_Color = r3;
		R4_Color = r4;
	}
		
	public BubbleColorMask R1_Color
	{
		get { return m_R1_Color; }
		private set { m_R1_Color = value; }
	}

	public BubbleColorMask R2_Color
	{
		get { return m_R2_Color; }
		private set { m_R2_Color = value; }
	}

	public BubbleColorMask R3_Color
	{
		get { return  m_R3_Color; }
		private set { m_R3_Color = value; }
	}

	public BubbleColorMask R4_Color
	{
		get { return m_R4_Color; }
		private set { m_R4_Color = value; }
	}

	public void RandomizeColors (BubbleColorMask superColor)
	{
		R1_Color = superColor;

		List<BubbleColorMask> swapColors = new List<BubbleColorMask> (){BubbleColorMask.blue, BubbleColorMask.green, BubbleColorMask.pink, BubbleColorMask.purple, BubbleColorMask.red, BubbleColorMask.yellow};

		// Removes the super color from the candidates, and setting i to -1 ends the loop, leaving
		// five colors. If the super color is not one of the six, nothing is removed and R2 to R4
		// come from all six. Either way at least three colors remain, so indices 0 to 2 are valid.
		for (int i = swapColors.Count - 1; i >= 0; --i)
		{
			if (swapColors [i] == superColor)
			{
				swapColors.RemoveAt (i);
				i = -1;
			}
		}

		ShuffleList (swapColors);

		R2_Color = swapColors [0];
		R3_Color = swapColors [1];
		R4_Color = swapColors [2];

		LogIt.Tom("super color " + R1_Color);
	}

	/// <summary>
	/// Performs an in-place Fisher–Yates shuffle using Unity's global random state. The integer
	/// overload of Random.Range excludes its maximum, so k runs from 0 to n and each element can
	/// either stay or move.
	/// </summary>
	private static void ShuffleList(System.Collections.IList list)
	{  
		int n = list.Count;  
		while (n > 1)
		{  
			n--;  
			int k = UnityEngine.Random.Range(0,n + 1);
			object value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}
	}

	public override string ToString ()
	{
		return string.Format ("[TilesetColorTable: R1_Color={0}, R2_Color={1}, R3_Color={2}, R4_Color={3}]", R1_Color, R2_Color, R3_Color, R4_Color);
	}
}
