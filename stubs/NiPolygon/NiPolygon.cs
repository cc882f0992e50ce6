// Stand-in for NiPolygon (a third-party 2D polygon-mesh tool): a component holding its points, its fill/wall switches, its UV settings and its mesh; it builds nothing itself (ChuLevelManager.Remesh builds the mesh from these values).
using System;
using System.Collections.Generic;
using UnityEngine;

public class NiPolygon : MonoBehaviour
{
    /// <summary>One point of the outline: where it sits and its vertex colour.</summary>
    [Serializable]
    public class Point
    {
        public Vector2 position;
        public Color color = Color.white;
    }

    /// <summary>One outline point with its inner and outer wall points.</summary>
    [Serializable]
    public class MetaPoint
    {
        public Point point = new Point();
        public Point innerPoint = new Point();
        public Point outerPoint = new Point();
    }

    public List<MetaPoint> metaPoints = new List<MetaPoint>();

    public bool fillPolygon = true;
    public bool useInnerPolygon;
    public bool useOuterPolygon;
    public bool closePolygon = true;

    public Vector2 uvPosition;
    public float uvRotation;
    public Vector2 uvScale = Vector2.one;

    public Mesh mesh;
}
