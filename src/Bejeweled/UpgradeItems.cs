/*
 * Exposes the HeartUpgrade upgrade item as a static property that reads a private field of the
 * shared Instance from GenericContentMap.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class UpgradeItems : GenericContentMap<UpgradeItems, UpgradeItemList, UpgradeItem>
    {
        private static readonly string ResourceFile = "AllUpgradeItems_List";

        private readonly UpgradeItem _HeartUpgrade;
        public static UpgradeItem HeartUpgrade
        {
            get { return Instance._HeartUpgrade; }
        }
    }
}
