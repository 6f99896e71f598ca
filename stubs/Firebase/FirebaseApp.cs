// Stands in for Firebase.FirebaseApp: the default app object, nothing more.
namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
    }
}
