namespace Api
{
    internal static class BoolEx
    {
        /// <summary>
        /// The value as the new API's form fields take it: "true" or "false".
        /// </summary>
        public static string ToBoolString(this bool value)
        {
            return value ? "true" : "false";
        }
    }
}
