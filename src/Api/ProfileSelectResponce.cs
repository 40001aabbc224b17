/*
 * Response to a profile selection that carries a token in addition to the ApiError fields.
 */
using System;
using UnityEngine;

namespace Api
{
    [Serializable]
    public class ProfileSelectResponce : ApiError
    {
        public string token = string.Empty;
    }
}
