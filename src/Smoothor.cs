using System.Linq;
using System.Collections.Generic;

namespace RALNOLIO.Multitouch
{
   /// <summary>
   /// Replays input values from a buffer, so output trails input by several samples and is smoothed
   /// into straight ramps.
   /// </summary>
   class Smoothor
    {
        const int MaxValueListLen = 10;
        int HalfValueListLen = MaxValueListLen / 2;
        double _lastValue;
        public double currValue
        {
            get
            {
                return _lastValue;
            }
        }
        List<double> ValueList;
        int currValueIdx;

        public Smoothor()
        {
            _lastValue = 0;
            ValueList = new List<double>();
            currValueIdx = 0;
        }

        /// <summary>
        /// Sets the output to value and empties the buffer, so the next smooth call reseeds it.
        /// </summary>
        public void init(double value)
        {
            _lastValue = value;
            currValueIdx = 0;
            ValueList.Clear();
        }

        /// <summary>
        /// The first value after init fills five slots. When the read index reaches five, the oldest
        /// five are dropped and the next five are rewritten as an even ramp: 0,10,20,30,40 becomes
        /// 0,8,16,24,32, step (40-0)/5. Each cycle takes five values and gives five, so the output
        /// trails the input by four.
        /// </summary>
        public void smooth(double value)
        {
            int i = 0;
            if (ValueList.Count() == 0)
            {
                for (i = 0; i < HalfValueListLen; ++i)
                {
                    ValueList.Add(value);
                }
                currValueIdx = 0;
            }
            else
            {
                ValueList.Add(value);
            }
            if (currValueIdx == HalfValueListLen)
            {
                ValueList.RemoveRange(0, HalfValueListLen);
                double first = ValueList[0];
                double last = ValueList[HalfValueListLen - 1];
                double delta = (last - first) / HalfValueListLen;
                for (i = 1; i < HalfValueListLen; ++i)
                {
                    ValueList[i] = ValueList[i - 1] + delta;
                }
                currValueIdx = 0;
            }
            _lastValue = ValueList[currValueIdx];
            ++currValueIdx;
        }
    }

}
