/*
 * Declares an asynchronous operation that saves a byte array under a file name and yields a
 * string.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValvoLix
{
    public interface ISaveFile
    {
        Task<string> SaveFiles(string filename, byte[] bytes);
    }
}
