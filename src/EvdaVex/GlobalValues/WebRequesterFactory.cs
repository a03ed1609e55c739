/*
 * Hands out one shared WebRequesterAndroid, typed as WebRequesterBase. It is built on the first
 * read of DefaultWebRequester and returned on every later read.
 */
using DortaTec.Connection;

namespace EvdaVex.GlobalValues
{
    public static class WebRequesterFactory
    {
        private static WebRequesterBase baseRequester;

        public static WebRequesterBase DefaultWebRequester
        {
            get
            {
                if (baseRequester == null)
                {
                    baseRequester = new WebRequesterAndroid();
                }
                return baseRequester;
            }
        }
    }
}
