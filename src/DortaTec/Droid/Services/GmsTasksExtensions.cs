/*
 * Awaits a Google Play services task, then reads the token from its Java result by calling that
 * object's getToken method through reflection, and returns it as a string.
 */
using System.Threading.Tasks;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Java.Lang;

namespace DortaTec.Droid.Services
{
    public static class GmsTasksExtensions
    {
        public static async Task<string> GetTokenAsync(this Android.Gms.Tasks.Task getInstanceIdTask)
        {
            var result = await getInstanceIdTask.AsAsync<Object>();

            var method = result.Class.GetMethod("getToken");
            var token = method.Invoke(result);

            return token.ToString();
        }
    }
}
