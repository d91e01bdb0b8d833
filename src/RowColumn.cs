/*
 * Pairs a row index with a column index in one value.
 */
using UnityEngine;

public struct RowColumn
{

    public int row;
    public int column;

	public RowColumn(int r, int c)
	{
		row = r;
		column = c;
	}
}
