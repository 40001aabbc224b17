/*
 * Response types for JSON API calls, each extending ApiError with its own string fields.
 */
namespace Prilenex
{
    using Newtonsoft.Json;

    [System.Serializable]
    public class AutoHWMapAltResponse : ApiError
    {
        public string response = "";
        public string cycles_done = "";

        public int AllCyclesCount
        {
            get
            {
                // cycles_done is split on '/', so "3/10" gives 10. A value with no slash, or a
                // non-number after it, gives 0.
                var parts = cycles_done.Split('/');

                if (parts.Length > 1 && int.TryParse(parts[1], out int result))
                    return result;

                return 0;
            }
        }
    }

    [System.Serializable]
    public class ProfileSelectResponce : ApiError
    {
        public string token = string.Empty;
    }
}
