/*
 * The second half of partial Order, which uses _lines from Order.cs to compute a discounted total.
 */
using Shop.Core.Pricing;

namespace Shop.Core
{
    public partial class Order
    {
        private decimal _total;

        public decimal Total(Discount discount)
        {
            Recalculate();
            return discount.Apply(_total);
        }

        private void Recalculate()
        {
            // Reset first so repeated calls don't accumulate; line prices of 10 and 5 give 15.
            _total = 0;
            foreach (OrderLine line in _lines)
            {
                _total += line.Price;
            }
        }
    }
}
