/*
 * Declares a command that also exposes a status value of a chosen type.
 */
namespace Cyvelio.Petrel.ArcGis.Exporter.ViewModels
{
    using System.Windows.Input;

    internal interface ICommandWithStatus<T> : ICommand
    {
        T Status { get; }
    }
}
