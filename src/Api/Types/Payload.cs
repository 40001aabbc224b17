/*
 * Response wrappers: a status flag and a payload carrying transactionKey, token and error.
 * Payload<T> adds no members to PayloadBase.
 */
using System;

namespace Api.Types
{
    [Serializable]
    public class Payload<T> : PayloadBase
    {
    }

    public class PayloadBase
    {
        public string transactionKey;
        public string token;
        public string error;
    }

    [Serializable]
    class Payloads<T>
    {
        public bool status;
        public Payload<T> payload;
    }
}
