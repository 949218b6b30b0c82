using System;

namespace Bejeweled.Content
{
    /// <summary>
    /// A level's allowance of moves or time.
    /// </summary>
    [Serializable]
    public class Limit
    {
        public LimitVariable Variable;
        public int Value;

        public void AddToLimit(int amount)
        {
            Value += amount;
        }
    }
}
