// Stand-in for Gamelogic Grids' IVertex and IEdge: a corner point or side point that knows the
// cells around it.
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public interface IVertex<TPoint>
	{
		IEnumerable<TPoint> GetVertexFaces();
	}

	public interface IEdge<TPoint>
	{
		IEnumerable<TPoint> GetEdgeFaces();
	}
}
