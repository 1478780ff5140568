/*
 * Registers Command as a dependency property of ImageButton, so XAML can bind or style it; the CLR
 * property only reads and writes that value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cyvelio.Petrel.ArcGis.Exporter.Views
{
    /// <summary>
    /// A button whose Command the inner button runs.
    /// </summary>
    public partial class ImageButton : UserControl
    {
        /// <summary>
        /// No default value is given, so an unset Command is null.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ImageButton));

        public ImageButton()
        {
            this.InitializeComponent();
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
