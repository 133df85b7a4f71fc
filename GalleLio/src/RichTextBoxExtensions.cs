/*
 * Adds RichTextBox AppendText overloads that write text in a chosen color and font style, each
 * passing its arguments on to the color-and-style version.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GalleLio
{
    public static class RichTextBoxExtensions
    {
        public static void AppendText(this RichTextBox box, String text, Boolean isBold)
        {
            AppendText(box, text, box.ForeColor, isBold ? FontStyle.Bold : FontStyle.Regular);
        }

        public static void AppendText(this RichTextBox box, string text, Color color, bool isBold)
        {
            AppendText(box, text, color, isBold ? FontStyle.Bold : FontStyle.Regular);
        }

        public static void AppendText(this RichTextBox box, string text, FontStyle style)
        {
            AppendText(box, text, box.ForeColor, style);
        }

        /// <summary>
        /// Moving a zero-length selection to the end makes the color and font apply only to the new
        /// text, and afterward the original selection color and the box's font are restored.
        /// Calling it without a style gives bold.
        /// </summary>
        public static void AppendText(this RichTextBox box, string text, Color color, FontStyle style = FontStyle.Bold)
        {
            Color origColor = box.SelectionColor;
            Font origFont = box.Font;

            box.SelectionStart = box.TextLength;
            box.SelectionLength = 0;

            if (style != origFont.Style)
                box.SelectionFont = new Font(origFont, style);

            box.SelectionColor = color;
            // This one-argument call resolves to the control's own AppendText, not to these
            // extensions, so it does not recurse.
            box.AppendText(text);
            box.SelectionColor = origColor;
            box.SelectionFont = origFont;
            box.ScrollToCaret();
        }
    }
}
