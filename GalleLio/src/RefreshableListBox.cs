/*
 * Exposes the ListBox's protected RefreshItem so callers can redraw one item.
 */
using System;
using System.Windows.Forms;

namespace GalleLio
{
    public class RefreshableListBox : ListBox
    {
        public void RefreshOneItem(Int32 index)
        {
            this.RefreshItem(index);
        }

    }
}
