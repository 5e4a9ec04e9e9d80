using System.Drawing;

namespace Peldevio.ApplicationBlocks.LookAndFeel
{
    /// <summary>
    /// Pre-defined colours used in the Peldevio look and feel.
    /// </summary>
    public class TPeldevioColors
    {
        /// <summary>
        /// The Peldevio Blue colour.
        /// </summary>
        public static Color PeldevioBlue = ColorTranslator.FromHtml("#007DC3");
        /// <summary>
        /// The mouse over colour.
        /// </summary>
        public static Color MouseOver = ColorTranslator.FromHtml("#E6F0FF");
        /// <summary>
        /// The mouse down colour.
        /// </summary>
        public static Color MouseClick = ColorTranslator.FromHtml("#B4C8FF");
        /// <summary>
        /// The disabled item light colour.
        /// </summary>
        public static Color DisabledItemLight = Color.LightGray;
        /// <summary>
        /// The disabled item colour.
        /// </summary>
        public static Color DisabledItem = Color.Gray;
    }
}
