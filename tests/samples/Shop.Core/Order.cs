/*
 * The other half of partial Order. _lines starts as an empty list, so Recalculate can loop over it
 * before any AddLine call.
 */
using System.Collections.Generic;

namespace Shop.Core
{
    public partial class Order : Entity
    {
        private Customer _customer;
        private List<OrderLine> _lines = new List<OrderLine>();

        public void AddLine(OrderLine line)
        {
            _lines.Add(line);
        }
    }
}
