/*
 * Sample pricing in its own namespace; while _rate stays 0, Apply(100) returns 100.
 */
namespace Shop.Core.Pricing
{
    public class Discount
    {
        private decimal _rate;

        public decimal Apply(decimal amount)
        {
            return amount * (1 - _rate);
        }
    }
}
