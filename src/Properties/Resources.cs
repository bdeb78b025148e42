/*
 * Ribbon images: each property reads an embedded PNG and decodes a new Bitmap on every access, so
 * each caller gets its own image object.
 */
using System.Drawing;

namespace ExcelAddInIkkatsu.Properties
{
    // リボンの画像（Resources フォルダーの埋め込み PNG。今は無地のプレースホルダー）
    internal static class Resources
    {
        private static Bitmap Image(string name)
        {
            // The resource name is built from the property name through nameof, so renaming a
            // property changes which embedded PNG it looks for.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ExcelAddInIkkatsu.Resources." + name + ".png"));
        }

        internal static Bitmap yamato_large => Image(nameof(yamato_large));
        internal static Bitmap sagawa_large => Image(nameof(sagawa_large));
        internal static Bitmap yupack_large => Image(nameof(yupack_large));
        internal static Bitmap fukutsu_large => Image(nameof(fukutsu_large));
        internal static Bitmap seino_large => Image(nameof(seino_large));
        internal static Bitmap askul_large => Image(nameof(askul_large));
        internal static Bitmap daiichi_large => Image(nameof(daiichi_large));
        internal static Bitmap license => Image(nameof(license));
        internal static Bitmap help => Image(nameof(help));
        internal static Bitmap apple_touch_icon_180x180 => Image(nameof(apple_touch_icon_180x180));
    }
}
