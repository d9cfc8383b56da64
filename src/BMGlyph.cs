using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BMGlyph
{
	public int index;
	public int x, y, width, height;
	public int offsetX, offsetY;
	public int advance;
	public int channel;

	// Kerning entries, stored as pairs (second character, amount).
	// You can add another kerning by calling SetKerning.
	public List<int> kerning;

	/// <summary>
	/// Returns the amount of kerning to use for the specified character,
	/// which should be the previous character in the string.
	/// </summary>

	public int GetKerning (int previousChar)
	{
		if (kerning != null && previousChar != 0)
		{
			// Entries are flat pairs: even index holds the previous character, the next odd index
			// its amount. Returns the first match, or 0 when the list is null, previousChar is 0,
			// or nothing matches.
			for (int i = 0, imax = kerning.Count; i < imax; i += 2)
			{
				if (kerning[i] == previousChar)
				{
					return kerning[i + 1];
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Assign the kerning amount to use for the specified character.
	/// </summary>

	public void SetKerning (int previousChar, int amount)
	{
		// Existing entries are overwritten below, so each previous character appears at most once.
		if (kerning == null) kerning = new List<int>();

		// Find an existing entry
		for (int i = 0; i < kerning.Count; i += 2)
		{
			if (kerning[i] == previousChar)
			{
				kerning[i + 1] = amount;
				return;
			}
		}

		// No previous entry found -- add a new one
		kerning.Add(previousChar);
		kerning.Add(amount);
	}

	/// <summary>
	/// Trim the glyph, given the specified min and max coordinates.
	/// </summary>

	public void Trim (int xMin, int yMin, int xMax, int yMax)
	{
		// Far edges are captured before x and y move, so right and bottom clipping still measure
		// from the original box. Example: x=2, width=10, xMin=5, xMax=10 gives x=5, offsetX+3,
		// width 5.
		int x1 = x + width;
		int y1 = y + height;

		if (x < xMin)
		{
			int dx = xMin - x;
			x += dx;
			width -= dx;
			offsetX += dx;
		}

		if (y < yMin)
		{
			int dy = yMin - y;
			y += dy;
			height -= dy;
			offsetY += dy;
		}

		if (x1 > xMax) width -= x1 - xMax;
		if (y1 > yMax) height -= y1 - yMax;
	}
}
