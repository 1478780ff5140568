// Stand-in for the Petrel host: UI, commands, contexts, workflow and file format contracts
// (Slb.Ocean.Petrel.UI, .Commands, .Contexts, .Workflow, .IO). A plain stand-in: no renderer, no windows
// of Petrel's own; the 3D window is a plain object whose snapshot is a bitmap of its size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OIV.Inventor;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel.Contexts;
using Slb.Ocean.Petrel.UI.Visualization3D;

namespace Slb.Ocean.Petrel.UI
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(object source)
        {
            Source = source;
        }

        public object Source { get; }
    }

    public class ImageChangedEventArgs : EventArgs
    {
        public ImageChangedEventArgs(object source)
        {
            Source = source;
        }

        public object Source { get; }
    }

    public interface IAppearance
    {
        string Text { get; }
        Bitmap Image { get; }
        event EventHandler<TextChangedEventArgs> TextChanged;
        event EventHandler<ImageChangedEventArgs> ImageChanged;
    }

    public class NameInfo
    {
        public string DisplayName { get; set; }
    }

    public interface INameInfoFactory
    {
        NameInfo GetNameInfo(object domainObject);
    }

    public class WellSymbol
    {
        public string Name { get; set; }
    }

    public interface IBoreholeSettings
    {
        WellSymbol WellSymbol { get; }
    }

    public class BoreholeSettings : IBoreholeSettings
    {
        public WellSymbol WellSymbol { get; set; } = new WellSymbol { Name = "Oil" };
    }

    public interface IBoreholeSettingsFactory
    {
        IBoreholeSettings GetBoreholeSettings(object borehole);
    }

    /// <summary>
    /// A 2D or 3D window: its snapshot is Snapshot, or a blank bitmap of its size; the camera and view
    /// volume are plain values, and window coordinates are world coordinates.
    /// </summary>
    public class Window3D
    {
        public bool Is2D { get; set; }
        public int Width { get; set; } = 400;
        public int Height { get; set; } = 300;
        public Bitmap Snapshot { get; set; }
        public Camera Camera3D { get; } = new Camera();

        public void SaveBMP(string fileName)
        {
            using (var bitmap = Snapshot != null ? new Bitmap(Snapshot) : new Bitmap(Width, Height))
            {
                if (Snapshot == null)
                    using (var g = Graphics.FromImage(bitmap))
                        g.Clear(Color.White);
                bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }

        public Point3 WindowToWorld(SbVec3f point) => new Point3(point.X, point.Y, point.Z);
    }
}

namespace Slb.Ocean.Petrel.UI.Visualization3D
{
    public class Camera
    {
        public SoSFVec3f position { get; } = new SoSFVec3f();
        public SbViewVolume ViewVolume { get; set; } = new SbViewVolume { Width = 1000, Height = 1000 };

        /// <summary>
        /// The aspect ratio is ignored and the stored volume is returned as is, whereas an Open
        /// Inventor camera fits its view volume to the given aspect ratio.
        /// </summary>
        public SbViewVolume GetViewVolume(float aspectRatio) => ViewVolume;
    }
}

namespace Slb.Ocean.Petrel.UI.Tools
{
    public class CommandItem
    {
        public CommandItem(string commandId)
        {
            CommandId = commandId;
        }

        public string CommandId { get; }
    }

    public class SimpleCommandContextMenuHandler<T>
    {
        /// <summary>
        /// The separatorBefore flag is dropped, so no separator is recorded, whereas Petrel puts a
        /// separator above the items when it is true.
        /// </summary>
        public SimpleCommandContextMenuHandler(bool separatorBefore, params CommandItem[] items)
        {
            Items = items;
        }

        public CommandItem[] Items { get; }
    }
}

namespace Slb.Ocean.Petrel.Contexts
{
    public class Context
    {
        public object ActiveWindow { get; set; }
        public object GetActiveWindow() => ActiveWindow;
    }
}

namespace Slb.Ocean.Petrel.Commands
{
    public abstract class SimpleCommandHandler
    {
        public abstract bool CanExecute(Context context);
        public abstract void Execute(Context context);
    }
}

namespace Slb.Ocean.Petrel.IO
{
    [Flags]
    public enum ImportExportCapabilities
    {
        ImportCapable = 1,
        ExportCapable = 2
    }

    public class FileFormatResult
    {
        public enum ResultType
        {
            Ok,
            Failed
        }

        private FileFormatResult(ResultType result)
        {
            Result = result;
        }

        public ResultType Result { get; }
        public static FileFormatResult Successful { get; } = new FileFormatResult(ResultType.Ok);
        public static FileFormatResult Failed { get; } = new FileFormatResult(ResultType.Failed);
    }

    public abstract class FileFormat
    {
        protected FileFormat(string typeName, string name, string extensions, ImportExportCapabilities capabilities, string description)
        {
            TypeName = typeName;
            Name = name;
            Extensions = extensions;
            Capabilities = capabilities;
            Description = description;
        }

        public string TypeName { get; }
        public string Name { get; }
        public string Extensions { get; }
        public ImportExportCapabilities Capabilities { get; }
        public string Description { get; }

        public abstract bool CanImportFiles(object targetCollection);
        public abstract FileFormatResult ImportFiles(IEnumerable<string> fileNames, object targetCollection);
        public abstract FileFormatResult ExportFile(string fileName, object objectToExport);
    }
}

namespace Slb.Ocean.Petrel.Workflow
{
    public abstract class Process
    {
        protected Process(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Control CreateUI() => CreateUICore();

        protected abstract Control CreateUICore();
    }

    public class WorkflowContext
    {
    }

    public class WorkstepException : Exception
    {
        public WorkstepException(string message) : base(message)
        {
        }
    }

    public class ArgumentPackageValidationError
    {
        public ArgumentPackageValidationError(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class ArgumentPackageValidationResult : List<ArgumentPackageValidationError>
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreInWorkflowAttribute : Attribute
    {
    }

    public class DescribedArgumentsByReflection
    {
    }

    public abstract class Workstep
    {
        public string UniqueId => UniqueIdCore;

        protected abstract string UniqueIdCore { get; }
    }

    /// <summary>What the workflow engine calls: validation, copying and running an argument package.</summary>
    public abstract class Workstep<TArgumentPackage> : Workstep where TArgumentPackage : class, new()
    {
        public TArgumentPackage CreateArgumentPackage() => new TArgumentPackage();

        public void CopyArgumentPackage(TArgumentPackage from, TArgumentPackage to) => CopyArgumentPackageCore(from, to);

        public ArgumentPackageValidationResult ValidateArgumentPackage(TArgumentPackage arguments, WorkflowContext context) =>
            ValidateArgumentPackageCore(arguments, context);

        public void InvokeSimple(TArgumentPackage arguments) => InvokeSimpleCore(arguments);

        protected virtual void CopyArgumentPackageCore(TArgumentPackage from, TArgumentPackage to)
        {
        }

        protected virtual ArgumentPackageValidationResult ValidateArgumentPackageCore(TArgumentPackage arguments, WorkflowContext context) =>
            new ArgumentPackageValidationResult();

        protected abstract void InvokeSimpleCore(TArgumentPackage arguments);
    }

    public abstract class WorkflowEditorUIFactory
    {
        public Control CreateDialogUI(Workstep workstep, object argumentPackage, WorkflowContext context) =>
            CreateDialogUICore(workstep, argumentPackage, context);

        protected abstract Control CreateDialogUICore(Workstep workstep, object argumentPackage, WorkflowContext context);
    }
}
