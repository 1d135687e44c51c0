/*
 * Avalonia user control that builds its markup-defined layout when constructed.
 */
using Avalonia.Controls;

namespace RenveDex.Desktop.Views
{
    public partial class LadeTypenView : UserControl
    {
        public LadeTypenView()
        {
            InitializeComponent();
        }
    }
}
