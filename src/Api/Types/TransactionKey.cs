/*
 * A base type carrying the transaction key and token fields, inherited by Profile.
 */
namespace Api.Types
{
    public class TransactionKey
    {
        public string transactionKey;
        public string token;
    }
}
