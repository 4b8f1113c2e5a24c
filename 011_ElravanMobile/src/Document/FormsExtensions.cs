/*
 * Turns laid-out document elements into Xamarin.Forms views for an AbsoluteLayout. Document
 * colours map to Forms colours, text boxes become Labels, and advertisements become Images. Every
 * position and size in the layout bounds is multiplied by baseScale.
 */
using Elravan.Document;
using Elravan.Document.Drawing;
using Colors = Elravan.Document.Colors;
using Xamarin.Forms;

namespace Elravan.Mobile.Document
{
    public static class FormsExtensions
    {
        /// <summary>
        /// Maps document colours to Forms colours. Selected is drawn with a custom hex value rather
        /// than a Forms colour, and unlisted values fall back to Color.Default.
        /// </summary>
        public static Color ToFormsColor(this Colors color)
        {
            switch (color)
            {
                case Colors.Gray:
                    return Color.Gray;
                case Colors.Selected:
                    return Color.FromHex("#C77B3E");
                case Colors.LightGray:
                    return Color.LightGray;
                case Colors.Red:
                    return Color.Red;
                case Colors.Important:
                    return Color.FromHex("#CCCCCC");
                case Colors.Black:
                    return Color.Black;
                case Colors.White:
                    return Color.White;
                default:
                    return Color.Default;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the text box's font is not this platform's Font, since
        /// TypeFace is needed for family, bold and italic.
        /// </summary>
        public static Label ToLabel(this TextBox textBox, double baseScale)
        {
            Font font = (Font)textBox.Font;

            var label = new Label
            {
                Text = textBox.Text,
                TextColor = textBox.TextColor.ToFormsColor(),
                FontSize = textBox.Font.Size * baseScale,
                FontFamily = font.TypeFace.FamilyName
            };
            if (font.TypeFace.IsBold)
                label.FontAttributes |= FontAttributes.Bold;
            if (font.TypeFace.IsItalic)
                label.FontAttributes |= FontAttributes.Italic;

            // Left and Top alignments match no case and keep the Label's default alignment.
            switch (textBox.HorizontalAlignment)
            {
                case HorizontalAlignments.Center:
                    label.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                case HorizontalAlignments.Right:
                    label.HorizontalTextAlignment = TextAlignment.End;
                    break;
            }

            switch (textBox.VerticalAlignment)
            {
                case VerticalAlignments.Middle:
                    label.VerticalTextAlignment = TextAlignment.Center;
                    break;

                case VerticalAlignments.Bottom:
                    label.VerticalTextAlignment = TextAlignment.End;
                    break;
            }

            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.None);
            // Bounds are absolute in scaled units, and the height gets 2 extra document units
            // before scaling. For example, Height 20 at baseScale 1.5 gives 33.
            AbsoluteLayout.SetLayoutBounds(label, new Xamarin.Forms.Rectangle(textBox.Left * baseScale, textBox.Top * baseScale, textBox.Width * baseScale, (textBox.Height + 2) * baseScale));
            return label;
        }

        public static Image ToImage(this Advertisement advertisement, byte[] imageBytes, double baseScale)
        {
            var image = new Image
            {
                Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes)),
                WidthRequest = advertisement.Width,
                HeightRequest = advertisement.PaddingTop + advertisement.HeightNoPadding,
                Aspect = Aspect.Fill
            };
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.None);
            // The layout box grows by Setup.AdMargin on every side. For example, Left 100, Width
            // 200, AdMargin 4 and baseScale 2 give x 192 and width 416. WidthRequest and
            // HeightRequest above stay unscaled.
            AbsoluteLayout.SetLayoutBounds(image, new Xamarin.Forms.Rectangle((float)(advertisement.Left - Setup.AdMargin) * baseScale, (float)(advertisement.Top + advertisement.PaddingTop - Setup.AdMargin) * baseScale, (float)(advertisement.Width + Setup.AdMargin * 2) * baseScale, (float)(advertisement.HeightNoPadding + Setup.AdMargin * 2) * baseScale));
            return image;
        }
    }
}
