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
            // The application's dispatcher runs the action on the UI thread, also when called from
            // a worker thread; without an application the calling thread's dispatcher is used.
            await (Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher).InvokeAsync(act.Invoke, DispatcherPriority.Normal);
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
