/*
 * Plain holder pairing a request with done and from-cache flags.
 */
namespace HTTP
{
    public class DiskCacheOperation
    {
        public bool isDone;
        public bool fromCache;
        public Request request;
    }
}
