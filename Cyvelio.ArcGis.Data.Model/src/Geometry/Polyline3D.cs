using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cyvelio.ArcGis.Data.Model.Geometry
{
    /// <summary>
    /// Represents a line
    /// </summary>
    public sealed class Polyline3D : IEnumerable
    {
        /// <summary>
        /// The sequence is stored as passed in. Later changes to the source, or a deferred query,
        /// show through this line.
        /// </summary>
        public readonly IEnumerable<Point3D> _points;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="points">The points of the line</param>
        public Polyline3D(IEnumerable<Point3D> points)
        {
            // Null is not checked here, so a null sequence fails only once it is enumerated or
            // counted.
            _points = points;
        }

        /// <summary>
        /// Implementation of IEnumerable interface
        /// </summary>
        public IEnumerator GetEnumerator() 
        {
            // The non-generic enumerator yields Point3D values as object.
            return _points.GetEnumerator();
        }
 
        /// <summary>
        /// Count runs the sequence again on every call, and for a deferred query that repeats the
        /// query.
        /// </summary>
        public int Count
        {
            get { return _points.Count();}
        }
    }
 }
