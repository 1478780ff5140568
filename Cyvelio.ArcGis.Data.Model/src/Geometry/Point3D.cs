using System;

namespace Cyvelio.ArcGis.Data.Model.Geometry
{
    /// <summary>
    /// Represents a 3d point
    /// </summary>
    public sealed class Point3D : IEquatable<Point3D>
    {
        /// <summary>
        /// The x value
        /// </summary>
        public double X { get; set; }
        
        /// <summary>
        /// The y value
        /// </summary>
        public double Y { get; set; }
        
        /// <summary>
        /// The z value
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// Constructs a new point
        /// </summary>
        /// <param name="x">The x value for the point</param>
        /// <param name="y">The y value for the point</param>
        /// <param name="z">The z value for the point</param>
        public Point3D(double x, double y, double z)
        {
            // Coordinates are set through the public setters, so a point can still be changed
            // after it is built.
            this.X = x;
            this.Y = y;
            this.Z = z;
        }


        /// <summary>
        /// Coordinates are compared with exact ==, so values differing by rounding are unequal, and
        /// a point with NaN equals only itself by reference.
        /// </summary>
        public bool Equals(Point3D p)
        {
            // If parameter is null, return false.
            if (p == null)
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, p))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (this.GetType() != p.GetType())
            {
                return false;
            }

            // Return true if the fields match.
            // Note that the base class is not invoked because it is
            // System.Object, which defines Equals as reference equality.
            return (X == p.X) && (Y == p.Y) && (Z == p.Z);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Point3D);
        }

        /// <summary>
        /// Equal points give equal hash codes, so they meet as one key in a set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }
    }
}
