/*
 * Treats the child Images as a width by height LED grid stored row by row and animates LedPattern
 * colour blocks across it. Play queues PlayedPattern cursors, possibly with extra copies for loops
 * or trailing trains, and Update advances every cursor one step once enough time has passed. Each
 * step marks painted LEDs in setted and resets unmarked ones to base_color, so only LEDs painted
 * this step keep a colour. Finished non-loop cursors drop out, and Stop runs when none remain.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LedPanel : MonoBehaviour {
	
	public Color base_color;
	
	public int height;
	public int width;
	
	private Image[] _leds;
	/// <summary>
	/// Index 0 is skipped because GetComponentsInChildren lists this object's own Image first when
	/// it has one; the grid needs at least width*height remaining images.
	/// </summary>
	private Image[] leds {
		get
		{
			if (_leds == null)
			{
				Image[] images = GetComponentsInChildren<Image>();
				_leds = new Image[images.Length - 1];
				for (int i = 1; i < images.Length; i++)
				{
					_leds[i-1] = images[i];
				}
			}
			return _leds;
		}
	}
	
	private bool[] _setted;
	private bool[] setted {
		get
		{
			if (_setted == null)
			{
				_setted = new bool[leds.Length];
				for (int i = 0; i < _setted.Length; i++)
					_setted[i] = false;
			}
			return _setted;
		}
	}
	
	/// <summary>
	/// Row-major lookup: with width 8, (3, 2) is LED 3 + 2*8 = 19.
	/// </summary>
	private Image this[int x, int y] {
		get {
			return leds[x + y*width];
		}
	}
	
	public void Stop()
	{
		playing = false;
		foreach (Image led in leds) {
			led.color = base_color;
		}
		patterns.Clear();
	}
	
	bool playing = false;
	
	private List<PlayedPattern>		_patterns;
	private List<PlayedPattern> patterns {
		get
		{
			if (_patterns == null)
			{
				_patterns = new List<PlayedPattern>();
			}
			return _patterns;
		}
	}
	public void Play(LedPattern _pattern, int count = 0)
	{
		patterns.Add(new PlayedPattern(_pattern));
		if (_pattern.loop)
		{
			if (_pattern.oneColorPerColumn)
			{
				// Looping column patterns tile across the width with one copy per colors.Length
				// columns: width 12 with 3 colours adds copies at x = 3, 6 and 9 beside the
				// original.
				for (int i = 1; i < width / _pattern.colors.Length; i++) {
					patterns.Add(new PlayedPattern(_pattern));
					patterns[patterns.Count - 1].last_x = i * _pattern.colors.Length;
				}
			}
			else if (_pattern.oneColorPerLine)
			{
				for (int i = 1; i < height / _pattern.colors.Length; i++) {
					patterns.Add(new PlayedPattern(_pattern));
					patterns[patterns.Count - 1].last_y = i * _pattern.colors.Length;
				}
			}
			else // random
			{
				
			}
		}
		if (!_pattern.loop)
		{					
			for (int i = 0; i < setted.Length; i++)
				setted[i] = false;
			
			for (int i = patterns.Count-1; i >= 0; i--)
			{
				patterns[i].ApplyFirstPattern(this);
			}
			
			for (int i = 0; i < setted.Length; i++)
				if (!setted[i])
					leds[i].color = base_color;
		}
		// Adds count - 1 trailing copies spaced colors.Length apart behind patterns[0], opposite
		// to the travel direction: last_x 5, 3 colours, dir_x 1 and count 3 give copies at 2 and
		// -1.
		if (count > 0)
			for (int i = 1; i < count; i++) {
				if (_pattern.oneColorPerColumn) {
					patterns.Add(new PlayedPattern(_pattern));
					patterns[patterns.Count - 1].last_x = patterns[0].last_x + i * _pattern.colors.Length * (_pattern.dir_x < 0 ? 1 : -1);				
				} else if (_pattern.oneColorPerLine) {
					patterns.Add(new PlayedPattern(_pattern));
					patterns[patterns.Count - 1].last_y = patterns[0].last_y + i * _pattern.colors.Length * (_pattern.dir_y < 0 ? 1 : -1);
				} else { // random
					
				}
			}
		playing = true;
		_factor = 0;
	}

	// Update is called once per frame
	private float _factor;
	void Update () {
		if (!playing) return;
		
		// Speed sets the step rate: cursors advance once the accumulated value reaches 0.1, so
		// speed 2 steps about every 0.05 s, rounded up to whole frames.
		_factor += Time.deltaTime * patterns[0].pattern.speed;
		if (_factor < .1f) return;
		
		for (int i = 0; i < setted.Length; i++)
			setted[i] = false;
		
		// Walking backwards lets RemoveAt run safely mid-loop, and means earlier cursors paint
		// last, winning any shared LED.
		for (int i = patterns.Count-1; i >= 0; i--)
		{
			if (!patterns[i].ApplyPattern(this))
			{
				patterns.RemoveAt(i);
			}
		}

		for (int i = 0; i < setted.Length; i++)
			if (!setted[i])
				leds[i].color = base_color;
		
		_factor = 0;
		
		if (patterns.Count == 0)
			Stop();
	}

	private class PlayedPattern
	{
		public LedPattern pattern;
		
		public int last_x;
		public int last_y;

		public bool full_displayed = false;
		
		public PlayedPattern(LedPattern lp)
		{
			pattern = lp;
			last_x = lp.org_x;
			last_y = lp.org_y;
		}
		
		/// <summary>
		/// Moves the cursor one dir step with wrap-around and paints a pattern.width by
		/// pattern.height block from there; a true result keeps the cursor in Update's list.
		/// </summary>
		public bool ApplyPattern(LedPanel lp)
		{
			bool toRemove = true;
			// C# % keeps the sign, so negative results wrap next. For example, with width 10, -1
			// becomes 9 and a trailing copy's -5 becomes 5.
			int p_x = (last_x + pattern.dir_x) % lp.width;
			int p_y = (last_y + pattern.dir_y) % lp.height;
			if (p_x < 0) p_x += lp.width;
			if (p_y < 0) p_y += lp.height;
			
			int y = 0;
			int x = 0;
			for (int i = p_x; i < p_x + pattern.width; i++)
			{
				y = 0;
				for (int j = p_y; j < p_y + pattern.height; j++)
				{

					// Once a non-loop pattern is fully on screen, cells past the right or bottom
					// edge are skipped instead of wrapping.
					if (pattern.dir_x != 0 && i >= lp.width && !pattern.loop && full_displayed) continue;
					if (pattern.dir_y != 0 && j >= lp.height && !pattern.loop && full_displayed) continue;
					
					int i0 = i % lp.width;
					int j0 = j % lp.height;
					// While a non-loop pattern is still entering, only cells up to index
					// colors.Length + 1 on the moving axis are drawn.
					if (!full_displayed && !pattern.loop)
					{
						if (pattern.dir_y != 0 && j0 > pattern.colors.Length + 1) continue;
						if (pattern.dir_x != 0 && i0 > pattern.colors.Length + 1) continue;
					}					
					
					if (pattern.oneColorPerLine && j0 == pattern.colors.Length + 1) {
						full_displayed = true;
					}
					else if (pattern.oneColorPerColumn && i0 == pattern.colors.Length + 1) {
						full_displayed = true;
					}
					else if (!pattern.oneColorPerColumn && !pattern.oneColorPerLine && i0 * j0 == pattern.colors.Length) {
						full_displayed = true;				
					}					
										
					// Line patterns pick the colour by row within the block, column patterns by
					// column, random ones at random, others by (i + j*pattern.width) modulo the
					// colour count.
					int c_i;
					if (pattern.oneColorPerLine)
					{
						c_i = y % pattern.colors.Length;
					}
					else if (pattern.oneColorPerColumn)
					{
						c_i = x % pattern.colors.Length;
					}
					else if (pattern.random)
					{
						c_i = UnityEngine.Random.Range(0, pattern.colors.Length);
					}
					else
					{
						c_i = (i + j*pattern.width) % pattern.colors.Length;
					}
					
					lp[i0, j0].color = pattern.colors[c_i];
					lp.setted[i0 + j0*lp.width] = true;
					y++;
				}
				x++;
			}
			
			last_x = p_x;
			last_y = p_y;
			if (pattern.loop) return true;

			// A non-loop cursor that has been fully displayed and now sits on the last LED in its
			// travel direction returns false, e.g. p_x 9 with dir_x 1 on width 10, and is removed.
			if (p_y == 0 && pattern.dir_y < 0)
				toRemove = false || !full_displayed;
			
			if (p_y == lp.height - 1 && pattern.dir_y > 0)
				toRemove = false || !full_displayed;
			
			if (p_x == 0 && pattern.dir_x < 0)
				toRemove = false || !full_displayed;
			
			if (p_x == lp.width - 1 && pattern.dir_x > 0)
				toRemove = false || !full_displayed;
			
			return toRemove;
		}
		
		/// <summary>
		/// Sets the starting state: full_displayed only for loops, and a start position
		/// colors.Length before the origin, wrapping negative values to size - colors.Length + 1;
		/// org_x 1 with 3 colours on width 10 becomes 8.
		/// </summary>
		public void ApplyFirstPattern(LedPanel lp)
		{
			if (!pattern.loop && lp.patterns[0] != this) return;
			full_displayed = false || pattern.loop;
			
			int p_x = pattern.org_x - pattern.colors.Length;
			int p_y = pattern.org_y - pattern.colors.Length;

			if (p_x < 0) p_x = lp.width - pattern.colors.Length + 1;
			if (p_y < 0) p_y = lp.height - pattern.colors.Length + 1;
			
			int y = 0;
			int x = 0;
			for (int i = p_x; i < p_x + pattern.width; i++)
			{
				y = 0;
				for (int j = p_y; j < p_y + pattern.height; j++)
				{
					int i0 = i % lp.width;
					int j0 = j % lp.height;
					// Only the LED at column 0, row 0 is painted here; every other cell in the
					// block is skipped.
					if (j0 >= 1 || i0 >= 1) continue;
					
					int c_i;
					if (pattern.oneColorPerLine)
					{
						c_i = y % pattern.colors.Length;
					}
					else if (pattern.oneColorPerColumn)
					{
						c_i =  x % pattern.colors.Length;
					}
					else if (pattern.random)
					{
						c_i = UnityEngine.Random.Range(0, pattern.colors.Length);
					}
					else
					{
						c_i = (i + j*pattern.width) % pattern.colors.Length;
					}
					
					lp[i0, j0].color = pattern.colors[c_i];
					lp.setted[i0 + j0*lp.width] = true;
					y++;
				}
				x++;
			}
			last_x = p_x;
			last_y = p_y;
		}
	}
}
