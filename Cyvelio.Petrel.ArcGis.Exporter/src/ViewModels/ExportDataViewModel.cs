/*
 * Models one node of a tree of items offered for export, serialized to JSON on an opt-in basis so
 * that only the name, children, droid, domain and full path are written. Checking a node pushes
 * its state down to its descendants, and each parent then recomputes its own state from its
 * children, all the way up to the root. Upward propagation depends on parent links, which
 * Initialize sets from the root after the tree is built. GetAllChildren and GetSelectedItems
 * flatten the subtree depth-first into lists.
 */
using Newtonsoft.Json;
using Slb.Ocean.Petrel.DomainObject;
using System.Collections.Generic;
using System.Diagnostics;

namespace Cyvelio.Petrel.ArcGis.Exporter.ViewModels
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ExportDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by Initialize; the root's parent stays null, so changes stop propagating upward
        /// there.
        /// </summary>
        [JsonIgnore] private ExportDataViewModel _parent;

        [JsonProperty("name")] public string Name { get; private set; }

        [JsonProperty("children")] public List<ExportDataViewModel> Children { get; set; }

        [JsonProperty("droid")] public string Droid { get; set; }

        [JsonProperty("domain")] public Domain Domain { get; set; }

        [JsonIgnore] public ItemType Type { get; set; }

        [JsonProperty("fullpath")] public string FullPath { get; set; }

        [JsonIgnore]
        public string ArcGISDatabase
        {
            get => _arcGISDatabase;
            set
            {
                _arcGISDatabase = value;
            }
        }

        /// <summary>
        /// Default geodatabase name; the setter raises no change notification.
        /// </summary>
        [JsonIgnore] private string _arcGISDatabase = "DEMO.gdb";

        private bool _isExpanded;

        [JsonIgnore]
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        [JsonIgnore] private System.Windows.Visibility _isVisible;

        /// <summary>
        /// Tri-state value: null means the children are mixed.
        /// </summary>
        [JsonIgnore] private bool? _isChecked = false;

        public ExportDataViewModel(string name)
        {
            Name = name;
            Children = new List<ExportDataViewModel>();
        }

        [JsonIgnore]
        public System.Windows.Visibility IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        [JsonIgnore]
        public bool? IsChecked
        {
            get { return _isChecked; }
            // Setting from outside propagates both down to the children and up to the parent.
            set { SetIsChecked(value, true, true); }
        }

        [JsonIgnore]
        public bool IsSelected { get; set; }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            Trace.WriteLine(string.Format("Entered SetIsChecked: {0}", Name));
            if (Children == null)
            {
                Trace.WriteLine("Children == null");
            }

            // This early return ends the upward recursion: when a parent recomputes a state it
            // already has, nothing further changes and no events fire.
            if (value == _isChecked)
            {
                return;
            }

            _isChecked = value;

            // A null (mixed) state is never pushed down, so children keep their own states.
            if (updateChildren && _isChecked.HasValue)
            {
                // Children are told not to update their parent, so this node is not re-verified
                // once per child; the single upward check below covers it.
                Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));
            }

            // The parent recomputes its state and calls SetIsChecked with updateParent true, so
            // the recalculation climbs to the root but never back down.
            if (updateParent && _parent != null)
            {
                _parent.VerifyCheckedState();
            }

            // Only checking sets IsSelected and expands the parent; unchecking leaves IsSelected
            // as it was.
            if (value == true)
            {
                if (_parent != null)
                {
                    _parent.IsExpanded = true;
                }
                else
                {
                    Trace.WriteLine("_parent == null => do not expand it.");
                }

                IsSelected = true;
                OnPropertyChanged("IsSelected");
            }

            OnPropertyChanged("IsChecked");
            Trace.WriteLine(string.Format("Leaving SetIsChecked: {0}", Name));
        }

        private void VerifyCheckedState()
        {
            Trace.WriteLine(string.Format("Entered VerifyCheckedState: {0}", Name));
            // Example: children true, true, false give true at index 0, then null at index 2. With
            // no children the state stays null.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                    continue;
                }

                if (state != current)
                {
                    state = null;
                    break;
                }
            }

            SetIsChecked(state, false, true);
            Trace.WriteLine(string.Format("Leaving VerifyCheckedState: {0}", Name));
        }

        /// <summary>
        /// Must run once on the root after the tree is built, for example after deserialization, or
        /// checks will not reach parents.
        /// </summary>
        public void Initialize()
        {
            foreach (ExportDataViewModel child in Children)
            {
                //root parent is null
                child._parent = this;
                child.Initialize();
            }
        }

        //get childs recursively, put them in a list
        //true: get selected only items, false: get everything 
        public List<ExportDataViewModel> GetAllChildren(bool selected = true)
        {
            List<ExportDataViewModel> list = new List<ExportDataViewModel>();

            foreach (ExportDataViewModel child in Children)
            {
                // Only nodes with a non-empty Droid are returned, but the recursion below runs
                // anyway, so the descendants of group nodes are still collected.
                if (child != null && !string.IsNullOrEmpty(child.Droid) && (!selected || child.IsChecked == true))
                {
                    list.Add(child);
                }

                // Each parent is added before its descendants (pre-order).
                list.AddRange(child.GetAllChildren(selected));
            }

            return list;
        }

        public List<ExportDataViewModel> GetSelectedItems()
        {
            List<ExportDataViewModel> list = new List<ExportDataViewModel>();

            foreach (ExportDataViewModel child in Children)
            {
                // Unlike GetAllChildren, this does not require a Droid.
                if (child != null && child.IsSelected)
                {
                    list.Add(child);
                }

                list.AddRange(child.GetSelectedItems());
            }

            return list;
        }

        [JsonIgnore]
        public string JSon => JsonConvert.SerializeObject(this);

        public enum ItemType
        {
            Well,
            Seismic2D,
            Seismic3D,
            HorizonInterpretation2D,
            HorizonInterpretation3D,
            Surface,
            PointSet,
            PolylineSet,
            GeopolygonSet
        }
    }
}
