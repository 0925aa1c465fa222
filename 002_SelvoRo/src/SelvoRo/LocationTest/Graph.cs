/*
 * Holds a route graph deserialized as lists of vertices and undirected edges, builds an adjacency
 * map from them, and finds the shortest route with Dijkstra's algorithm, weighting each edge by
 * the x,z distance between its ends. ShortestPath calls InitGraph only the first time, so vertices
 * or edges changed after that need another InitGraph call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoRo.Utils;
using UnityEngine;

/// <summary>
/// A route graph read from JSON: numbered vertices on the x,z plane and edges between them.
/// </summary>
[Serializable]
public class Graph
{
	public List<GraphVertice> Vertices = new List<GraphVertice>();
	public List<GraphEdge> Edges = new List<GraphEdge>();

	private Dictionary<int, List<int>> neighbours;

	public void InitGraph()
	{
		neighbours = new Dictionary<int, List<int>>();
		foreach (var vertice in Vertices)
			neighbours[vertice.Number] = new List<int>();
		// Edges that name an unknown vertex or fail IsEdgeCorrect are dropped. A duplicate edge
		// adds the neighbour twice, which changes no distance.
		foreach (var edge in Edges.Where(e => this.IsEdgeCorrect(e) && neighbours.ContainsKey(e.Vertice0) && neighbours.ContainsKey(e.Vertice1)))
		{
			neighbours[edge.Vertice0].Add(edge.Vertice1);
			neighbours[edge.Vertice1].Add(edge.Vertice0);
		}
	}

	public GraphVertice GetVertice(int number) => Vertices.Find(v => v.Number == number);

	/// <summary>
	/// The vertex numbers of the shortest path by distance, from `to` back to `from`; empty when
	/// `to` cannot be reached.
	/// </summary>
	public List<int> ShortestPath(int from, int to)
	{
		if (neighbours == null) InitGraph();
		var path = new List<int>();
		if (!neighbours.ContainsKey(from) || !neighbours.ContainsKey(to)) return path;

		var distance = neighbours.Keys.ToDictionary(k => k, _ => float.PositiveInfinity);
		var previous = new Dictionary<int, int>();
		var open = new HashSet<int>(neighbours.Keys);
		distance[from] = 0f;
		while (open.Count > 0)
		{
			var current = open.MinBy(k => distance[k]);
			// Stopping at `to` is enough, because its distance is final once it is the cheapest
			// open vertex. An infinite minimum means that every vertex still open is unreachable.
			if (current == to || float.IsPositiveInfinity(distance[current])) break;
			open.Remove(current);
			foreach (var next in neighbours[current])
			{
				var d = distance[current] + Distance(current, next);
				if (d < distance[next])
				{
					distance[next] = d;
					previous[next] = current;
				}
			}
		}

		if (float.IsPositiveInfinity(distance[to])) return path;
		// The walk follows previous back from `to`: for edges 1–2–3 with from 1 and to 3, the list
		// is 3, 2, 1. When from equals to, the list is just [from].
		for (var v = to; v != from; v = previous[v])
			path.Add(v);
		path.Add(from);
		return path;
	}

	private float Distance(int a, int b)
	{
		GraphVertice va = GetVertice(a), vb = GetVertice(b);
		return Vector2.Distance(new Vector2(va.X, va.Z), new Vector2(vb.X, vb.Z));
	}
}

[Serializable]
public class GraphVertice
{
	public int Number;
	public float X;
	public float Z;
}

[Serializable]
public class GraphEdge
{
	public int Vertice0;
	public int Vertice1;
}
