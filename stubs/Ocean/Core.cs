// Stand-in for the Petrel host (Slb.Ocean.Core): plugin and module contracts, the service registry, the
// data manager and console logging. A plain stand-in that lets the plug-in's code run; no Petrel code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.Basics;
using Slb.Ocean.Petrel.DomainObject.Basics;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Units;

namespace Slb.Ocean.Core
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LicenseAttribute : Attribute
    {
        public LicenseAttribute(string featureName)
        {
            FeatureName = featureName;
        }

        public string FeatureName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAppearanceAttribute : Attribute
    {
        public ModuleAppearanceAttribute(Type appearanceType)
        {
            AppearanceType = appearanceType;
        }

        public Type AppearanceType { get; }
    }

    public interface IModuleAppearance
    {
        string DisplayName { get; }
        string Description { get; }
        string ImageResourceName { get; }
        Uri ModuleUri { get; }
    }

    public interface IModule : IDisposable
    {
        void Initialize();
        void Integrate();
        void IntegratePresentation();
        void Disintegrate();
    }

    public class PluginIdentifier
    {
        public PluginIdentifier(string typeName, Version version)
        {
            TypeName = typeName;
            Version = version;
        }

        public string TypeName { get; }
        public Version Version { get; }
    }

    public class ModuleReference
    {
        public ModuleReference(Type moduleType)
        {
            ModuleType = moduleType;
        }

        public Type ModuleType { get; }
    }

    public class ModuleTrust
    {
        public ModuleTrust(string vendor, string publicKeyToken)
        {
            Vendor = vendor;
            PublicKeyToken = publicKeyToken;
        }

        public string Vendor { get; }
        public string PublicKeyToken { get; }
    }

    public abstract class Plugin
    {
        public abstract string AppVersion { get; }
        public abstract string Author { get; }
        public abstract string Contact { get; }
        public abstract IEnumerable<PluginIdentifier> Dependencies { get; }
        public abstract string Description { get; }
        public abstract string ImageResourceName { get; }
        public abstract Uri PluginUri { get; }
        public abstract IEnumerable<ModuleReference> Modules { get; }
        public abstract PluginIdentifier PluginId { get; }
        public abstract ModuleTrust Trust { get; }
        public abstract string Name { get; }
    }

    public interface IIdentifiable
    {
        Droid Droid { get; }
    }

    /// <summary>A data object's identifier.</summary>
    public sealed class Droid : IEquatable<Droid>
    {
        private readonly string _id;

        private Droid(string id)
        {
            _id = id;
        }

        public static Droid Empty { get; } = new Droid("");

        public bool IsEmpty => _id.Length == 0;

        public static Droid NewDroid() => new Droid(Guid.NewGuid().ToString("N"));

        public static Droid TryParse(string text) => text == null ? Empty : new Droid(text);

        public override string ToString() => _id;

        public bool Equals(Droid other) => other != null && other._id == _id;

        public override bool Equals(object obj) => Equals(obj as Droid);

        public override int GetHashCode() => _id.GetHashCode();
    }

    public class ServiceRegistry
    {
        internal readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
        internal readonly Dictionary<Tuple<Type, Type>, object> ObjectServices = new Dictionary<Tuple<Type, Type>, object>();

        public void AddService(Type serviceType, object service) => Services[serviceType] = service;

        /// <summary>A service for objects of objectType.</summary>
        public void AddService(Type objectType, Type serviceType, object service) => ObjectServices[Tuple.Create(objectType, serviceType)] = service;

        public void RemoveService(Type serviceType) => Services.Remove(serviceType);
    }

    /// <summary>
    /// The service registry. Services for an object are looked up by the object's type; the host's own
    /// factories answer from the objects themselves.
    /// </summary>
    public static class CoreSystem
    {
        public static ServiceRegistry Services { get; } = new ServiceRegistry();

        private static readonly HostFactories Factories = new HostFactories();

        public static T GetService<T>() => (T)GetService(null, typeof(T));

        public static T GetService<T>(object forObject) => (T)GetService(forObject, typeof(T));

        public static object GetService(object forObject, Type serviceType)
        {
            for (var type = forObject?.GetType(); type != null; type = type.BaseType)
                if (Services.ObjectServices.TryGetValue(Tuple.Create(type, serviceType), out var service))
                    return service;
            if (Services.Services.TryGetValue(serviceType, out var registered))
                return registered;
            return serviceType.IsInstanceOfType(Factories) ? Factories : null;
        }
    }

    internal class HostFactories : IBoreholeSettingsFactory, ILastUpdateInfoFactory, INameInfoFactory, IParentSourceFactory, IUnitServiceSettings
    {
        public IBoreholeSettings GetBoreholeSettings(object borehole) => (borehole as Petrel.DomainObject.Well.Borehole)?.Settings;

        public LastUpdateInfo GetLastUpdateInfo(object domainObject) =>
            domainObject is DomainObjectBase o ? new LastUpdateInfo { DateTimeOffset = o.LastModified } : null;

        public NameInfo GetNameInfo(object domainObject) =>
            new NameInfo { DisplayName = (domainObject as DomainObjectBase)?.Name ?? domainObject?.ToString() };

        public ParentSource GetParentSource(object domainObject) =>
            (domainObject as DomainObjectBase)?.Parent is object parent ? new ParentSource { Parent = parent } : null;

        public UnitSystem CurrentUISystem { get; } = new UnitSystem();
    }

    public interface ITransaction : IDisposable
    {
        void Lock(object domainObject);
        void Commit();
    }

    /// <summary>Keeps every data object made, so that it can be resolved by its Droid.</summary>
    public static class DataManager
    {
        private static readonly Dictionary<Droid, WeakReference> Objects = new Dictionary<Droid, WeakReference>();

        public static object DataSourceManager { get; } = new object();

        internal static void Register(IIdentifiable obj)
        {
            lock (Objects)
                Objects[obj.Droid] = new WeakReference(obj);
        }

        public static object Resolve(Droid droid)
        {
            lock (Objects)
                return droid != null && Objects.TryGetValue(droid, out var reference) ? reference.Target : null;
        }

        /// <summary>
        /// The thread argument is ignored, and Lock, Commit and Dispose do nothing, so edits to
        /// data objects take effect at once whether or not they were locked; in Petrel a
        /// transaction is tied to the given thread, and an object must be locked in it before it
        /// can be changed.
        /// </summary>
        public static ITransaction NewTransaction(Thread thread) => new Transaction();

        private class Transaction : ITransaction
        {
            public void Lock(object domainObject)
            {
            }

            public void Commit()
            {
            }

            public void Dispose()
            {
            }
        }
    }

    public static class CoreLogger
    {
        public static void Info(string message) => Console.WriteLine("INFO  " + message);
        public static void Warn(string message) => Console.WriteLine("WARN  " + message);
        public static void Error(string message) => Console.WriteLine("ERROR " + message);
    }
}
