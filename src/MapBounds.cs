/*
 * Holds a map region as an integer origin and size.
 */
using UnityEngine;


public struct MapBounds {
int x;
int y;
int width;
int height;
}
