/*
 * Tracks which items of a fixed set have been marked loaded and reports the done fraction. Create
 * must run before Get returns anything but null.
 */
using UnityEngine;

namespace flatHeroes
{
    public class ParallelLoadManager // nothing to do with asynchronous loading, just parallel processes localized in different moments in the program
    {
        private static ParallelLoadManager ms_instance;

        private bool[] m_stuffLoaded;
     
        public enum ItemsToLoad
        {
            Game,
            ScoreScreen,
            UnlockManger,
            CoopClearScreen,
            Count
        };


        private ParallelLoadManager() 
        {
            // One flag per item, all starting false.
            m_stuffLoaded = new bool[(int)ItemsToLoad.Count];
            for(int i = 0; i < (int)ItemsToLoad.Count; i++) m_stuffLoaded[i] = false;   
        }
        public static ParallelLoadManager Get()
        {
            return ms_instance;
        }
        public static void Create()
        {
            ms_instance = new ParallelLoadManager();
        }
        /// <summary>
        /// Marking an item twice has no extra effect; passing Count throws, since the array has no
        /// slot for it.
        /// </summary>
        public void SetLoaded(ItemsToLoad item)
        {
            m_stuffLoaded[(int)item] = true;
        }
        /// <summary>
        /// Returns a fraction from 0 to 1: two of the four items loaded gives 0.5.
        /// </summary>
        public float PercentageLoaded()
        {
            float result = 0.0f;
            for(int i = 0; i < (int)ItemsToLoad.Count; i++)
            {
                result += m_stuffLoaded[i] ? 1.0f : 0.0f;
            }
            return result / (int)ItemsToLoad.Count;
        }
    }
}
