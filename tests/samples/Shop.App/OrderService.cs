/*
 * Sample App code whose use of Core types gives the App project its reference to Core. Report only
 * stores and reads two fields.
 */
using Shop.Core;

namespace Shop.App
{
    public class OrderService
    {
        /// <summary>
        /// Repo&lt;Order&gt; compiles because Order derives from Entity, which implements IEntity.
        /// </summary>
        private Repo<Order> _orders = new Repo<Order>();

        public Order PlaceOrder(Customer customer)
        {
            Order order = new Order();
            _orders.Add(order);
            return order;
        }
    }

    public class Report
    {
        private string _title;
        private int _pages;

        public void SetTitle(string title)
        {
            _title = title;
        }

        public string GetTitle()
        {
            return _title;
        }

        public void AddPage()
        {
            _pages++;
        }

        public int GetPages()
        {
            return _pages;
        }
    }
}
