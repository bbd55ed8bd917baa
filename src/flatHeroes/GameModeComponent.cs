/*
 * Base for helpers tied to one GameMode, fixed at construction and exposed read-only through
 * parent.
 */
namespace flatHeroes
{
    public abstract class GameModeComponent 
    {
        GameMode m_parent;

        protected GameModeComponent(GameMode parent)
        {
            m_parent = parent;
        }

        public GameMode parent
        {
            get{ return m_parent; }
        } 
    }
}
