using Android.OS;

namespace DortaTec.Services
{
    /// <summary>
    /// Store-allgemeine Klasse für Android.
    /// </summary>
    public class StoreLoaderAndroid : StoreLoader
    {
    }
}
