/*
 * Reads and saves named settings, either plainly or through protected variants tied to a
 * correlation id, and purges expired settings.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Settings
{
    public interface ISettings
    {
        string ProtectedRead(string setting, string correlationId);

        void ProtectedSave(string setting, string value, string correlationId);

        void PurgeExpiredSettings();

        string Read(string setting);

        void Save(string setting, string value);
    }
}
