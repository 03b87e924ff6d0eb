/*
 * Builds a flat purple bar as a WPF 3D visual: each GroupBar gets its own diffuse material, but
 * its rectangle mesh is built once and shared by all instances. The bar lies in the z = 0 plane,
 * 0.2 wide, with y running from -7.7 to 3.0.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;


namespace scrapbook_c_surface
{
  class GroupBar : ModelVisual3D
  {
	GeometryModel3D groupbarGeometry;
	/// <summary>
	/// Static, so the first create_mesh call fills it and later instances reuse the same geometry.
	/// </summary>
	static MeshGeometry3D groupbarMesh;


	public GroupBar()
	{
	  // Create the 3D model
	  groupbarGeometry = new GeometryModel3D();
	  groupbarGeometry.Geometry = create_mesh();
	  groupbarGeometry.Material = create_material();

	  // Set the model in the visual
	  Content = groupbarGeometry;

	  return;
	}



	MeshGeometry3D create_mesh()
	{
	  // Create the mesh if not defined
	  if (groupbarMesh != null)
		{
		  return groupbarMesh;
		}

	  groupbarMesh = new MeshGeometry3D();

		// Corners go top-left, bottom-left, bottom-right, top-right, and the indices below depend
		// on this order.
		groupbarMesh.Positions.Add(new Point3D(-0.1, 3.0, 0.0));
		groupbarMesh.Positions.Add(new Point3D(-0.1, -7.7, 0.0));
		groupbarMesh.Positions.Add(new Point3D(0.1, -7.7, 0.0));
		groupbarMesh.Positions.Add(new Point3D(0.1, 3.0, 0.0));

	  // Normal
		groupbarMesh.Normals.Add(new Vector3D(0.0, 0.0, 1.0));
		groupbarMesh.Normals.Add(new Vector3D(0.0, 0.0, 1.0));
		groupbarMesh.Normals.Add(new Vector3D(0.0, 0.0, 1.0));
		groupbarMesh.Normals.Add(new Vector3D(0.0, 0.0, 1.0));

	  // Triangle Indices
		groupbarMesh.TriangleIndices.Add(0);
		groupbarMesh.TriangleIndices.Add(1);
		groupbarMesh.TriangleIndices.Add(2);
		groupbarMesh.TriangleIndices.Add(0);
		groupbarMesh.TriangleIndices.Add(2);
		groupbarMesh.TriangleIndices.Add(3);

	  return groupbarMesh;
	}


	DiffuseMaterial create_material()
	{
	  return new DiffuseMaterial(new SolidColorBrush(Color.FromRgb(122, 50, 200)));
	}

  }
}
