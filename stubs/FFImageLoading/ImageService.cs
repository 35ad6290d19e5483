// Stand-in for FFImageLoading: the image service the app configures and whose caches it clears (no-ops, nothing is cached).
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public void Initialize(Configuration configuration) { }

        public Task InvalidateCacheAsync(CacheType cacheType) => Task.CompletedTask;

        public void InvalidateMemoryCache() { }

        /// <summary>
        /// Has no effect here, while FFImageLoading's SetPauseWork(true) holds pending image loads
        /// until it is called with false.
        /// </summary>
        public void SetPauseWork(bool pauseWork) { }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public int HttpHeadersTimeout { get; set; }
        public int HttpReadTimeout { get; set; }
        public int MaxMemoryCacheSize { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}
