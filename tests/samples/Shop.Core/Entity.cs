/*
 * A sample interface and its abstract implementation, whose GetId returns _id, which is 0 unless
 * it has been set.
 */
namespace Shop.Core
{
    public interface IEntity
    {
        int GetId();
    }

    public abstract class Entity : IEntity
    {
        protected int _id;

        public int GetId()
        {
            return _id;
        }
    }
}
