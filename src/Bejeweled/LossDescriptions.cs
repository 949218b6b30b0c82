/*
 * Gives typed access to the OutOfMoves and ButterfliesEscaped loss assets in
 * AllLossDescriptions_List. Each is matched by asset name and is null if that asset is missing.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class LossDescriptions : GenericContentMap<LossDescriptions, LossDescriptionList, LossDescription>
    {
        private static readonly string ResourceFile = "AllLossDescriptions_List";

        private readonly LossDescription _OutOfMoves;
        public static LossDescription OutOfMoves
        {
            get { return Instance._OutOfMoves; }
        }

        private readonly LossDescription _ButterfliesEscaped;
        public static LossDescription ButterfliesEscaped
        {
            get { return Instance._ButterfliesEscaped; }
        }
    }
}
