using Shop.Core;

namespace Shop.App
{
    public class OrderService
    {
        private Repo<Order> _orders = new Repo<Order>();

        public Order PlaceOrder(Customer customer)
        {
            Order order = new Order();
            _orders.Add(order);
            return order;
        }
    }
}
