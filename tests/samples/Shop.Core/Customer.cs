/*
 * Sample Core types: two one-field classes and a list wrapper that accepts only IEntity
 * implementations.
 */
namespace Shop.Core
{
    public class Customer
    {
        private string _name;
    }

    public class OrderLine
    {
        public decimal Price;
    }

    public class Repo<T> where T : IEntity
    {
        private System.Collections.Generic.List<T> _items = new System.Collections.Generic.List<T>();

        public void Add(T item)
        {
            _items.Add(item);
        }
    }
}
