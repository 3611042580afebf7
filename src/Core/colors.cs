/*
 * Converts between WPF colors and eight-digit hex ARGB text, and defines shared brushes for
 * windows, the canvas and block states. The brushes are built from packed 32-bit ARGB numbers
 * unpacked by the long overload, and the brush overload hands off to the Color overload for text
 * output.
 */
using System.Windows.Media;

namespace BelriZa.Core
{
    static public class colors
    {
        static public string ParseColor(SolidColorBrush brush)
        {
            return ParseColor(brush.Color);
        }

        /// <summary>
        /// Appends alpha, red, green and blue as two uppercase hex digits each, so alpha 0x90 with
        /// red FF, green 50 and blue 42 gives "90FF5042", with no # prefix.
        /// </summary>
        static public string ParseColor(Color color)
        {
            string background;
            background = "";
            background += color.A.ToString("X2");
            background += color.R.ToString("X2");
            background += color.G.ToString("X2");
            background += color.B.ToString("X2");
            return background;
        }

        /// <summary>
        /// Each shift moves one byte to the bottom and the byte cast keeps only those 8 bits, so
        /// 0x90FF5042 gives A 0x90, R 0xFF, G 0x50 and B 0x42, and any bits above 32 are dropped.
        /// </summary>
        static public Color ParseColor(long value)
        {
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)(value)); ;
        }

        //---------------------------------------------------------------------------
        public static SolidColorBrush Windows_Background = new SolidColorBrush(ParseColor(0xFF2F2F2F)); // Цвет фона окна
        public static SolidColorBrush Windows_Foreground = new SolidColorBrush(ParseColor(0xFFFFFFA6)); // Цвет текста окна
        public static SolidColorBrush Windows_Border     = new SolidColorBrush(ParseColor(0xFF303030)); // Цвет рамки окна

        /// <summary>
        /// Each field holds one brush instance, so changing its Color through any reference changes
        /// every place that uses it.
        /// </summary>
        public static SolidColorBrush Canvas_Foreground = new SolidColorBrush(ParseColor(0xFFAAAAAA)); 
        public static SolidColorBrush Canvas_Background = new SolidColorBrush(ParseColor(0xFF3D3D3D)); 
        public static SolidColorBrush Canvas_Border     = new SolidColorBrush(ParseColor(0xFFDDDDDD)); 

        //------------------------------------------------------------------------
        /// <summary>
        /// Цвет стандартного состояния блока
        /// </summary>
        public static SolidColorBrush Block_Background          = new SolidColorBrush(ParseColor(0xFF2D2D2D));
        /// <summary>
        /// Цвет выбранного блока
        /// </summary>
        public static SolidColorBrush Block_Background_selected = new SolidColorBrush(ParseColor(0xFF8AA7AF));
        /// <summary>
        /// Цвет блока после изменения целевого параметра
        /// </summary>
        public static SolidColorBrush Block_Background_moded    = new SolidColorBrush(ParseColor(0xFF1C1729));
        /// <summary>
        /// Цвет ошибки блока
        /// </summary>
        public static SolidColorBrush Block_Background_error    = new SolidColorBrush(ParseColor(0xFF792936));
        /// <summary>
        /// Цвета текста для стандартного состояния блока
        /// </summary>
        public static SolidColorBrush Block_Foreground          = new SolidColorBrush(ParseColor(0xFFFFFFFF));
        public static SolidColorBrush Block_Foreground_moded    = new SolidColorBrush(ParseColor(0xFFFFD700));
        public static SolidColorBrush Block_Foreground_error    = new SolidColorBrush(ParseColor(0xFFFF5042));
        /// <summary>
        /// The _t brushes keep the RGB of their solid counterparts but use alpha 0x90 instead of
        /// 0xFF, so they are partly see-through.
        /// </summary>
        public static SolidColorBrush Block_Foreground_error_t  = new SolidColorBrush(ParseColor(0x90FF5042));
        public static SolidColorBrush Block_Foreground_good     = new SolidColorBrush(ParseColor(0xFF50FF42));
        public static SolidColorBrush Block_Foreground_good_t   = new SolidColorBrush(ParseColor(0x9050FF42));
        /// <summary>
        /// Цвет рамки для стандартного состояния блока
        /// </summary>
        public static SolidColorBrush Block_Border              = new SolidColorBrush(ParseColor(0xFFBABABA));
        public static SolidColorBrush Block_Grid_Alarm          = new SolidColorBrush(ParseColor(0xFF6F3D3D));
        public static SolidColorBrush Block_Grid_Line1          = new SolidColorBrush(ParseColor(0x30678F99));
        public static SolidColorBrush Block_Grid_Line2          = new SolidColorBrush(ParseColor(0x30B6B6B6)); 
       
    }
}
