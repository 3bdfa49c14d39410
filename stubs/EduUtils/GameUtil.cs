// Stand-in for the maker's EduUtils library, namespace EduUtils.GameUtil: random draws over an
// array's indices, each index once; drawing from an empty pool starts it again.
using System.Collections;
using System.Collections.Generic;

namespace EduUtils.GameUtil
{
    public class RandomRule
    {
        internal readonly List<int> left = new List<int>();
        public bool hasNumbersLeft() => left.Count > 0;
    }

    public class Randomizer
    {
        static readonly System.Random random = new System.Random();
        readonly int count;
        public readonly RandomRule randomRule = new RandomRule();

        /// <summary>Draws over the indices of items; every draw is unique until the pool is empty.</summary>
        public Randomizer(ICollection items, bool unique)
        {
            count = items.Count;
            Refill();
        }

        public int getRandom(bool refill = true)
        {
            if (!randomRule.hasNumbersLeft()) Refill();
            int at = random.Next(randomRule.left.Count);
            int index = randomRule.left[at];
            randomRule.left.RemoveAt(at);
            return index;
        }

        void Refill()
        {
            for (int i = 0; i < count; i++) randomRule.left.Add(i);
        }
    }
}
