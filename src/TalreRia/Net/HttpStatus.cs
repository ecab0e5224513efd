/*
 * Groups HTTP responses by status class, plus a NotSupported entry.
 */
namespace TalreRia.Net {
    public enum HttpStatus {
        NotSupported,
        Informational,
        Successful,
        Redirection,
        ClientError,
        ServerError
    }
}
