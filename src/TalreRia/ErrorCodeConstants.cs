/*
 * Numeric error codes for commerce failures, numbered one through six, from nonce retrieval to a
 * null symbol.
 */
namespace TalreRia
{
    public static class ErrorCodeConstants
    {
        public const int COMMERCE_NONCE_RETRIEVAL_ERROR = 1;
        public const int COMMERCE_ERROR_IN_QUERY_REQUEST = 2;
        public const int COMMERCE_ERROR_IN_QUERY_RESPONSE = 3;
        public const int COMMERCE_UNSUPPORTED_PLATFORM = 4;
        public const int COMMERCE_BILLING_ERROR = 5;
        public const int COMMERCE_SYMBOL_IS_NULL = 6;
    }
}
