using System.Collections.Generic;

/// <summary>
/// What the market offers: gold-for-credits exchanges, and gold packs bought in the store (product
/// ids of IAPManager.ConsumableProducts_Gold). The credits of an exchange are multiplied by the
/// player level's entry in MarketCreditsMult; levels above MAX_MULT_LEVEL use its entry. Icons load
/// from Resources/Market.
/// </summary>
public static class MarketItems_Constants
{
    public class MarketExchangeItem
    {
        /// <summary>Gold paid.</summary>
        public int Price;
        /// <summary>Credits got at multiplier 1.</summary>
        public int InGameValue;
        public string IconImageSprite;

        public MarketExchangeItem(int price, int in_game_value, string icon)
        {
            Price = price;
            InGameValue = in_game_value;
            IconImageSprite = icon;
        }
    }

    public class MarketIAPItem
    {
        public string ProductId;
        /// <summary>Gold got.</summary>
        public int InGameValue;
        public string IconImageSprite;
        /// <summary>Label sprite name without the language ending, or empty for none.</summary>
        public string LabelImageSprite;

        public MarketIAPItem(string product_id, int in_game_value, string icon, string label)
        {
            ProductId = product_id;
            InGameValue = in_game_value;
            IconImageSprite = icon;
            LabelImageSprite = label;
        }
    }

    public const byte MAX_MULT_LEVEL = 10;

    /// <summary>Credits multiplier by player level.</summary>
    public static Dictionary<byte, byte> MarketCreditsMult = new Dictionary<byte, byte>
    {
        {1, 1},
        {2, 1},
        {3, 2},
        {4, 2},
        {5, 3},
        {6, 3},
        {7, 4},
        {8, 4},
        {9, 5},
        {10, 5}
    };

    public static List<MarketExchangeItem> MarketExchangetems = new List<MarketExchangeItem>
    {
        new MarketExchangeItem(10, 1000, "credits_1"),
        new MarketExchangeItem(50, 5500, "credits_2"),
        new MarketExchangeItem(100, 12000, "credits_3"),
        new MarketExchangeItem(500, 65000, "credits_4")
    };

    public static List<MarketIAPItem> MarketIAPItems = new List<MarketIAPItem>
    {
        new MarketIAPItem("gold100", 100, "gold_1", string.Empty),
        new MarketIAPItem("gold250", 250, "gold_2", string.Empty),
        new MarketIAPItem("gold1000", 1000, "gold_3", "label_popular"),
        new MarketIAPItem("gold2500", 2500, "gold_4", string.Empty),
        new MarketIAPItem("gold7500", 7500, "gold_5", "label_best")
    };
}
