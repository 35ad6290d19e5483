using System.IO;
using System.Threading.Tasks;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Helpers.File
{
    /// <summary>
    /// Files in the app's folder on the phone: backups and exported PDFs.
    /// </summary>
    public interface IFile
    {
        Task<bool> Save(string filename, string data, bool overwrite = true);
        Task<bool> Save(string filename, MemoryStream stream, bool displayFile = true, bool overwrite = true, Language lang = null);
        Task<string> Read(string filename);
    }
}
