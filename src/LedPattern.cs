/*
 * Asset describing one LED animation: block size, per-step direction, start cell, step speed,
 * colour list and whether colours map to lines, columns or random picks.
 */
using UnityEngine;

public class LedPattern : ScriptableObject {
	
	public int width;
	public int height;
	
	public int dir_x;
	public int dir_y;
	
	public int org_x; // 0 à width-1
	public int org_y; // 0 à height-1
	
	public float speed;
	
	public bool mirror;
	public bool random;
	public bool loop;
	
	public bool oneColorPerLine;
	public bool oneColorPerColumn;
	
	public Color[] colors;
}
