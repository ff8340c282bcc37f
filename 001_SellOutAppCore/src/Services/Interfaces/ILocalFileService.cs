/*
 * Declares one call that copies a file, named by the caller, out of the resources.
 */
namespace SellOutApp.Core.Services.Interfaces
{
    public interface ILocalFileService
    {
        void CopyFileFromResources(string filename);
    }
}
