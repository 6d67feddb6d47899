/*
 * Holds one A* node: costs G, H and F = G + H, grid cell, id and parent link.
 */
using UnityEngine;

public class Check
{
	public int G;

	public int H;

	public int F;

	public Check Father;

	public int x;

	public int y;

	public int id;
}
