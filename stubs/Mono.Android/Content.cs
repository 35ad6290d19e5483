// Stand-in for Android (Mono.Android): Context and Bundle, as the app's head uses them.
namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}
