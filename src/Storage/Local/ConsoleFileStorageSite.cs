/*
 * A local-drive file storage site that opens no UI context: CanOpen always reports false and Open
 * always returns null.
 */
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage.Local
{
    public sealed class ConsoleFileStorageSite : FileStorageSite
    {
        public override bool CanOpen<TParent>()
        {
            return false;
        }
        public override IStorageSiteContext Open<TParent>(TParent _1, StorageSiteTheme _2)
        {
            return null;
        }

        public override StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Local Drive", "teltera.console.file");
    }
}
