// Stand-in for Steamworks.NET's Callback<T>: a registration for the Steam callback T. Steam is never
// running here, so no callback of any kind is posted.
namespace Steamworks {
    public sealed class Callback<T> where T : struct {
    }
}
