/*
 * Finds walking paths over the garden's navigation points: the child objects of the navigation
 * points prefab this component sits on (instantiated by GameController on each garden load).
 * Two points closer than connectionDistance are joined. A request queued with InsertInQueue is
 * answered on the next frame with the shortest route from the point nearest the start to the
 * point nearest the end, followed by the end itself, or null when no route joins them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaypointPathfinder : MonoSingleton<WaypointPathfinder>
{
    public float connectionDistance = 10f;

    private struct Request
    {
        public Vector3 Start;
        public Vector3 End;
        public Action<List<Vector3>> OnPath;
    }

    private readonly Queue<Request> _requests = new Queue<Request>();

    public void InsertInQueue(Vector3 start, Vector3 end, Action<List<Vector3>> onPath)
    {
        _requests.Enqueue(new Request { Start = start, End = end, OnPath = onPath });
    }

    private void Update()
    {
        while (_requests.Count > 0)
        {
            Request request = _requests.Dequeue();
            request.OnPath(FindPath(request.Start, request.End));
        }
    }

    public List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        List<Vector3> points = new List<Vector3>();
        foreach (Transform child in transform)
        {
            points.Add(child.position);
        }
        if (points.Count == 0)
        {
            return new List<Vector3> { end };
        }

        int from = Nearest(points, start);
        int to = Nearest(points, end);

        // Dijkstra over the points; few points, so a plain scan for the nearest open one.
        var distance = Enumerable.Repeat(float.MaxValue, points.Count).ToArray();
        var previous = Enumerable.Repeat(-1, points.Count).ToArray();
        var done = new bool[points.Count];
        distance[from] = 0f;
        for (int step = 0; step < points.Count; step++)
        {
            int current = -1;
            for (int i = 0; i < points.Count; i++)
            {
                if (!done[i] && distance[i] < float.MaxValue && (current == -1 || distance[i] < distance[current]))
                {
                    current = i;
                }
            }
            if (current == -1 || current == to)
            {
                break;
            }
            done[current] = true;
            for (int i = 0; i < points.Count; i++)
            {
                float d = Vector3.Distance(points[current], points[i]);
                if (!done[i] && d <= connectionDistance && distance[current] + d < distance[i])
                {
                    distance[i] = distance[current] + d;
                    previous[i] = current;
                }
            }
        }
        if (distance[to] == float.MaxValue)
        {
            return null;
        }

        var path = new List<Vector3> { end };
        for (int i = to; i != -1; i = previous[i])
        {
            path.Insert(0, points[i]);
        }
        return path;
    }

    private static int Nearest(List<Vector3> points, Vector3 position)
    {
        int best = 0;
        for (int i = 1; i < points.Count; i++)
        {
            if (Vector3.Distance(points[i], position) < Vector3.Distance(points[best], position))
            {
                best = i;
            }
        }
        return best;
    }
}
