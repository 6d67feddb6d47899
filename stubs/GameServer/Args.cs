// Stand-in for reading a request's arguments as the game server expects them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameServer
{
    public class Args
    {
        private readonly List<object> mValues;

        public Args(List<object> values)
        {
            mValues = values;
        }

        public int Count
        {
            get { return mValues.Count; }
        }

        public object Get(int index)
        {
            return index < mValues.Count ? mValues[index] : null;
        }

        public int Int(int index)
        {
            object value = Get(index);
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public uint UInt(int index)
        {
            object value = Get(index);
            return value == null ? 0u : Convert.ToUInt32(value);
        }

        public string Str(int index)
        {
            object value = Get(index);
            return value == null ? string.Empty : Convert.ToString(value);
        }

        public List<int> Ints(int index)
        {
            List<int> list = new List<int>();
            IEnumerable values = Get(index) as IEnumerable;
            if (values != null)
            {
                foreach (object value in values)
                {
                    list.Add(Convert.ToInt32(value));
                }
            }
            return list;
        }
    }
}
