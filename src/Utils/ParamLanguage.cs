namespace Utils
{
    /// <summary>
    /// The languages the app offers, by their lower-case code; each value is that language's
    /// SystemLanguage number.
    /// </summary>
    public enum ParamLanguage
    {
        be = 4,
        et = 8,
        en = 10,
        it = 21,
        pl = 27,
        ro = 29,
        ru = 30,
        uk = 38
    }
}
