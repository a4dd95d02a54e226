namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// default interface for FileInfo
    /// </summary>
    public interface IFileInfo
    {
        /// <summary>
        /// Gets the size of a file in bytes.
        /// </summary>
        long Length { get; }
    }
}
