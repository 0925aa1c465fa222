/*
 * Tests DynamicItemsLoader's choice of which items around an index to load or free, and
 * Graph.ShortestPath on a small hand-built graph.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoRo.Common;
using Xunit;

public class LoaderAndGraphTests
{
	/// <summary>
	/// Each Load appends L and each Free appends F, so State shows the calls an index received.
	/// </summary>
	private class Item : ILoadingItem
	{
		public string State = "";
		public void Load() => State += "L";
		public void Free() => State += "F";
	}

	[Fact]
	public void LoaderLoadsNearAndFreesFar()
	{
		var items = Enumerable.Range(0, 10).Select(_ => new Item()).ToList();
		// Around index 5 with 1 and 3: indices 4 to 6 load, 2, 3, 7 and 8 are left alone, and 0, 1
		// and 9 are freed.
		new DynamicItemsLoader<Item>(items, 1, 3).Handle(5);
		Assert.Equal(new[] { "F", "F", "", "", "L", "L", "L", "", "", "F" }, items.Select(i => i.State));

		items.ForEach(i => i.State = "");
		new DynamicItemsLoader<Item>(items, 5, 2).Handle(0); // keep is clamped to cache
		// With 2 as the cache size, the keep of 5 shrinks to 2: indices 0 to 2 load and 3 to 9 are
		// freed.
		Assert.Equal(new[] { "L", "L", "L", "F", "F", "F", "F", "F", "F", "F" }, items.Select(i => i.State));
	}

	private static Graph Square()
	{
		// 0-4-1 is 14.1 long, 0-2-3-1 is 12; 5 has only a self-loop
		var graph = new Graph
		{
			Vertices = new List<GraphVertice>
			{
				new GraphVertice { Number = 0, X = 0, Z = 0 }, new GraphVertice { Number = 1, X = 10, Z = 0 },
				new GraphVertice { Number = 2, X = 0, Z = 1 }, new GraphVertice { Number = 3, X = 10, Z = 1 },
				new GraphVertice { Number = 4, X = 5, Z = 5 }, new GraphVertice { Number = 5, X = 99, Z = 99 }
			},
			Edges = new List<GraphEdge>
			{
				new GraphEdge { Vertice0 = 0, Vertice1 = 4 }, new GraphEdge { Vertice0 = 4, Vertice1 = 1 },
				new GraphEdge { Vertice0 = 0, Vertice1 = 2 }, new GraphEdge { Vertice0 = 2, Vertice1 = 3 },
				new GraphEdge { Vertice0 = 3, Vertice1 = 1 }, new GraphEdge { Vertice0 = 5, Vertice1 = 5 }
			}
		};
		graph.InitGraph();
		return graph;
	}

	[Fact]
	public void ShortestPathRunsFromDestinationBackToStart()
	{
		var graph = Square();
		// The path is listed destination first. Via 2 and 3 it is 1+10+1 = 12, which beats about
		// 7.07+7.07 = 14.1 through vertex 4.
		Assert.Equal(new[] { 1, 3, 2, 0 }, graph.ShortestPath(0, 1));
		// From 2 to 4 the path goes via 0 (1 + about 7.07).
		Assert.Equal(new[] { 4, 0, 2 }, graph.ShortestPath(2, 4));
		Assert.Equal(new[] { 3 }, graph.ShortestPath(3, 3));
	}

	[Fact]
	public void ShortestPathToUnreachableOrMissingVertexIsEmpty()
	{
		var graph = Square();
		// Vertex 5 has only a self-loop and 42 does not exist, so both give an empty path.
		Assert.Empty(graph.ShortestPath(0, 5));
		Assert.Empty(graph.ShortestPath(0, 42));
		Assert.Null(graph.GetVertice(42));
	}
}
