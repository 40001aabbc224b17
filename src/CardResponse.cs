/*
 * Serializable card record holding both old and new API fields, with properties choosing between
 * them through Session.IsNewApi.
 */
using System;
using UnityEngine;

[Serializable]
public class CardResponse
{
	//old parameters
	public int ar_code;
	public string url;
    public string title;
    public string name;
    public int[] puzzle;
    public int[] pazzle;
    public int[] puzzles;
    public int version;
    public bool issued;
    public bool processing;
    public bool fromFirebase;
    public long data;
    public string icons;

    //new parameters
    public int ar_card;
	public string issued_teacher;
    public string _id;
    public Levels.ArCard config;

    public string Id
    {
        get
        {
            // Returns empty whenever ar_code is 0, even when ARCode would have used ar_card.
            if (ar_code != 0)
                return ARCode.ToString();
            return "";
        }
    }

    public int ARCode
    {
        get
        {
            // The new API uses ar_code. Otherwise ar_card is used, falling back to ar_code when
            // ar_card is 0. Codes from 65 upward shift by 3: 64 stays 64, and 65 becomes 68.
            int code = Session.IsNewApi ? ar_code : ar_card == 0 ? ar_code : ar_card;
            if (code >= 65)
                code += 3; //adds +3 to duplicate cards numbers
            return code;
        }
    }

    public string Title => Session.IsNewApi ? title : name;

    public bool Issued => Session.IsNewApi ? issued : data != 0;

    /// <summary>
    /// The icon path always uses the Android folder, while Bundle uses Platform.
    /// </summary>
    public string Icons => Session.IsNewApi ? "ar-card/" + url + "/" + "Android" + "/" + "icon.png" : icons;

	public string Bundle => Session.IsNewApi ? "ar-card/" + url + "/" + Platform + "/" + url : url;

    public int NonZeroCount
    {
        get
        {
            if (Puzzles == null)
                return 0;
            int res = 0;
            for (int i = 0; i < Puzzles.Length; ++i)
            {
                if (Puzzles[i] != 0)
                    res++;
            }
            return res;
        }
    }

    public int[] Puzzles
    {
        get
        {
            if (Session.IsNewApi)
            {
                // The new API falls back to pazzle when puzzle is null or empty; the old API reads
                // puzzles.
                if (puzzle == null || puzzle.Length == 0)
                    return pazzle;
                return puzzle;
            }
            return puzzles;
        }
    }

    private string Platform
    {
        get
        {
            // Every platform other than the iPhone player maps to Android.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return "iOS";
            return "Android";
        }
    }
}
