// Stands in for the Android bridge NotificationUtils: the app's package name.
public static class NotificationUtils
{
    public static string getPackageName()
    {
        return "com.example.slots";
    }
}
