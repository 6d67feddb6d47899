/*
 * One shop good: IDs, position, price and price type, number, and limit parameter.
 */
namespace InterMsg
{
    public class InterGoods
    {
        public int good_id;
        public int type_id;
        public int pos;
        public int price;
        public int price_type;
        public int number;
        public int limit_param;
    }
}
