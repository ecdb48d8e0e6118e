/*
 * Hands out integer ids from a seed in fixed steps. The instance counter advances before it
 * returns, so NextId never returns the seed itself. The static overloads compute the next value
 * without touching any instance.
 */
using ZalviRo.Data;
using ZalviRo.Data.Objects;

namespace ZalviRo.Data
{
    public class IdManager
    {
        private int seed;
        private int id;
        private int step = 1;
        private int lastId;
        public int Id { get => id; set => id = value; }
        public int Seed => seed;
        public int Step { get => step; set => step = value; }
        public int LastId => lastId;
        private void init(int? seed, int? step)
        {
            if (seed != null)
            {
                // This value is both the start point and the reported Seed; without a seed, both
                // stay 0.
                this.id = this.seed = seed.Value;
            }
            if (step != null)
            {
                this.step = step.Value;
            }
        }
        public IdManager()
        {
            init(null, null);
        }
        public IdManager(int seed)
        {
            init(seed, null);
        }
        public IdManager(int seed, int step)
        {
            init(seed, step);
        }
        public static int NextId(int id)
        {
            id++;
            return id;
        }
        public static int NextId(int id, int step)
        {
            id += step;
            return id;
        }
        /// <summary>
        /// With seed 10 and step 2, calls return 12, 14, 16. LastId records the last value returned
        /// here, and setting Id does not change it.
        /// </summary>
        public int NextId()
        {
            id += step;
            lastId = id;
            return id;
        }
    }
}
