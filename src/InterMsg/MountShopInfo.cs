/*
 * Mount shop page holding its goods list, created empty.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class MountShopInfo
    {
        public List<MountShopGood> goodList = new List<MountShopGood>();
    }
}
