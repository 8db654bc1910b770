// Stand-in for the PolyNav 2D navigation package's map component: it marks the walkable area of a
// level, whose shape is the PolygonCollider2D on the same GameObject (the game reads that collider
// itself). The stand-in builds no navigation mesh, so it has no members.
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
}
