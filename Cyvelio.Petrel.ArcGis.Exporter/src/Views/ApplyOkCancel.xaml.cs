/*
 * A reusable button bar whose Apply, OK and Close actions are supplied as bindable ICommand
 * dependency properties. If no OkCommand exists at construction, OK is wired to run Apply and then
 * Close with the same parameter. It does this only when both commands are set and both can
 * execute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
// ReSharper disable MemberCanBeInternal

namespace Cyvelio.Petrel.ArcGis.Exporter.Views
{
    public partial class ApplyOkCancel : UserControl
    {
        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(ApplyOkCancel));
        public static readonly DependencyProperty ApplyCommandProperty = DependencyProperty.Register("ApplyCommand", typeof(ICommand), typeof(ApplyOkCancel));
        /// <summary>
        /// Only OkCommand has explicit metadata; its default value is null, which the constructor
        /// tests for.
        /// </summary>
        public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(ApplyOkCancel), new PropertyMetadata());

        public ApplyOkCancel()
        {
            this.InitializeComponent();
            if (this.OkCommand == null)
            {
                // The default is stored as a local value, so a binding or value set later replaces
                // it.
                OkCommand = new DelegateCommand((p) =>
                {
                    // Both commands are checked before either one runs, so OK never applies
                    // without also being able to close; if either check fails, OK does nothing.
                    if (ApplyCommand != null && ApplyCommand.CanExecute(p) && CloseCommand != null && CloseCommand.CanExecute(p))
                    {
                        ApplyCommand.Execute(p);
                        CloseCommand.Execute(p);
                    }
                });
            }
            // IsCancel lets the Escape key activate the inner cancel button.
            cancel.button.IsCancel = true;
        }

        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public ICommand ApplyCommand
        {
            get { return (ICommand)GetValue(ApplyCommandProperty); }
            set { SetValue(ApplyCommandProperty, value); }
        }

        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }
    }
}
