/*
 * A response holding only a boolean status.
 */
using System;

namespace Api.Types
{
    [Serializable]
    class Status
    {
        public bool status;
    }
}
