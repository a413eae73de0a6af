/*
 * Code-behind for a WPF window whose only logic is loading its XAML-defined content.
 */
using Libra.Core;
using Libra.FEM;
using System.Windows;
using System.Windows.Controls;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
