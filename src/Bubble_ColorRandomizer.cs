using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// Randomizes a bubble color
	/// </summary>
	[Serializable]
	public class ColorRandomizer
	{
		/// <summary>
		/// This defines what the randomizer will randomize since bubbles can have multiple colors
		/// </summary>
		[SerializeField]
		RandomType m_randomType;

		/// <summary>
		/// This defines when randomization occurs (e.g. should each bubble be random colored according to a random distribution, or should the randomization only calculate for a random color once)
		/// </summary>
		[SerializeField]
		RandomMethod m_randomMethod;

		/// <summary>
		/// Determines the weight of blue color in the color randomizer's distribution
		/// </summary>
		[SerializeField]
		float m_blueRandomWeight;

		/// <summary>
		/// Determines the weight of red color in the color randomizer's distribution
		/// </summary>
		[SerializeField]
		float m_redRandomWeight;

		/// <summary>
		/// Determines the weight of yellow color in the color randomizer's distribution
		/// </summary>
		[SerializeField]
		float m_yellowRandomWeight;

		/// <summary>
		/// Determines the weight of green color in the color randomizer's distribution
		/// </summary>
		[SerializeField]
		float m_greenRandomWeight;

		/// <summary>
		/// Determines the weight of purple color in the color randomizer's distribution
		/// </summary>
		[SerializeField]
		float m_purpleRandomWeight;

		/// <summary>
		/// Determines the weight of cerulean color in the color randomizer's distribution
		/// </summary>
		[SerializeField]
		float m_tealRandomWeight;

		/// <summary>
		/// Holds the last picked color. In once mode, GetRandomColor returns it on every call until
		/// ResetActiveRandomBubble clears it.
		/// </summary>
		BubbleColorMask? randomBubble;
		/// <summary>
		/// Cached complement for GetRandomComplementOnce, cleared together with randomBubble.
		/// </summary>
		BubbleColorMask? randomBubbleComplement;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuameVio.BubbleShooter.ColorRandomizer"/> class.
		/// </summary>
		/// <param name="randomType">Random type.</param>
		/// <param name="randomMethod">Random method.</param>
		/// <param name="blueRandomWeight">Blue random weight.</param>
		/// <param name="redRandomWeight">Red random weight.</param>
		/// <param name="greenRandomWeight">Green random weight.</param>
		/// <param name="yellowRandomWeight">Yellow random weight.</param>
		/// <param name="purpleRandomWeight">Pink random weight.</param>
		/// <param name="tealRandomWeight">Purple random weight.</param>
		public ColorRandomizer(RandomType randomType, RandomMethod randomMethod, float blueRandomWeight, float redRandomWeight, float greenRandomWeight, float yellowRandomWeight, float purpleRandomWeight, float tealRandomWeight)
		{
			// Assigning through the properties would raise the changed events, but no handler can
			// be attached yet inside the constructor.
			this.randomType = randomType;
			this.randomMethod = randomMethod;
			this.blueRandomWeight = blueRandomWeight;
			this.redRandomWeight = redRandomWeight;
			this.greenRandomWeight = greenRandomWeight;
			this.yellowRandomWeight = yellowRandomWeight;
			this.pinkRandomWeight = purpleRandomWeight;
			this.purpleRandomWeight = tealRandomWeight;
		}

		/// <summary>
		/// Occurs when random type changed.
		/// </summary>
		public event Action<RandomType> RandomTypeChangedEvent;
		/// <summary>
		/// Occurs when random method changed.
		/// </summary>
		public event Action<RandomMethod> RandomMethodChangedEvent;
		/// <summary>
		/// Occurs when blue color weight changed.
		/// </summary>
		public event Action<float> BlueRandomWeightChangedEvent;
		/// <summary>
		/// Occurs when red color weight changed.
		/// </summary>
		public event Action<float> RedRandomWeightChangedEvent;
		/// <summary>
		/// Occurs when green weight changed.
		/// </summary>
		public event Action<float> GreenRandomWeightChangedEvent;
		/// <summary>
		/// Occurs when yellow weight changed.
		/// </summary>
		public event Action<float> YellowRandomWeightChangedEvent;
		/// <summary>
		/// Occurs when purple random weight changed.
		/// </summary>
		public event Action<float> PurpleRandomWeightChangedEvent;
		/// <summary>
		/// Occurs when cerulean weight changed.
		/// </summary>
		public event Action<float> TealRandomWeightChangedEvent;

		/// <summary>
		/// Gets or sets the type of the random.
		/// </summary>
		/// <value>The type of the random.</value>
		public RandomType randomType
		{
			get
			{
				return this.m_randomType;
			}
			set
			{
				// The event fires only when the stored value actually changes; assigning an equal
				// value is silent. Floats are compared exactly.
				var lastValue = this.m_randomType;
				this.m_randomType = value;
				if (lastValue != this.m_randomType && RandomTypeChangedEvent != null)
					RandomTypeChangedEvent(this.m_randomType);
			}
		}

		/// <summary>
		/// Gets or sets the random method.
		/// </summary>
		/// <value>The random method.</value>
		public RandomMethod randomMethod
		{
			get
			{
				return this.m_randomMethod;
			}
			set
			{
				var lastValue = this.m_randomMethod;
				this.m_randomMethod = value;
				if (lastValue != this.m_randomMethod && RandomMethodChangedEvent != null)
					RandomMethodChangedEvent(this.m_randomMethod);
			}
		}

		/// <summary>
		/// Gets or sets the blue random weight.
		/// </summary>
		/// <value>The blue random weight.</value>
		public float blueRandomWeight
		{
			get
			{
				return this.m_blueRandomWeight;
			}
			set
			{
				var lastValue = this.m_blueRandomWeight;
				this.m_blueRandomWeight = value;
				if (lastValue != this.m_blueRandomWeight && BlueRandomWeightChangedEvent != null)
					BlueRandomWeightChangedEvent(this.m_blueRandomWeight);
			}
		}

		/// <summary>
		/// Gets or sets the red random weight.
		/// </summary>
		/// <value>The red random weight.</value>
		public float redRandomWeight
		{
			get
			{
				return this.m_redRandomWeight;
			}
			set
			{
				var lastValue = this.m_redRandomWeight;
				this.m_redRandomWeight = value;
				if (lastValue != this.m_redRandomWeight && RedRandomWeightChangedEvent != null)
					RedRandomWeightChangedEvent(this.m_redRandomWeight);
			}
		}

		/// <summary>
		/// Gets or sets the green random weight.
		/// </summary>
		/// <value>The green random weight.</value>
		public float greenRandomWeight
		{
			get
			{
				return this.m_greenRandomWeight;
			}
			set
			{
				var lastValue = this.m_greenRandomWeight;
				this.m_greenRandomWeight = value;
				if (lastValue != this.m_greenRandomWeight && GreenRandomWeightChangedEvent != null)
					GreenRandomWeightChangedEvent(this.m_greenRandomWeight);
			}
		}

		/// <summary>
		/// Gets or sets the yellow random weight.
		/// </summary>
		/// <value>The yellow random weight.</value>
		public float yellowRandomWeight
		{
			get
			{
				return this.m_yellowRandomWeight;
			}
			set
			{
				var lastValue = this.m_yellowRandomWeight;
				this.m_yellowRandomWeight = value;
				if (lastValue != this.m_yellowRandomWeight && YellowRandomWeightChangedEvent != null)
					YellowRandomWeightChangedEvent(this.m_yellowRandomWeight);
			}
		}

		/// <summary>
		/// Gets or sets the random weight per color.
		/// </summary>
		/// <value>The random weight per color.</value>
		public float pinkRandomWeight
		{
			get
			{
				return m_purpleRandomWeight;
			}
			set
			{
				float lastValue = m_purpleRandomWeight;
				m_purpleRandomWeight = value;
				if (lastValue != m_purpleRandomWeight && PurpleRandomWeightChangedEvent != null)
					PurpleRandomWeightChangedEvent(this.m_purpleRandomWeight);
			}
		}

		/// <summary>
		/// Gets or sets the cerulean weight per color.
		/// </summary>
		/// <value>The cerulean weight per color.</value>
		public float purpleRandomWeight
		{
			get
			{
				return this.m_tealRandomWeight;
			}
			set
			{
				float lastValue = this.m_tealRandomWeight;
				m_tealRandomWeight = value;
				if (lastValue != this.m_tealRandomWeight && TealRandomWeightChangedEvent != null)
					TealRandomWeightChangedEvent(this.m_tealRandomWeight);
			}
		}

		/// <summary>
		/// Gets a random bubble color of color BubbleColorMask.
		/// </summary>
		/// <returns>The random bubble color of color mask.</returns>
		public BubbleColorMask GetRandomColor()
		{
			// Simply return the same bubble color if the RandomMethod is set to ONCE mode.
			if (randomMethod == RandomMethod.once)
				if (randomBubble != null)
					return randomBubble.Value;

			// Give weights to each colors
			var colorWeightList = new List<ColorWeight> { 
                new ColorWeight(BubbleColorMask.blue, blueRandomWeight),
				new ColorWeight(BubbleColorMask.red, redRandomWeight),
				new ColorWeight(BubbleColorMask.green, greenRandomWeight),
				new ColorWeight(BubbleColorMask.yellow, yellowRandomWeight),
				new ColorWeight(BubbleColorMask.pink, pinkRandomWeight),
				new ColorWeight(BubbleColorMask.purple, purpleRandomWeight)
			}; 

			// Sum the total weight.
			float totalWeight = 0f;
			// Weights are relative and need not sum to 1.
			for (int i = 0; i < colorWeightList.Count; i++)
				totalWeight += colorWeightList[i].weight;

			// Grab a random nubmer from 0.0f ~ totalWeight.
			float random = UnityEngine.Random.Range(0f, totalWeight);

			// For loop through the list to check which number the random number lies in.
			// When the random number is greater than a color weight, it will jump on to the next weight.
			// If not, it will return the corresponding color as a random bubble.
			for (int i = 0; i < colorWeightList.Count; i++)
			{
				// Worked example: blue 1, red 3, others 0 gives a total of 4. A roll of 2.5 is not
				// below 1, so it drops to 1.5, which is below 3, and red is picked.
				if (random < colorWeightList[i].weight)
				{
					randomBubble = colorWeightList[i].color;
					break;
				}
				random -= colorWeightList[i].weight;
			}

			// If no slot matches, for example when all weights are 0, the previous pick is kept;
			// with no previous pick the result is 0.
			return randomBubble ?? (BubbleColorMask)0;
		}

		/// <summary>
		/// Gets a random bubble exclusively of BubbleColorMask excluding the active color for all numColors bubbles.
		/// </summary>
		/// <returns>The random bubble color of color mask.</returns>
		public BubbleColorMask GetRandomComplementOnce()
		{
			// Log an error since this method will execute only when the RandomMethod enum is set to RandomMethod.once.
			// Return with no color.
			if (randomMethod != RandomMethod.once)
			{
				// The complement depends on the single color fixed by once mode, so other modes
				// return no color.
				Debug.LogError("GetRandomComplement only works if randomMethod is equal to RandomMethod.once.");
				return (BubbleColorMask)0;
			}

			// The base color must be picked first so it can be excluded below.
			if (randomBubble == null)
				randomBubble = GetRandomColor();

			// Once picked, the complement is reused until ResetActiveRandomBubble.
			if (randomBubbleComplement != null)
				return randomBubbleComplement.Value;

			// Give weights to each colors
			var colorWeightList = new List<ColorWeight> {
				new ColorWeight(BubbleColorMask.blue, blueRandomWeight),
				new ColorWeight(BubbleColorMask.red, redRandomWeight),
				new ColorWeight(BubbleColorMask.green, greenRandomWeight),
				new ColorWeight(BubbleColorMask.yellow, yellowRandomWeight),
				new ColorWeight(BubbleColorMask.pink, pinkRandomWeight),
				new ColorWeight(BubbleColorMask.purple, purpleRandomWeight)
			};

			// remove the color weight to only include other color weights
			for (int i = 0; i < colorWeightList.Count; i++)
			{
				// Only the entry for the current color is removed; the other weights keep their
				// relative sizes.
				if (colorWeightList[i].color == randomBubble.Value)
				{
					colorWeightList.RemoveAt(i);
					break;
				}
			}

			// Sum the total weight.
			float totalWeight = 0f;
			// The excluded color's weight is not in the total, so a single color left with weight
			// 0 can never be picked.
			for (int i = 0; i < colorWeightList.Count; i++)
				totalWeight += colorWeightList[i].weight;

			// Grab a random nubmer from 0.0f ~ totalWeight.
			float random = UnityEngine.Random.Range(0f, totalWeight);

			// For loop through the list to check which number the random number lies in.
			// When the random number is greater than a color weight, it will jump on to the next weight.
			// If not, it will return the corresponding color as a random bubble.
			for (int i = 0; i < colorWeightList.Count; i++)
			{
				if (random < colorWeightList[i].weight)
				{
					randomBubbleComplement = colorWeightList[i].color;
					break;
				}
				random -= colorWeightList[i].weight;
			}

			return randomBubbleComplement ?? (BubbleColorMask)0;
		}

		/// <summary>
		/// Gets a random bubble exclusively of BubbleColorMask for each numColors of bubble.
		/// </summary>
		/// <returns>The random bubble color of color mask.</returns>
		public BubbleColorMask GetRandomComplementEach()
		{
			// Log an error since this method will execute only when the RandomMethod enum is set to RandomMethod.once.
			// Return with no color.
			if (randomMethod != RandomMethod.once)
			{
				// Same once-mode rule as GetRandomComplementOnce.
				Debug.LogError("GetRandomComplement only works if randomMethod is equal to RandomMethod.once.");
				return (BubbleColorMask)0;
			}

			if (randomBubble == null)
				randomBubble = GetRandomColor();

			// This local shadows the cached field, so a new complement is rolled on every call and
			// nothing is stored.
			BubbleColorMask randomBubbleComplement = BubbleColorMask.none;

			// Give weights to each colors
			var colorWeightList = new List<ColorWeight> { 
				new ColorWeight(BubbleColorMask.blue, blueRandomWeight),
				new ColorWeight(BubbleColorMask.red, redRandomWeight),
				new ColorWeight(BubbleColorMask.green, greenRandomWeight),
				new ColorWeight(BubbleColorMask.yellow, yellowRandomWeight),
				new ColorWeight(BubbleColorMask.pink, pinkRandomWeight),
				new ColorWeight(BubbleColorMask.purple, purpleRandomWeight)
			};

			// remove the color weight to only include other color weights
			for (int i = 0; i < colorWeightList.Count; i++)
			{
				if (colorWeightList[i].color == randomBubble.Value)
				{
					colorWeightList.RemoveAt(i);
					break;
				}
			}

			// Sum the total weight.
			float totalWeight = 0f;
			for (int i = 0; i < colorWeightList.Count; i++)
				totalWeight += colorWeightList[i].weight;

			// Grab a random nubmer from 0.0f ~ totalWeight.
			float random = UnityEngine.Random.Range(0f, totalWeight);

			// For loop through the list to check which number the random number lies in.
			// When the random number is greater than a color weight, it will jump on to the next weight.
			// If not, it will return the corresponding color as a random bubble.
			for (int i = 0; i < colorWeightList.Count; i++)
			{
				if (random < colorWeightList[i].weight)
				{
					randomBubbleComplement = colorWeightList[i].color;
					break;
				}
				random -= colorWeightList[i].weight;
			}

			// In case of any error, return (BubbleColorMask)0
			return (BubbleColorMask)randomBubbleComplement;
		}

		/// <summary>
		/// Clears both caches so the next once-mode call picks a new color and a new complement.
		/// </summary>
		public void ResetActiveRandomBubble()
		{
			randomBubble = null;
			randomBubbleComplement = null;
		}
	}
}
