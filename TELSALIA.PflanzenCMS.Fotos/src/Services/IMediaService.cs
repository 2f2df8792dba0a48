/*
 * Media operations on files given by name: rotating one and reading its size as an integer array.
 */
namespace TELSALIA.PflanzenCMS.Fotos.Services
{
    public interface IMediaService
    {
        void Rotate(string filename);
        int[] GetSize(string filePath);
    }
}
