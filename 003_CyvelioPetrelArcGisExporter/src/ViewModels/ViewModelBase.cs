using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;

namespace Cyvelio.Petrel.ArcGis.Exporter.ViewModels
{
    //DependencyObject: binding-friendly; INotifyPropertyChanged: property change events
    public class ViewModelBase : DependencyObject, INotifyPropertyChanged

    {
        public event PropertyChangedEventHandler PropertyChanged;

        //method that fires it
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static async Task UiThreadAction(System.Action act)
        {
            // CurrentDispatcher belongs to the calling thread, so the action runs on that thread's
            // dispatcher and not necessarily the UI thread.
            await Dispatcher.CurrentDispatcher.InvokeAsync(act.Invoke, DispatcherPriority.Normal);
        }

        /// <summary>
        /// async void: callers cannot await it, and exceptions from handlers are not returned to
        /// them.
        /// </summary>
        public async void OnPropertyChangedAsync(string property)
        {
            if (PropertyChanged != null)
            {
                await UiThreadAction(() => PropertyChanged(this, new PropertyChangedEventArgs(property)));
            }
        }

        /// <summary>
        /// A fresh DependencyObject is used only to read the designer flag.
        /// </summary>
        protected bool IsInDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());
    }
}
