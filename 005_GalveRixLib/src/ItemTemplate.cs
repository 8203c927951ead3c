using System.Collections.Generic;

namespace GalveRixLib
{
    /// <summary>
    /// A named set of position columns (cfg/VisiblePositions.xml, JSON from the web client).
    /// </summary>
    public class ItemTemplate
    {
        public string TemplateName;
        public List<ItemDefinition> ItemDefinitions = new List<ItemDefinition>();
    }

    public class ItemDefinition
    {
        public enum ItemType
        {
            Int,
            Bool,
            Double,
            String
        }

        public string Name;
        public string DisplayName;
        public ItemType Type;
        public int DecPlaces;
        public double MinVal;
        public double MaxVal;
        public string isVisible;
        public string resultSuggestion;
    }

    /// <summary>
    /// The templates in use: read from cfg/VisiblePositions.xml, else the built-in default.
    /// </summary>
    public static class ItemTemplates
    {
        public static List<ItemTemplate> Templates = new List<ItemTemplate>();

        public static void Add(ItemTemplate template)
        {
            Templates.Add(template);
        }
    }
}
