/*
 * Serializable puzzle piece that holds its grid position, the type of each of its four sides, its
 * scene object and links to neighbouring pieces.
 */
using System;
using UnityEngine;

[Serializable]
public class Piece
{
    public int x = -1;
    public int y = -1;

    public SideType top;
    public SideType right;
    public SideType bottom;
    public SideType left;

    public GameObject pieceObj;

    public Piece topConnect;
    public Piece rightConnect;
    public Piece bottomConnect;
    public Piece leftConnect;

    /// <summary>
    /// Joins the four side values as ints in top, right, bottom, left order, so 1, 0, 2, 0 gives
    /// "1020". A value above 9 adds extra digits.
    /// </summary>
    public override string ToString()
    {
        return ((int)top).ToString() + ((int)right).ToString() + ((int)bottom).ToString() + ((int)left).ToString();
    }

    /// <summary>
    /// Lists each neighbour's side code in the same order, separated by dashes, with "null" for a
    /// missing link, for example "1020-null-0011-null".
    /// </summary>
    public string GetLinks()
    {
        string s = "";
        if (topConnect != null)
            s += topConnect.ToString();
        else
            s += "null";
        s += "-";
        if (rightConnect != null)
            s += rightConnect.ToString();
        else
            s += "null";
        s += "-";
        if (bottomConnect != null)
            s += bottomConnect.ToString();
        else
            s += "null";
        s += "-";
        if (leftConnect != null)
            s += leftConnect.ToString();
        else
            s += "null";
        return s;
    }

}
