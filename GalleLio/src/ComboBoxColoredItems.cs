/*
 * A combo box that paints each entry itself so that every entry can carry its own text colour.
 * Items must be ComboBoxItem instances, because the draw handler casts each entry to that type and
 * draws its Text in its ForeColor, switching to yellow while the entry is selected. The owner-draw
 * mode set in the constructor is what makes the framework route painting through the draw
 * override.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace GalleLio
{
    public class ComboBoxColoredItems : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// An entry pairing display text with an arbitrary value and a colour; its fields are set
        /// only by the constructors.
        /// </summary>
        public class ComboBoxItem
        {
            private String m_text;
            private object m_value;
            private Color m_forecolor;

            public Color ForeColor
            {
                get
                {
                    return m_forecolor;
                }
            }

            public String Text
            {
                get
                {
                    return m_text;
                }
            }

            public Object Value
            {
                get
                {
                    return m_value;
                }
            }

            /// <summary>
            /// Leaves text and value null; the colour defaults to black.
            /// </summary>
            public ComboBoxItem()
            {
                m_forecolor = Color.Black;
            }

            public ComboBoxItem(String text, object value)
            {
                m_forecolor = Color.Black;

                m_text = text;
                m_value = value;
            }

            public ComboBoxItem(String text, object value, Color color)
            {
                m_forecolor = color;

                m_text = text;
                m_value = value;
            }

            /// <summary>
            /// Returns the text so that the base ComboBox, which falls back to ToString when
            /// formatting an entry, shows the same text the owner-draw code paints.
            /// </summary>
            public override string ToString()
            {
                return m_text;
            }
        }   // ComboBoxItem

        public ComboBoxColoredItems()
        {
            // OwnerDrawFixed makes the control call OnDrawItem for each entry, with every item the
            // same height.
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            e.DrawBackground();

            // Index is -1 when the control paints with no entry, so in that case only the
            // background is drawn.
            if (0 <= e.Index)
            {
                ComboBoxItem item = (ComboBoxItem)this.Items[e.Index];
                Brush brush = new SolidBrush(item.ForeColor);

                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    // A selected entry swaps its own colour for a fixed yellow brush, drawn over
                    // the highlighted background painted above.
                    brush = Brushes.Yellow;
                }
                e.Graphics.DrawString(item.Text, this.Font, brush, (float)(e.Bounds.X), (float)(e.Bounds.Y));
            }
        }
    }
}
