// Stand-in for Esri's File Geodatabase API: shape buffers hold one shape record as bytes, in the public
// shapefile record layout with its Z and M extension (type, box, parts, points, Z range and values,
// M range and values), little endian. Getters give copies; setters write back.
using System;
using System.IO;
using System.Linq;

namespace Esri.FileGDB
{
    public enum ShapeType
    {
        PointZ = 9,
        PolylineZ = 10,
        PointZM = 11,
        PolylineZM = 13,
        PolygonZM = 15,
        MultipointZ = 20
    }

    public struct Point
    {
        public double x;
        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class ShapeBuffer : IDisposable
    {
        public byte[] shapeBuffer;
        public ulong inUseLength;

        public ShapeBuffer()
        {
        }

        public ShapeBuffer(ulong size)
        {
            Allocate(size);
        }

        public void Allocate(ulong size)
        {
            shapeBuffer = new byte[size];
            inUseLength = 0;
        }

        public void Dispose()
        {
        }

        private int Type => BitConverter.ToInt32(shapeBuffer, 0);
        private bool IsPoint => Type == 9 || Type == 11;
        private bool IsMultiPoint => Type == 20;
        private bool HasM => Type == 11 || Type == 13 || Type == 15;
        private protected int NumParts => IsPoint || IsMultiPoint ? 1 : BitConverter.ToInt32(shapeBuffer, 36);
        private protected int NumPoints => IsPoint ? 1 : BitConverter.ToInt32(shapeBuffer, IsMultiPoint ? 36 : 40);
        private protected int PartsOffset => 44;
        private protected int PointsOffset => IsPoint ? 4 : IsMultiPoint ? 40 : 44 + 4 * NumParts;
        private protected int ZRangeOffset => PointsOffset + 16 * NumPoints;
        private protected int ZsOffset => IsPoint ? ZRangeOffset : ZRangeOffset + 16;
        private protected int MRangeOffset => ZsOffset + 8 * NumPoints;
        private protected int MsOffset => IsPoint ? MRangeOffset : MRangeOffset + 16;

        private protected void SetupRecord(ShapeType type, int numParts, int numPoints)
        {
            var t = (int)type;
            var header = t == 9 || t == 11 ? 4 : t == 20 ? 40 : 44 + 4 * numParts;
            var extra = t == 9 || t == 11 ? 0 : 16;
            var size = header + 16 * numPoints + extra + 8 * numPoints + (HasMType(t) ? extra + 8 * numPoints : 0);
            Allocate((ulong)size);
            inUseLength = (ulong)size;
            Write(0, new[] { t });
            if (t == 20)
                Write(36, new[] { numPoints });
            else if (header > 4)
                Write(36, new[] { numParts, numPoints });
        }

        private static bool HasMType(int t) => t == 11 || t == 13 || t == 15;

        private protected T[] Read<T>(int offset, int count) where T : struct
        {
            var result = new T[count];
            Buffer.BlockCopy(shapeBuffer, offset, result, 0, Buffer.ByteLength(result));
            return result;
        }

        private protected void Write<T>(int offset, T[] values) where T : struct
        {
            Buffer.BlockCopy(values, 0, shapeBuffer, offset, Buffer.ByteLength(values));
        }

        private protected Point[] ReadPoints()
        {
            var xy = Read<double>(PointsOffset, 2 * NumPoints);
            return Enumerable.Range(0, NumPoints).Select(i => new Point(xy[2 * i], xy[2 * i + 1])).ToArray();
        }

        private protected void WritePoints(Point[] points)
        {
            Write(PointsOffset, points.SelectMany(p => new[] { p.x, p.y }).ToArray());
        }

        /// <summary>Sets the box and the Z and M ranges from the points.</summary>
        public void CalculateExtent()
        {
            var points = ReadPoints();
            if (points.Length == 0)
                return;
            Write(4, new[] { points.Min(p => p.x), points.Min(p => p.y), points.Max(p => p.x), points.Max(p => p.y) });
            var zs = Read<double>(ZsOffset, NumPoints);
            Write(ZRangeOffset, new[] { zs.Min(), zs.Max() });
            if (HasM)
            {
                var ms = Read<double>(MsOffset, NumPoints);
                Write(MRangeOffset, new[] { ms.Min(), ms.Max() });
            }
        }

        /// <summary>
        /// ISO WKB of the record as the given OGR kind: 1 point, 4 multipoint, 5 multi line (one line a
        /// part), 6 multi polygon (one polygon, one ring a part).
        /// </summary>
        internal byte[] ToWkb(int kind)
        {
            var points = ReadPoints();
            var zs = Read<double>(ZsOffset, NumPoints);
            var ms = HasM ? Read<double>(MsOffset, NumPoints) : null;
            // GDAL's OpenFileGDB driver cannot encode a NaN measure: such a shape is stored without measures.
            if (ms != null && ms.Any(double.IsNaN))
                ms = null;
            var parts = IsPoint || IsMultiPoint ? new[] { 0 } : Read<int>(PartsOffset, NumParts);
            var dims = ms != null ? 3000 : 1000;
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);

            void Header(int type)
            {
                w.Write((byte)1);
                w.Write(type + dims);
            }

            void Coords(int i)
            {
                w.Write(points[i].x);
                w.Write(points[i].y);
                w.Write(zs[i]);
                if (ms != null)
                    w.Write(ms[i]);
            }

            void Line(int part)
            {
                var start = parts[part];
                var end = part + 1 < parts.Length ? parts[part + 1] : points.Length;
                w.Write(end - start);
                for (var i = start; i < end; i++)
                    Coords(i);
            }

            switch (kind)
            {
                case 1:
                    Header(1);
                    Coords(0);
                    break;
                case 4:
                    Header(4);
                    w.Write(points.Length);
                    for (var i = 0; i < points.Length; i++)
                    {
                        Header(1);
                        Coords(i);
                    }
                    break;
                case 5:
                    Header(5);
                    w.Write(parts.Length);
                    for (var p = 0; p < parts.Length; p++)
                    {
                        Header(2);
                        Line(p);
                    }
                    break;
                default:
                    Header(6);
                    w.Write(points.Length == 0 ? 0 : 1);
                    if (points.Length == 0)
                        break;
                    Header(3);
                    w.Write(parts.Length);
                    for (var p = 0; p < parts.Length; p++)
                        Line(p);
                    break;
            }

            return stream.ToArray();
        }
    }

    public class MultiPartShapeBuffer : ShapeBuffer
    {
        public void Setup(ShapeType type, int numParts, int numPoints) => SetupRecord(type, numParts, numPoints);

        public int[] Parts
        {
            get => Read<int>(PartsOffset, NumParts);
            set => Write(PartsOffset, value);
        }

        public Point[] Points
        {
            get => ReadPoints();
            set => WritePoints(value);
        }

        public double[] Zs
        {
            get => Read<double>(ZsOffset, NumPoints);
            set => Write(ZsOffset, value);
        }

        public double[] Ms
        {
            get => Read<double>(MsOffset, NumPoints);
            set => Write(MsOffset, value);
        }
    }

    public class MultiPointShapeBuffer : ShapeBuffer
    {
        public void Setup(ShapeType type, int numPoints) => SetupRecord(type, 1, numPoints);

        public Point[] Points
        {
            get => ReadPoints();
            set => WritePoints(value);
        }

        public double[] Zs
        {
            get => Read<double>(ZsOffset, NumPoints);
            set => Write(ZsOffset, value);
        }
    }

    public class PointShapeBuffer : ShapeBuffer
    {
        public void Setup(ShapeType type) => SetupRecord(type, 1, 1);

        public Point point
        {
            get => ReadPoints()[0];
            set => WritePoints(new[] { value });
        }

        public double Z
        {
            get => Read<double>(ZsOffset, 1)[0];
            set => Write(ZsOffset, new[] { value });
        }

        public double M
        {
            get => Read<double>(MsOffset, 1)[0];
            set => Write(MsOffset, new[] { value });
        }
    }
}
