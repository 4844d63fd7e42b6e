/*
 * Builds quad meshes for WPF 3D. AddPlaneToMesh appends four corners with one shared normal,
 * texture coordinates and two triangles. Create wraps it around a new mesh, and CreateXY derives
 * an origin-centred rectangle in the z = 0 plane.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace TelviTia.Controls
{
    public class Plane
    {
        public static MeshGeometry3D AddPlaneToMesh(
            MeshGeometry3D mesh,
            Vector3D normal,
            Point3D upperLeft,
            Point3D lowerLeft,
            Point3D lowerRight,
            Point3D upperRight)
        {
            int n = mesh.Positions.Count;
            mesh.Positions.Add(upperLeft);
            mesh.Positions.Add(lowerLeft);
            mesh.Positions.Add(upperRight);
            mesh.Positions.Add(lowerRight);

            mesh.Normals.Add(normal);
            mesh.Normals.Add(normal);
            mesh.Normals.Add(normal);
            mesh.Normals.Add(normal);

            mesh.TextureCoordinates.Add(new Point(0, 0));
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));

            mesh.TriangleIndices.Add(n + 0);
            mesh.TriangleIndices.Add(n + 1);
            mesh.TriangleIndices.Add(n + 2);
            mesh.TriangleIndices.Add(n + 0);
            mesh.TriangleIndices.Add(n + 2);
            mesh.TriangleIndices.Add(n + 3);

            return mesh;
        }

        public static MeshGeometry3D Create(
            Vector3D normal,
            Point3D upperLeft,
            Point3D lowerLeft,
            Point3D lowerRight,
            Point3D upperRight)
        {
            // The last two corners are passed swapped, so positions end up upper-left, lower-left,
            // lower-right, upper-right, matching texture coordinates (0,0), (0,1), (1,1), (1,0).
            return AddPlaneToMesh(new MeshGeometry3D(),
                normal, upperLeft, lowerLeft, upperRight, lowerRight);
        }

        public static MeshGeometry3D CreateXY(
            Vector3D normal,
            double width,
            double height)
        {
            // With width 2 and height 4, the corners are (±1, ±2, 0). Viewed from +Z, the
            // triangles wind counterclockwise, which WPF treats as the front face. The normal is
            // used as given, not computed.
            double halfX = width / 2;
            double halfY = height / 2;
            return Create(normal,
                new Point3D(-halfX, halfY, 0),
                new Point3D(-halfX, -halfY, 0),
                new Point3D(halfX, -halfY, 0),
                new Point3D(halfX, halfY, 0));
        }
    }
}
