using Avalonia.Controls;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.Messaging;
using RenveDex.Core.Models;
using RenveDex.Desktop.Services;
using RenveDex.Desktop.ViewModels;
using System.Runtime.CompilerServices;

namespace RenveDex.Desktop.Views;

public partial class StatistikView : UserControl
{
}
