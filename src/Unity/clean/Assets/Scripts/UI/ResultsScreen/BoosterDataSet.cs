/*
 * Holds the settings for one booster: its Booster value, tooltip data, on and free flags, and
 * references to its toggle, price and free-use UI. The price and name properties switch on the
 * booster field at every read, so changing booster changes both with no other setup.
 */
namespace QuameVio.Emoji
{
    [System.Serializable]
    public class BoosterDataSet
    {
        public string TooltipText = "boosterText";
        public int TooltipTextValue;
        public bool isOn;
        public bool usingFree;
        public UnityEngine.UI.Toggle toggle;
        public UnityEngine.Transform priceMark;
        public UnityEngine.UI.Text priceText;
        public UnityEngine.Transform freeMark;
        public UnityEngine.UI.Text freeText;
        public Booster booster;
        /// <summary>
        /// Reads the cost from ArBTestingService.GetInt at each access, so the value is whatever
        /// that service returns at that moment. A booster with no case here costs 0.
        /// </summary>
        public int price
        {
            get
            {
                switch (booster)
                {
                    case Booster.BonusScore:
                        return ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterCostBonusScore);
                    case Booster.DoubleBoxes:
                        return ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterCostDoubleBoxes);
                    case Booster.ExtraTime:
                        return ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterCostExtraTime);
                    case Booster.RainbowQueue:
                        return ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterCostRainbowQueue);
                    case Booster.SuperFill:
                        return ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterCostSuperFill);
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns a fixed label for each listed booster, and an empty string for any value not
        /// listed.
        /// </summary>
        public string name
        {
            get
            {
                string s = string.Empty;
                switch (booster)
                {
                    case Booster.BonusScore:
                        s = "BonusScore";
                        break;
                    case Booster.DoubleBoxes:
                        s = "DoubleBoxes";
                        break;
                    case Booster.ExtraTime:
                        s = "ExtraTime";
                        break;
                    case Booster.RainbowQueue:
                        s = "RainbowQueue";
                        break;
                    case Booster.SuperFill:
                        s = "SuperFill";
                        break;
                }
                return s;
            }
        }
    }
}
