using Avalonia.Controls;
namespace RenveDex.Desktop.Views; public partial class LadungenView : UserControl{ public LadungenView(){ InitializeComponent(); } }
